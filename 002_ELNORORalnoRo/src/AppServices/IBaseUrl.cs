/*
 * Contract that supplies a base URL string through one parameterless Get call.
 */
namespace ELNORO.RalnoRo.AppServices
{
    public interface IBaseUrl
    {
        string Get();
    }
}
