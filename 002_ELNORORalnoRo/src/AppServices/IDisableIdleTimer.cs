/*
 * Platform hook whose single bool argument switches disabling of the idle timer.
 */
namespace ELNORO.RalnoRo.AppServices
{
    public interface IDisableIdleTimer
    {
        void DisableIdleTimer(bool disable);
    }
}
