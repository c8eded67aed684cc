/*
 * Reads and writes the push preference as a bool, with the ICache passed in on every call.
 */
using ELNORO.RalnoRo.Interfaces;

namespace ELNORO.RalnoRo.AppServices
{
    public interface IPushPreferences
    {
        bool GetPush(ICache cache);
        void SetPush(bool value, ICache cache);
    }
}
