/*
 * Looks up strings by key, and offers Import, which takes and returns nothing.
 */
namespace ELNORO.RalnoRo.Interfaces
{
    public interface IResources
    {
        string GetString(string key);
        void Import();
    }
}
