/*
 * Hands out the app's service objects by interface. When the constructor finds the Forms app
 * initialized, every request goes to the FreshIOC container. Otherwise each service is built
 * lazily once and cached in this instance's fields, and each getter pulls its dependencies through
 * the other getters, so locally built services share one Cache and one WelvaZoService. Resolve is
 * the single public entry point, and Dispose drops the cached references.
 */
using System;
using FreshMvvm;
using Xamarin.Forms;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Interfaces;

namespace ELNORO.RalnoRo.Classes
{
    public class ClassContainer : IDisposable
    {
        #region Internal properties
        
        /// <summary>
        /// Read only once, in the constructor, so a container created before Forms is initialized
        /// keeps building local instances for its whole life.
        /// </summary>
        private readonly bool _appIsRunning;
        private IWelvaZoService _welvaZoService;
        private ICache _cache;
        private ILogin _login;
        private ISettings _settings;
        private IRepository _repository;
        private IBoilerPlate _boilerPlate;
        private IResources _resources;

        #endregion


        #region Constructor

        public ClassContainer()
        {
            _appIsRunning = DependencyService.Get<IFormsIsInitialized>().IsInitialized();
        }

        #endregion


        /// <summary>
        /// Matches T against the seven supported interfaces by exact type. Any other T, including a
        /// concrete class that implements one of them, returns default, which is null for reference
        /// types.
        /// </summary>
        public T Resolve<T>()
        {
            if (typeof(T) == typeof(IWelvaZoService))
                return (T)GetWelvaZoServiceInstance();
            if (typeof(T) == typeof(ICache))
                return (T)GetCacheInstance();
            if (typeof(T) == typeof(ILogin))
                return (T)GetLoginInstance();
            if (typeof(T) == typeof(ISettings))
                return (T)GetSettingsInstance();
            if (typeof(T) == typeof(IRepository))
                return (T)GetRepositoryInstance();
            if (typeof(T) == typeof(IBoilerPlate))
                return (T)GetBoilerPlateInstance();
            if (typeof(T) == typeof(IResources))
                return (T)GetResourcesInstance();
            
            return default;
        }

        #region Instance provider methods

        private IWelvaZoService GetWelvaZoServiceInstance()
        {
            return _appIsRunning ? FreshIOC.Container.Resolve<IWelvaZoService>() : _welvaZoService ??= new WelvaZoService();
        }
        
        private ICache GetCacheInstance()
        {
            return _appIsRunning ? FreshIOC.Container.Resolve<ICache>() : _cache ??= new Cache();   
        }

        private ILogin GetLoginInstance()
        {
            // Built from the same cached ICache and IWelvaZoService instances, so all local
            // services share their dependencies.
            return _appIsRunning ? FreshIOC.Container.Resolve<ILogin>() : _login ??= new Login(GetCacheInstance(), GetWelvaZoServiceInstance());
        }
        
        private ISettings GetSettingsInstance()
        {
            return _appIsRunning ? FreshIOC.Container.Resolve<ISettings>() : _settings ??= new Settings(GetCacheInstance(), GetLoginInstance());
        }

        private IRepository GetRepositoryInstance()
        {
            // Building this may also build Cache, Login, Settings and WelvaZoService, since each
            // getter creates its dependency on first use.
            return _appIsRunning ? FreshIOC.Container.Resolve<IRepository>() : _repository ??= new Repository(GetCacheInstance(), GetSettingsInstance(), GetWelvaZoServiceInstance());
        }

        private IResources GetResourcesInstance()
        {
            // Settings is built first, and it in turn builds Cache, Login and WelvaZoService when
            // none exist yet.
            return _appIsRunning ? FreshIOC.Container.Resolve<IResources>() : (_resources ??= new L10n.Resources(GetSettingsInstance()));
        }
        
        private IBoilerPlate GetBoilerPlateInstance()
        {
            // Resolving IBoilerPlate locally therefore also builds the Resources chain and
            // everything Settings needs.
            return _appIsRunning ? FreshIOC.Container.Resolve<IBoilerPlate>() : _boilerPlate ??= new BoilerPlate(GetResourcesInstance());
        }
        
        /// <summary>
        /// Clears the six cached references so a later getter call creates new instances of those
        /// services; objects already handed out are left untouched.
        /// </summary>
        public void Dispose()
        {
            _welvaZoService = null;
            _cache = null;
            _login = null;
            _settings = null;
            _repository = null;
            _boilerPlate = null;
        }

        #endregion

    }
}
