/*
 * Opens the store page for the given store identifier string.
 */
namespace ELNORO.RalnoRo.AppServices
{
    public interface IOpenStore
    {
        void OpenStoreLink(string storeId);
    }
}
