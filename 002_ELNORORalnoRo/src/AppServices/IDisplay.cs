/*
 * Reports the display resolution as a ResolutionType value from the Models namespace.
 */
using ELNORO.RalnoRo.Models;

namespace ELNORO.RalnoRo.AppServices
{
    public interface IDisplay
    {
        ResolutionType Resolution();
    }
}
