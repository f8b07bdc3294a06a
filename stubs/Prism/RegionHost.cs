// Stand-in for the XAML side of Prism's regions: the attached properties RegionManager.
// RegionName, RegionManager.RegionManager and RegionManager.RegionContext. An element that
// carries a RegionName gets a region of that name, in the region manager found on it or on the
// nearest element above it, as soon as one is found (at once, when the element is loaded, when
// a view is added to a region or when UpdateRegions is called). The region shows its views in
// the element: a ContentControl shows its one active view, a Selector lists them and shows the
// active one as selected, any other ItemsControl lists them all.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Interactivity")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Interactivity.InteractionRequest")]

namespace Prism.Regions
{
    public partial class RegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null));

        public static readonly DependencyProperty RegionContextProperty = DependencyProperty.RegisterAttached(
            "RegionContext", typeof(object), typeof(RegionManager), new PropertyMetadata(OnRegionContextChanged));

        private static readonly DependencyProperty HostedRegionProperty = DependencyProperty.RegisterAttached(
            "HostedRegion", typeof(IRegion), typeof(RegionManager), new PropertyMetadata(null));

        private static readonly List<DependencyObject> pendingHosts = new List<DependencyObject>();

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            target.SetValue(RegionManagerProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject target)
        {
            return (IRegionManager)target.GetValue(RegionManagerProperty);
        }

        public static void SetRegionContext(DependencyObject target, object value)
        {
            target.SetValue(RegionContextProperty, value);
        }

        public static object GetRegionContext(DependencyObject target)
        {
            return target.GetValue(RegionContextProperty);
        }

        /// <summary>
        /// Makes the regions whose hosts could not find a region manager before.
        /// </summary>
        public static void UpdateRegions()
        {
            foreach (var host in pendingHosts.ToList())
            {
                if (RegionHost.TryCreate(host))
                {
                    pendingHosts.Remove(host);
                }
            }
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!RegionHost.TryCreate(d) && !pendingHosts.Contains(d))
            {
                pendingHosts.Add(d);
                RegionHost.RetryWhenLoaded(d);
            }
        }

        private static void OnRegionContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d.GetValue(HostedRegionProperty) is IRegion region)
            {
                region.Context = e.NewValue;
            }
        }

        private static class RegionHost
        {
            internal static bool TryCreate(DependencyObject host)
            {
                if (host.GetValue(HostedRegionProperty) != null)
                {
                    return true;
                }

                var manager = FindRegionManager(host);
                if (manager == null)
                {
                    return false;
                }

                var region = new Region { Name = GetRegionName(host), Context = GetRegionContext(host) };
                Adapt(host, region);
                host.SetValue(HostedRegionProperty, region);
                manager.Regions.Add(region);
                return true;
            }

            internal static void RetryWhenLoaded(DependencyObject host)
            {
                if (host is FrameworkElement element)
                {
                    element.Loaded += (sender, e) => UpdateRegions();
                }
            }

            private static IRegionManager FindRegionManager(DependencyObject element)
            {
                while (element != null)
                {
                    var manager = GetRegionManager(element);
                    if (manager != null)
                    {
                        return manager;
                    }

                    element = LogicalTreeHelper.GetParent(element)
                        ?? (element is Visual || element is Visual3D ? VisualTreeHelper.GetParent(element) : null);
                }

                return null;
            }

            private static void Adapt(DependencyObject host, Region region)
            {
                var activeViews = (INotifyCollectionChanged)region.ActiveViews;
                switch (host)
                {
                    // Content that the ContentControl already has, or that is bound, is simply
                    // replaced here; Prism's ContentControl adapter throws
                    // InvalidOperationException when Content is already set or bound.
                    case ContentControl contentControl:
                        region.SingleActive = true;
                        activeViews.CollectionChanged += (sender, e) => contentControl.Content = region.ActiveViews.FirstOrDefault();
                        break;
                    case Selector selector:
                        region.SingleActive = true;
                        selector.ItemsSource = region.ViewList;
                        activeViews.CollectionChanged += (sender, e) => selector.SelectedItem = region.ActiveViews.FirstOrDefault();
                        selector.SelectionChanged += (sender, e) =>
                        {
                            if (e.OriginalSource == selector && selector.SelectedItem != null)
                            {
                                region.Activate(selector.SelectedItem);
                            }
                        };
                        break;
                    // This case and the Selector case above set ItemsSource without checking it,
                    // unlike Prism's ItemsControl and Selector adapters, which throw
                    // InvalidOperationException when the control's ItemsSource is already set.
                    case ItemsControl itemsControl:
                        region.AllActive = true;
                        itemsControl.ItemsSource = region.ViewList;
                        break;
                    default:
                        throw new InvalidOperationException($"A {host.GetType().Name} cannot show a region.");
                }
            }
        }
    }
}
