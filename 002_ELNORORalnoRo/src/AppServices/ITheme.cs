/*
 * Asynchronously reports the operating system theme as Light (0) or Dark (1).
 */
using System.Threading.Tasks;

namespace ELNORO.RalnoRo.AppServices
{
    public enum Theme
    {
        Light = 0,
        Dark = 1
    }

    public interface ITheme
    {
        Task<Theme> GetOperatingSystemTheme();
    }
}
