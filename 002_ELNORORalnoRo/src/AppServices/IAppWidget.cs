/*
 * Platform hooks for reloading a widget for a location, closing the app, and writing log messages.
 */
namespace ELNORO.RalnoRo.AppServices
{
    public interface IAppWidget
    {
        void ReloadWidget(int widgetId, double lat, double lon, string name, string adminName, string countrycode);
        void CloseApplication();
        void WriteLog(string message);
    }
}
