/*
 * Contract for checking whether a URI can be opened, given an expected package name.
 */
namespace ELNORO.RalnoRo.AppServices
{
    public interface IAppLink
    {
        bool CanOpenUri(string uri, string expectedPackageName);
    }
}
