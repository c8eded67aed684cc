/*
 * Carries a display orientation, with a fixed string key exposed through the static MessageId.
 */
using Xamarin.Essentials;

namespace ELNORO.RalnoRo.Models
{
    public class DeviceOrientationChangeMessage
    {
        public static string MessageId => "DeviceOrientation.Forms.Plugin.OrientationChangeMessage";
        public DisplayOrientation Orientation { get; set; }
    }
}
