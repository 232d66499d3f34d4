// Stand-in for the MeinGeld host's Rendazo.ApplicationModel: module applications and their activation.
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.PubSubEvents;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.ApplicationModel.ViewToRegionBinding;

namespace Rendazo.ApplicationModel
{
    public interface IApplicationModel
    {
        void AddMainModuleApplication(ActiveAwareModuleApplicationController moduleApplication);
    }

    /// <summary>Eine Modul-Anwendung, die beim ersten Aktivieren ihre Initialisierungsmethoden ausführt.</summary>
    public abstract class ActiveAwareModuleApplicationController : IDisposable
    {
        private readonly List<Action> _initializationMethods = new List<Action>();
        private bool _isActive;
        private bool _initialized;

        protected ActiveAwareModuleApplicationController(IViewToRegionBinder viewToRegionBinder, IEventAggregator eventAggregator)
        {
            ViewToRegionBinder = viewToRegionBinder;
            EventAggregator = eventAggregator;
        }

        protected IViewToRegionBinder ViewToRegionBinder { get; }

        protected IEventAggregator EventAggregator { get; }

        public abstract string Name { get; }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (value == _isActive)
                {
                    return;
                }

                _isActive = value;
                if (!value)
                {
                    return;
                }

                if (!_initialized)
                {
                    _initialized = true;
                    _initializationMethods.ForEach(method => method());
                    OnFirstActivation();
                }

                OnActivate();
            }
        }

        protected void AddInitializationMethods(params Action[] methods)
        {
            _initializationMethods.AddRange(methods);
        }

        protected virtual void OnFirstActivation()
        {
        }

        protected virtual void OnActivate()
        {
        }

        public virtual void OnClose()
        {
            IsActive = false;
        }

        public virtual bool Validate(ValidationReason reason)
        {
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Rendazo.ApplicationModel.Contracts
{
    public enum ValidationReason
    {
        Save,
        Close
    }
}

namespace Rendazo.ApplicationModel.ViewToRegionBinding
{
    public interface IViewToRegionBinder
    {
        void Add(string regionName, object viewModel, bool activate);
    }
}

namespace Rendazo.ApplicationModel.ModelVisualization
{
    public interface IModelVisualizationRegistry
    {
        void Register<TViewModel, TView>();
    }
}

namespace Rendazo.ApplicationModel.ObjectFactory
{
    using Unity;

    /// <summary>Erzeugt neue Instanzen über den Container.</summary>
    public class ObjectFactory<T>
    {
        private readonly IUnityContainer _container;

        public ObjectFactory(IUnityContainer container)
        {
            _container = container;
        }

        public T CreateNewInstance()
        {
            return _container.Resolve<T>();
        }
    }
}

namespace Rendazo.ApplicationModel.AutomationId
{
    public interface IAutomationIdProvider
    {
        void CreateAutomationIds();
    }
}
