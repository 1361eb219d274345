// Stand-in for Prism (Prism.DryIoc, Prism.Ioc, Prism.Modularity, Prism.Regions), which NuGet does
// not serve here. Only the members this program calls; it really runs the start: container, module
// catalogue, shell, modules and regions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.DryIoc")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
        T Resolve<T>();
    }

    public interface IContainerRegistry
    {
        void RegisterInstance(Type type, object instance);
        void RegisterForNavigation<TView>(string name);
    }

    /// <summary>
    /// Registered types and instances; an unregistered concrete class is built through its
    /// widest public constructor, each parameter resolved in turn.
    /// </summary>
    public class Container : IContainerProvider, IContainerRegistry
    {
        readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public Container()
        {
            RegisterInstance(typeof(IContainerProvider), this);
            RegisterInstance(typeof(IContainerRegistry), this);
            RegisterInstance(typeof(IRegionManager), new RegionManager(this));
        }

        public void RegisterInstance(Type type, object instance) => instances[type] = instance;

        /// <summary>
        /// This only records the name-to-view mapping in the region manager, whereas Prism
        /// registers the view type in the container under that name.
        /// </summary>
        public void RegisterForNavigation<TView>(string name) => Resolve<IRegionManager>().Views[name] = typeof(TView);

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (instances.TryGetValue(type, out var instance)) return instance;
            if (type.IsAbstract || type.IsInterface) throw new InvalidOperationException(type + " is not registered");
            var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
        void OnInitialized(IContainerProvider containerProvider);
    }

    public interface IModuleCatalog
    {
        List<Type> Modules { get; }
        void AddModule<T>() where T : IModule;
    }

    public class ModuleCatalog : IModuleCatalog
    {
        public List<Type> Modules { get; } = new List<Type>();
        public void AddModule<T>() where T : IModule => Modules.Add(typeof(T));
    }
}

namespace Prism.Regions
{
    public interface IRegionManager
    {
        Dictionary<string, Type> Views { get; }
        void RegisterViewWithRegion(string regionName, Type viewType);
        void RequestNavigate(string regionName, string source);
    }

    /// <summary>
    /// A region is a ContentControl marked with RegionName; its content is the view put there by
    /// RegisterViewWithRegion or RequestNavigate, whichever comes last, built by the container.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        static RegionManager current;
        readonly IContainerProvider container;
        readonly Dictionary<string, ContentControl> regions = new Dictionary<string, ContentControl>();
        readonly Dictionary<string, Type> pending = new Dictionary<string, Type>();

        public RegionManager(IContainerProvider container)
        {
            this.container = container;
            current = this;
        }

        public Dictionary<string, Type> Views { get; } = new Dictionary<string, Type>();

        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager),
            new PropertyMetadata(null, (d, e) => current?.AddRegion((string)e.NewValue, (ContentControl)d)));

        public static string GetRegionName(DependencyObject target) => (string)target.GetValue(RegionNameProperty);
        public static void SetRegionName(DependencyObject target, string value) => target.SetValue(RegionNameProperty, value);

        void AddRegion(string name, ContentControl control)
        {
            regions[name] = control;
            if (pending.Remove(name, out var viewType)) Show(name, viewType);
        }

        void Show(string regionName, Type viewType)
        {
            if (regions.TryGetValue(regionName, out var control)) control.Content = container.Resolve(viewType);
            else pending[regionName] = viewType;
        }

        public void RegisterViewWithRegion(string regionName, Type viewType) => Show(regionName, viewType);

        public void RequestNavigate(string regionName, string source) => Show(regionName, Views[source]);
    }
}

namespace Prism.DryIoc
{
    /// <summary>
    /// The start: RegisterTypes, ConfigureModuleCatalog, CreateShell, then each module's
    /// RegisterTypes and OnInitialized, and the shell shown.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        public IContainerProvider Container { get; private set; }

        protected abstract Window CreateShell();
        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);
        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog) { }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var container = new Container();
            Container = container;
            RegisterTypes(container);
            var catalog = new ModuleCatalog();
            ConfigureModuleCatalog(catalog);
            var shell = CreateShell();
            MainWindow = shell;
            var modules = catalog.Modules.Select(t => (IModule)container.Resolve(t)).ToList();
            // Here every module's RegisterTypes runs before any module's OnInitialized. Prism's
            // module initializer runs both for one module before moving to the next, so
            // registrations that depend on order can behave differently.
            modules.ForEach(m => m.RegisterTypes(container));
            modules.ForEach(m => m.OnInitialized(container));
            shell?.Show();
        }
    }
}
