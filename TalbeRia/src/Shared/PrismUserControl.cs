/*
 * A UserControl that mirrors Prism's region context into its own RegionContext dependency
 * property, so XAML can bind to it. The constructor copies the current value and then subscribes
 * to the observable context, and each later change of its Value is copied again.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Prism.Common;
using Prism.Regions;

namespace TalbeRia.Shared
{
    public class PrismUserControl : UserControl
    {
        public static readonly DependencyProperty RegionContextProperty;

        public PrismUserControl()
        {
            var observableObject = Prism.Regions.RegionContext.GetObservableContext(this);
            RegionContext = observableObject.Value;
            observableObject.PropertyChanged += OnRegionContextChanged;
        }

        public object RegionContext
        {
            get => GetValue(RegionContextProperty);
            set => SetValue(RegionContextProperty, value);
        }

        private void OnRegionContextChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Value are copied, and other property notifications are ignored.
            if (e.PropertyName == "Value")
            {
                var context = (ObservableObject<object>) sender;
                RegionContext = context.Value;
            }
        }

        /// <summary>
        /// The static constructor registers the property before any instance constructor assigns
        /// it.
        /// </summary>
        static PrismUserControl()
        {
            RegionContextProperty =
                DependencyProperty.Register("RegionContext", typeof(object), typeof(PrismUserControl),
                    new PropertyMetadata((PropertyChangedCallback) null));
        }
    }
}
