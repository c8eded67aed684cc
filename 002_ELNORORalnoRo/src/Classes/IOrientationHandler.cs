/*
 * Orientation control that can force landscape, force portrait, or release the forced orientation.
 */
namespace ELNORO.RalnoRo.Classes
{
    public interface IOrientationHandler
    {
        void ForceLandscape();
        void ForcePortrait();
        void Release();
    }
}
