// Stand-in for the Android members the head calls: activities and intents started by the
// system of this stand-in (AndroidSystem), bundles, the package manager with the manifest's
// meta-data, a native button and a canvas that keep what is set on them.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.OS
{
    /// <summary>
    /// Holds only strings, unlike Android's Bundle, which also stores numbers, booleans,
    /// parcelables and more.
    /// </summary>
    public class Bundle
    {
        readonly Dictionary<string, string> values = new();

        public IEnumerable<string> KeySet() => values.Keys;
        public bool ContainsKey(string key) => values.ContainsKey(key);
        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;
        public void PutString(string key, string value) => values[key] = value;
        public void PutAll(Bundle other)
        {
            foreach (var pair in other.values)
                values[pair.Key] = pair.Value;
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public string PackageName => AndroidSystem.PackageName;
        public PackageManager PackageManager { get; } = new PackageManager();

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public void StartActivity(Intent intent) => AndroidSystem.StartActivity(intent);
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type) { Component = type; }
        public Type Component { get; }
        public Bundle Extras { get; private set; }

        public Intent PutExtras(Bundle extras)
        {
            Extras ??= new Bundle();
            Extras.PutAll(extras);
            return this;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags { MetaData = 128 }

    public class ApplicationInfo
    {
        public Bundle MetaData { get; internal set; }
    }

    public class PackageManager
    {
        /// <summary>
        /// packageName is ignored, so any name gives this app's meta-data, whereas Android throws
        /// NameNotFoundException for a package that is not installed.
        /// </summary>
        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
            => new ApplicationInfo { MetaData = flags.HasFlag(PackageInfoFlags.MetaData) ? AndroidSystem.MetaData : null };
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
    }

    public class Activity : Context
    {
        public Intent Intent { get; internal set; }
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }

        internal void Create() => OnCreate(null);
        internal void Start() => OnStart();
        internal void Resume() => OnResume();
        internal void Pause() => OnPause();

        public void Finish() => IsFinishing = true;
        /// <summary>
        /// Does nothing here; on Android it sets the animations of the next activity transition.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Graphics
{
    public readonly struct Color
    {
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public override string ToString() => A == 255 ? $"#{R:X2}{G:X2}{B:X2}" : $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class Shader
    {
        public enum TileMode { Clamp, Mirror, Repeat }
    }

    public class LinearGradient : Shader
    {
        /// <summary>
        /// Only the two colours are kept; the coordinates and tile mode that Android uses to lay
        /// out the gradient are ignored.
        /// </summary>
        public LinearGradient(float x0, float y0, float x1, float y1, Color color0, Color color1, TileMode tile)
        {
            Color0 = color0;
            Color1 = color1;
        }
        public Color Color0 { get; }
        public Color Color1 { get; }
    }

    public class Paint
    {
        public bool Dither { get; set; }
        public Shader Shader { get; private set; }
        public Shader SetShader(Shader shader) => Shader = shader;
    }

    /// <summary>Keeps what was painted on it.</summary>
    public class Canvas
    {
        public List<Paint> Painted { get; } = new();
        public void DrawPaint(Paint paint) => Painted.Add(paint);
    }
}

namespace Android.Widget
{
    /// <summary>The native button: it keeps the colours set on it.</summary>
    public class Button
    {
        public Button(Context context) { }
        public Android.Graphics.Color? TextColor { get; private set; }
        public Android.Graphics.Color? BackgroundColor { get; private set; }
        public void SetTextColor(Android.Graphics.Color color) => TextColor = color;
        public void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color;
    }
}

namespace Firebase.Analytics
{
    /// <summary>Analytics events are written to the log.</summary>
    public class FirebaseAnalytics
    {
        static readonly FirebaseAnalytics Instance = new();
        public static FirebaseAnalytics GetInstance(Context context) => Instance;

        public void LogEvent(string name, Bundle parameters)
        {
            var text = "";
            if (parameters != null)
                foreach (var key in parameters.KeySet())
                    text += " " + key + "=" + parameters.GetString(key);
            // Events go to standard error instead of being sent to Firebase.
            Console.Error.WriteLine("[analytics] " + name + text);
        }
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new();
        public Android.App.Activity Activity { get; set; }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer) { }
    }
}
