/*
 * Shared colour helpers: a fixed tint colour, extension methods that put an alpha value in front
 * of a hex colour string, and a lookup that maps a forecast model type to a colour from the
 * application's resources, returned as a hex string.
 */
using ELNORO.RalnoRo.Models.Maps;
using FENRATRA.Weather.Models;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Classes
{
    public static class Layout
    {
        /// <summary>
        /// Mutable static field; any assignment changes the tint for every later reader.
        /// </summary>
        public static CommonColor CommonMainTintColor = new CommonColor {
            Red = 16,
            Green = 56,
            Blue = 79
        };

        /// <summary>
        /// A string longer than seven characters is taken to carry an alpha already, and that alpha
        /// is dropped: "#FF102030" with 128 gives "#80102030".
        /// </summary>
        public static string AddAlphaChannel(this string color, int alpha)
        {
            // Alpha is always written as two hex digits, for example 5 on "#102030" gives "#05102030".
            return string.Format("#{0:X2}{1}", alpha, color.Substring(color.Length > 7 ? 3 : 1));
        }

        /// <summary>
        /// Inserts the alpha text as given, with no padding or check; "8" on "#102030" gives
        /// "#8102030".
        /// </summary>
        public static string AddAlphaChannel(this string color, string alpha)
        {
            return $"#{alpha}{color.Substring(color.Length > 7 ? 3 : 1)}";
        }

        /// <summary>
        /// Reads the colour resource mapped to the model type and converts it to hex. Any model
        /// type without its own case gets the TextWhiteColor resource. Needs Application.Current
        /// with its resources loaded.
        /// </summary>
        public static string GetColorForModelType(ModelType modelType)
        {
            switch (modelType)
            {
                case ModelType.AUS1:
                    return ((Color)Application.Current.Resources["GlobalAustralienStandard"]).ToHexString();
                case ModelType.Can1:
                    return ((Color)Application.Current.Resources["GlobalCanadianStandard"]).ToHexString();
                case ModelType.Us1:
                    return ((Color)Application.Current.Resources["GlobalUsStandard"]).ToHexString();
                case ModelType.Eum1:
                    return ((Color)Application.Current.Resources["SerbianMos"]).ToHexString();
                case ModelType.Mosdwd:
                    return ((Color)Application.Current.Resources["MosDwd"]).ToHexString();
                case ModelType.Chsmos:
                    return ((Color)Application.Current.Resources["SwissHdMos"]).ToHexString();
                case ModelType.Gbe1:
                    return ((Color)Application.Current.Resources["GlobalBritain"]).ToHexString();
                case ModelType.Dus1:
                    return ((Color)Application.Current.Resources["GlobalGermanStandard"]).ToHexString();
                case ModelType.Ewe1:
                    return ((Color)Application.Current.Resources["EcmwfGlobalEuroHd"]).ToHexString();
                case ModelType.DusE:
                    return ((Color)Application.Current.Resources["EuropaHd"]).ToHexString();
                case ModelType.DusHD:
                    return ((Color)Application.Current.Resources["EuropaBritainHd"]).ToHexString();
                case ModelType.Chs2:
                    return ((Color)Application.Current.Resources["SwissSuperHd"]).ToHexString();
                case ModelType.Chs3:
                    return ((Color)Application.Current.Resources["SwissHd"]).ToHexString();
                default:
                    return ((Color)Application.Current.Resources["TextWhiteColor"]).ToHexString();
            }
        }
    }

    /// <summary>
    /// Plain holder for red, green and blue channels; no range is enforced on the values.
    /// </summary>
    public class CommonColor
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
    }
}
