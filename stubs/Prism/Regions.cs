// Stand-in for Prism's regions and navigation (Prism.Regions, Prism.Common), written from this
// project's callers. A region is a named list of views with the ones now shown (active). Views
// are added by name, or registered by type for a region and created through the container when
// the region appears. RequestNavigate finds the view by the name it was added under or by its
// type name, asks the active views (or their view models) to confirm leaving, calls
// OnNavigatedFrom on them, activates the target, records it in the region's journal and calls
// its OnNavigatedTo; the journal goes back to the previous entry. This part loads no WPF
// visual type; the XAML side (RegionManager.RegionName making the region of its host) is in
// RegionHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Prism.Common;
using Unity;

namespace Prism.Common
{
    /// <summary>
    /// A value that reports its changes.
    /// </summary>
    public class ObservableObject<T> : INotifyPropertyChanged
    {
        private T value;

        public event PropertyChangedEventHandler PropertyChanged;

        public T Value
        {
            get => value;
            set
            {
                if (Equals(this.value, value))
                {
                    return;
                }

                this.value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }
    }
}

namespace Prism.Regions
{
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// The value added under the key, or null when there is none.
        /// </summary>
        public object this[string key] => entries.FirstOrDefault(e => e.Key == key).Value;

        public void Add(string key, object value)
        {
            entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri, NavigationParameters navigationParameters)
        {
            NavigationService = navigationService;
            Uri = uri;
            Parameters = navigationParameters ?? new NavigationParameters();
        }

