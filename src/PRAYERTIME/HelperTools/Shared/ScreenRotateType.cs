/*
 * Lists the screen orientation choices: follow the device sensor, fixed portrait, or fixed
 * landscape.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Util;
using Java.Util.Concurrent.Atomic;
using PrayerTime.ObjectRepository;
using GlobalExtensions = SharedResources.GlobalExtensions;

namespace PrayerTime.HelperTools.Shared
{
    public enum ScreenRotateType
    {
        Sensor,
        Portrait,
        Landscape
    }
}
