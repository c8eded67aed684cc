/*
 * Sends an app recommendation mail for an app id, taking its texts from IBoilerPlate and its tint
 * from CommonColor.
 */
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;

namespace ELNORO.RalnoRo.AppServices
{
    public interface IRecommendApp
    {
        void SendAppRecMail(string appId, IBoilerPlate boilerPlate, CommonColor tintColor);
    }
}
