/*
 * Platform query for the current culture name and the carrier name, both returned as strings.
 */
namespace ELNORO.RalnoRo.AppServices
{
    public interface IDeviceInfo
    {
        string GetCurrentCultureInfo();
        string GetCarrierName();
    }
}
