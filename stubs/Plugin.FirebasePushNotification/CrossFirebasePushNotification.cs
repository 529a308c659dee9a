// Stand-in for Plugin.FirebasePushNotification: topics are kept in memory; the device hands it the
// notifications it receives (FirebasePushNotificationManager) and it raises the plugin's events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }
        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "")
        {
            Data = data;
            Identifier = identifier;
        }
        public IDictionary<string, object> Data { get; }
        public string Identifier { get; }
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);
    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);
    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public interface IFirebasePushNotification
    {
        string[] SubscribedTopics { get; }
        void Subscribe(string topic);
        void Unsubscribe(string topic);
        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
        event FirebasePushNotificationResponseEventHandler OnNotificationAction;
        event FirebasePushNotificationDataEventHandler OnNotificationDeleted;
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new FirebasePushNotificationManager();
    }

    public class FirebasePushNotificationManager : IFirebasePushNotification
    {
        readonly HashSet<string> topics = new HashSet<string>();

        public string[] SubscribedTopics { get { lock (topics) return topics.OrderBy(t => t).ToArray(); } }

        public void Subscribe(string topic) { lock (topics) topics.Add(topic); }

        public void Unsubscribe(string topic) { lock (topics) topics.Remove(topic); }

        /// <summary>
        /// Nothing here raises the token, action or deleted events, while the plugin raises them
        /// from the platform when Firebase issues a token or the user acts on or dismisses a
        /// notification.
        /// </summary>
        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
        public event FirebasePushNotificationResponseEventHandler OnNotificationAction;
        public event FirebasePushNotificationDataEventHandler OnNotificationDeleted;

        static FirebasePushNotificationManager Instance => (FirebasePushNotificationManager)CrossFirebasePushNotification.Current;

        /// <summary>A notification that arrives while the app is open.</summary>
        public static void RegisterData(IDictionary<string, object> data)
            => Instance.OnNotificationReceived?.Invoke(Instance, new FirebasePushNotificationDataEventArgs(data));

        /// <summary>A notification the user opened from the tray.</summary>
        public static void RegisterOpened(IDictionary<string, object> data)
            => Instance.OnNotificationOpened?.Invoke(Instance, new FirebasePushNotificationResponseEventArgs(data));
    }
}
