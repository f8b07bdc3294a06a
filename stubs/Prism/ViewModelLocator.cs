// Stand-in for Prism's view model locator (Prism.Mvvm.ViewModelLocator), written from this
// project's views: a view that sets AutoWireViewModel gets as its DataContext the view model of
// the same name, by the convention Views.SomeView -> ViewModels.SomeViewModel in the view's
// assembly, made by the container the bootstrapper set up (or by its public constructor when
// there is none).
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireViewModelChanged));

        /// <summary>
        /// Makes a view model of the given type; the bootstrapper sets it to its container.
        /// </summary>
        internal static Func<Type, object> ViewModelFactory { get; set; } = Activator.CreateInstance;

        public static bool GetAutoWireViewModel(DependencyObject view)
        {
            return (bool)view.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(DependencyObject view, bool value)
        {
            view.SetValue(AutoWireViewModelProperty, value);
        }

        private static void OnAutoWireViewModelChanged(DependencyObject view, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue || !(view is FrameworkElement element))
            {
                return;
            }

            var viewType = view.GetType();
            var viewModelName = viewType.FullName.Replace(".Views.", ".ViewModels.") + (viewType.Name.EndsWith("View") ? "Model" : "ViewModel");
            var viewModelType = viewType.Assembly.GetType(viewModelName)
                ?? throw new InvalidOperationException($"The view {viewType.FullName} has no view model {viewModelName}.");
            element.DataContext = ViewModelFactory(viewModelType);
        }
    }
}
