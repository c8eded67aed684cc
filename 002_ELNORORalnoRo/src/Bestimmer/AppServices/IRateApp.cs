/*
 * Rate-app hook with the same parameters as IRecommendApp: app id, IBoilerPlate texts and tint.
 */
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;

namespace ELNORO.RalnoRo.Bestimmer.AppServices
{
    public interface IRateApp
    {
        void RateApp(string appId, IBoilerPlate boilerPlate, CommonColor tintColor);
    }
}