        public IRegionNavigationService NavigationService { get; }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }
    }

    /// <summary>
    /// A view, or the view model behind it, that takes part in navigation.
    /// </summary>
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        /// <summary>
        /// Whether this view is the one to show for the request, among views of the same name.
        /// </summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>
    /// An active view, or its view model, that may refuse to be left: navigation goes on only
    /// when it calls the continuation with true, now or later.
    /// </summary>
    public interface IConfirmNavigationRequest : INavigationAware
    {
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }

    public interface IRegionNavigationJournalEntry
    {
        Uri Uri { get; }

        NavigationParameters Parameters { get; }
    }

    internal class RegionNavigationJournalEntry : IRegionNavigationJournalEntry
    {
        public Uri Uri { get; set; }

        public NavigationParameters Parameters { get; set; }
    }

    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }

        /// <summary>
        /// The entry navigated to last; during OnNavigatedTo it is the entry being arrived at,
        /// but going back it is still the entry being left.
        /// </summary>
        IRegionNavigationJournalEntry CurrentEntry { get; }

        void GoBack();
    }

    internal class RegionNavigationJournal : IRegionNavigationJournal
    {
        private readonly RegionNavigationService navigationService;
        private readonly Stack<IRegionNavigationJournalEntry> backStack = new Stack<IRegionNavigationJournalEntry>();

        public RegionNavigationJournal(RegionNavigationService navigationService)
        {
            this.navigationService = navigationService;
        }

        public bool CanGoBack => backStack.Count > 0;

        public IRegionNavigationJournalEntry CurrentEntry { get; private set; }

        /// <summary>
        /// Navigates to the previous entry with its parameters; only when that navigation is done
        /// (after OnNavigatedTo) does the entry become current again.
        /// </summary>
        public void GoBack()
        {
            if (!CanGoBack)
            {
                return;
            }

            var entry = backStack.Peek();
            navigationService.Navigate(entry.Uri, entry.Parameters, null, context =>
            {
                backStack.Pop();
                CurrentEntry = entry;
            });
        }

        internal void Record(NavigationContext context)
        {
            if (CurrentEntry != null)
            {
                backStack.Push(CurrentEntry);
            }

            CurrentEntry = new RegionNavigationJournalEntry { Uri = context.Uri, Parameters = context.Parameters };
        }
    }

    public interface IRegionNavigationService
    {
        IRegionNavigationJournal Journal { get; }
    }

    internal class RegionNavigationService : IRegionNavigationService
    {
        private readonly Region region;
        private readonly RegionNavigationJournal journal;

        internal RegionNavigationService(Region region)
        {
            this.region = region;
            journal = new RegionNavigationJournal(this);
        }

        public IRegionNavigationJournal Journal => journal;

        /// <summary>
        /// Navigates to the target and records it in the journal. An error of the navigation is
        /// thrown to whoever runs that step: the caller, or the view that confirms later.
        /// </summary>
        public void RequestNavigate(Uri target, NavigationParameters navigationParameters)
        {
            Navigate(target, navigationParameters, journal.Record);
        }

        /// <summary>
        /// <paramref name="arrived"/> runs before the views' OnNavigatedTo, <paramref name="done"/>
        /// after it.
        /// </summary>
        internal void Navigate(Uri target, NavigationParameters parameters, Action<NavigationContext> arrived, Action<NavigationContext> done = null)
        {
            var context = new NavigationContext(this, target, parameters);
            var leaving = region.ActiveViews.ToList();
            var confirmers = leaving.SelectMany(ViewAndModel).OfType<IConfirmNavigationRequest>().ToList();
            Confirm(confirmers, 0, context, () => Arrive(context, leaving, arrived, done));
        }

        /// <summary>
        /// Asks each active view or view model in turn; one that answers false stops the
        /// navigation.
        /// </summary>
        private static void Confirm(List<IConfirmNavigationRequest> confirmers, int index, NavigationContext context, Action proceed)
        {
            if (index == confirmers.Count)
            {
                proceed();
                return;
            }

            confirmers[index].ConfirmNavigationRequest(context, confirmed =>
            {
                if (confirmed)
                {
                    Confirm(confirmers, index + 1, context, proceed);
                }
            });
        }

        private void Arrive(NavigationContext context, List<object> leaving, Action<NavigationContext> arrived, Action<NavigationContext> done)
        {
            var view = FindView(context) ?? throw new InvalidOperationException(
                $"The region {region.Name} has no view named {context.Uri.OriginalString}.");
            foreach (var aware in leaving.SelectMany(ViewAndModel).OfType<INavigationAware>())
            {
                aware.OnNavigatedFrom(context);
            }

            region.Activate(view);
            arrived?.Invoke(context);
            foreach (var aware in ViewAndModel(view).OfType<INavigationAware>())
            {
                aware.OnNavigatedTo(context);
            }

            done?.Invoke(context);
        }

        /// <summary>
        /// A view of the region that accepts the request and was added under the target name or
        /// is of a type so named (a target such as "Views/StepView.xaml" names the type
        /// StepView); else one registered under that name in the container, added now.
        /// </summary>
        private object FindView(NavigationContext context)
        {
            var name = context.Uri.OriginalString;
            var typeName = name.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase) ? Path.GetFileNameWithoutExtension(name) : name;
            var found = region.Views
                .Where(v => region.GetView(name) == v || v.GetType().Name == typeName || v.GetType().FullName == typeName)
                .FirstOrDefault(v => ViewAndModel(v).OfType<INavigationAware>().All(a => a.IsNavigationTarget(context)));
            if (found == null && region.RegionManager is RegionManager manager && manager.Container.IsRegistered<object>(name))
            {
                found = manager.Container.Resolve<object>(name);
                region.Add(found, name);
            }

            return found;
        }

        /// <summary>
        /// The view and, when it has one, its DataContext: either may take part in navigation.
        /// </summary>
        internal static IEnumerable<object> ViewAndModel(object view)
        {
            yield return view;
            var model = view.GetType().GetProperty("DataContext")?.GetValue(view);
            if (model != null && model != view)
            {
                yield return model;
            }
        }
    }

    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
    }

    internal class ViewsCollection : ReadOnlyObservableCollection<object>, IViewsCollection
    {
        public ViewsCollection(ObservableCollection<object> list) : base(list)
        {
        }
    }

    public interface IRegion : INotifyPropertyChanged
    {
        string Name { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        /// <summary>
        /// A value shared with every view of the region through RegionContext.
        /// </summary>
        object Context { get; set; }

        IRegionManager RegionManager { get; set; }

        IRegionManager Add(object view);

        IRegionManager Add(object view, string viewName);

        void Activate(object view);

        void RequestNavigate(Uri target, NavigationParameters navigationParameters);
    }

    public class Region : IRegion
    {
        private readonly ObservableCollection<object> views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> activeViews = new ObservableCollection<object>();
        private readonly Dictionary<object, string> viewNames = new Dictionary<object, string>();
        private readonly RegionNavigationService navigationService;
        private object context;

        public Region()
        {
            Views = new ViewsCollection(views);
            ActiveViews = new ViewsCollection(activeViews);
            navigationService = new RegionNavigationService(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public IViewsCollection Views { get; }

        public IViewsCollection ActiveViews { get; }

        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// Only one view is active at a time (a region shown in one content host).
        /// </summary>
        internal bool SingleActive { get; set; }

        /// <summary>
        /// Every view is active (a region shown as a list).
        /// </summary>
        internal bool AllActive { get; set; }

        internal ObservableCollection<object> ViewList => views;

        public object Context
        {
            get => context;
            set
            {
                if (Equals(context, value))
                {
                    return;
                }

                context = value;
                foreach (var view in views.OfType<DependencyObject>())
                {
                    RegionContext.GetObservableContext(view).Value = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Context)));
            }
        }

        public IRegionManager Add(object view)
        {
            return Add(view, null);
        }

        /// <summary>
        /// Adds a view, under a name unique in the region when one is given. A view that is a
        /// DependencyObject gets the region's manager and context, and the regions inside it
        /// are made. The first view of a single-active region, and every view of an all-active
        /// one, is activated.
        /// </summary>
        public IRegionManager Add(object view, string viewName)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            if (views.Contains(view))
            {
                throw new InvalidOperationException($"The view is already in the region {Name}.");
            }

            if (viewName != null && viewNames.ContainsValue(viewName))
            {
                throw new InvalidOperationException($"The region {Name} already has a view named {viewName}.");
            }

            viewNames[view] = viewName;
            views.Add(view);
            if (view is DependencyObject element)
            {
                if (Prism.Regions.RegionManager.GetRegionManager(element) == null && RegionManager != null)
                {
                    Prism.Regions.RegionManager.SetRegionManager(element, RegionManager);
                }

                RegionContext.GetObservableContext(element).Value = context;
                Prism.Regions.RegionManager.UpdateRegions();
            }

            if (AllActive || (SingleActive && activeViews.Count == 0))
            {
                Activate(view);
            }

            return RegionManager;
        }

        public void Activate(object view)
        {
            if (!views.Contains(view))
            {
                throw new ArgumentException($"The view is not in the region {Name}.", nameof(view));
            }

            if (activeViews.Contains(view))
            {
                return;
            }

            if (SingleActive)
            {
                activeViews.Clear();
            }

            activeViews.Add(view);
        }

        public void RequestNavigate(Uri target, NavigationParameters navigationParameters)
        {
            navigationService.RequestNavigate(target, navigationParameters);
        }

        /// <summary>
        /// The view added under that name, or null.
        /// </summary>
        internal object GetView(string viewName)
        {
            return viewNames.FirstOrDefault(p => p.Value != null && p.Value == viewName).Key;
        }
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        /// <summary>
        /// The region of that name; a missing one throws KeyNotFoundException.
        /// </summary>
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool ContainsRegionWithName(string regionName);
    }

    internal class RegionCollection : IRegionCollection
    {
        private readonly RegionManager manager;
        private readonly List<IRegion> regions = new List<IRegion>();

        public RegionCollection(RegionManager manager)
        {
            this.manager = manager;
        }

        public IRegion this[string regionName] => regions.FirstOrDefault(r => r.Name == regionName)
            ?? throw new KeyNotFoundException($"The region manager does not contain the region {regionName}.");

        public void Add(IRegion region)
        {
            if (ContainsRegionWithName(region.Name))
            {
                throw new InvalidOperationException($"A region named {region.Name} already exists.");
            }

            region.RegionManager = manager;
            regions.Add(region);
            manager.Populate(region);
        }

        public bool ContainsRegionWithName(string regionName)
        {
            return regions.Any(r => r.Name == regionName);
        }

        public IEnumerator<IRegion> GetEnumerator()
        {
            return regions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        /// <summary>
        /// The view type is created through the container and added to the region when the
        /// region appears, or at once if it exists; several types keep their order.
        /// </summary>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

        /// <summary>
        /// A new region manager with regions of its own, which shows the views registered with
        /// this one.
        /// </summary>
        IRegionManager CreateRegionManager();

        void RequestNavigate(string regionName, string source);

        void RequestNavigate(string regionName, Uri source);

        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);

        void RequestNavigate(string regionName, Uri target, NavigationParameters navigationParameters);
    }

    public partial class RegionManager : IRegionManager
    {
        private readonly Dictionary<string, List<Type>> registeredViews;

        public RegionManager(IUnityContainer container)
            : this(container, new Dictionary<string, List<Type>>())
        {
        }

        private RegionManager(IUnityContainer container, Dictionary<string, List<Type>> registeredViews)
        {
            Container = container;
            Regions = new RegionCollection(this);
            this.registeredViews = registeredViews;
        }

        public IRegionCollection Regions { get; }

        internal IUnityContainer Container { get; }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (!registeredViews.TryGetValue(regionName, out var types))
            {
                registeredViews[regionName] = types = new List<Type>();
            }

            types.Add(viewType);
            if (Regions.ContainsRegionWithName(regionName))
            {
                Regions[regionName].Add(Container.Resolve(viewType));
            }

            return this;
        }

        public IRegionManager CreateRegionManager()
        {
            return new RegionManager(Container, registeredViews);
        }

        internal void Populate(IRegion region)
        {
            if (registeredViews.TryGetValue(region.Name, out var types))
            {
                foreach (var type in types.ToList())
                {
                    region.Add(Container.Resolve(type));
                }
            }
        }

        public void RequestNavigate(string regionName, string source)
        {
            RequestNavigate(regionName, source, null);
        }

        public void RequestNavigate(string regionName, Uri source)
        {
            RequestNavigate(regionName, source, null);
        }

        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            RequestNavigate(regionName, new Uri(source, UriKind.RelativeOrAbsolute), navigationParameters);
        }

        public void RequestNavigate(string regionName, Uri target, NavigationParameters navigationParameters)
        {
            Regions[regionName].RequestNavigate(target, navigationParameters);
        }
    }

    /// <summary>
    /// The region context as seen from a view: the Context of the region the view is in.
    /// </summary>
    public static class RegionContext
    {
        private static readonly DependencyProperty ObservableRegionContextProperty = DependencyProperty.RegisterAttached(
            "ObservableRegionContext", typeof(ObservableObject<object>), typeof(RegionContext), new PropertyMetadata(null));

        public static ObservableObject<object> GetObservableContext(DependencyObject view)
        {
            var context = (ObservableObject<object>)view.GetValue(ObservableRegionContextProperty);
            if (context == null)
            {
                context = new ObservableObject<object>();
                view.SetValue(ObservableRegionContextProperty, context);
            }

            return context;
        }
    }
}
