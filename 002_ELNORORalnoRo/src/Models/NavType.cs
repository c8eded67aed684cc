/*
 * Navigation targets are numbered from 1, so no member has the value 0, which is what
 * default(NavType) yields.
 */
namespace ELNORO.RalnoRo.Models
{
    public enum NavType
    {
        WelvaZo = 1,
        Contact = 2,
        Law = 3,
        Reccomend = 4,
        Rate = 5,
        More = 6,
        Settings = 7,
        Help = 8,
        SettingsStormWarnings = 9
    }
}
