// Stand-in for the phone part of Xamarin.Essentials: it answers from the Xamarin.Forms platform the
// app runs on (its screen, its way of opening an address); the network is always reachable.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Device.OpenUri(new Uri(uri));
            return Task.CompletedTask;
        }
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
            => new DisplayInfo(Device.Info.PixelScreenSize.Width, Device.Info.PixelScreenSize.Height, Device.Info.ScalingFactor);
    }
}
