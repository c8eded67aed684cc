/*
 * Supplies the Android asset folder as the base URL for local content.
 */
using ELNORO.RalnoRo.AppServices;

namespace ELNORO.RalnoRo.Droid.AppServices
{
    public class BaseUrlService : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
