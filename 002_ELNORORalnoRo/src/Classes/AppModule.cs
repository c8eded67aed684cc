/*
 * Maps each service interface to its concrete class in the FreshMvvm IoC container, so resolving
 * an interface yields that class.
 */
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.L10n;
using static FreshMvvm.FreshIOC;

namespace ELNORO.RalnoRo.Classes
{
    public static class AppModule
    {
        /// <summary>
        /// Call this before any of these interfaces is resolved from the container.
        /// </summary>
        public static void Register()
        {
            Container.Register<IWelvaZoService, WelvaZoService>();
            Container.Register<ICache, Cache>();
            Container.Register<ILogin, Login>();
            Container.Register<ISettings, Settings>();
            Container.Register<IRepository, Repository>();
            Container.Register<IResources, Resources>();
            Container.Register<IBoilerPlate, BoilerPlate>();
        }
    }

}
