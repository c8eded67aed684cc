/*
 * Stores and reads the push-notification switch as a boolean setting under the "PushEnabled" key
 * of the given cache.
 */
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Interfaces;


namespace ELNORO.RalnoRo.Droid.Services
{
    public class PushPreferencesService : IPushPreferences
    {
        public bool GetPush(ICache cache)
        {
            return cache.GetSettingsValue<bool>("PushEnabled");
        }

        public void SetPush(bool value, ICache cache)
        {
            cache.SetSettingsValue<bool>(value, "PushEnabled");
        }
    }
}
