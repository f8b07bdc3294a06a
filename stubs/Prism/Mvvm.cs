// Stand-in for Prism's MVVM helpers (Prism.Mvvm), written from this project's callers:
// BindableBase raises PropertyChanged when a property really changes, ErrorsContainer keeps
// the validation errors of each property for INotifyDataErrorInfo, and ViewModelLocator gives a
// view the view model named after it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged, only when it differs from the stored one.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The validation errors of an object, per property; every change of a property's errors is
    /// reported with the property name through the callback given to the constructor.
    /// </summary>
    public class ErrorsContainer<T>
    {
        private readonly Action<string> raiseErrorsChanged;
        private readonly Dictionary<string, List<T>> errors = new Dictionary<string, List<T>>();

        public ErrorsContainer(Action<string> raiseErrorsChanged)
        {
            this.raiseErrorsChanged = raiseErrorsChanged ?? throw new ArgumentNullException(nameof(raiseErrorsChanged));
        }

        public bool HasErrors => errors.Count != 0;

        public IEnumerable<T> GetErrors(string propertyName)
        {
            return errors.TryGetValue(propertyName ?? string.Empty, out var list) ? list.ToList() : new List<T>();
        }

        public void ClearErrors<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            SetErrors(propertyExpression, null);
        }

        /// <summary>
        /// Replaces the errors of the property read by the expression, such as () => Name; no
        /// errors removes them. The callback runs only when the property had errors or gets some.
        /// </summary>
        public void SetErrors<TProperty>(Expression<Func<TProperty>> propertyExpression, IEnumerable<T> propertyErrors)
        {
            var propertyName = PropertySupport.ExtractMember(propertyExpression).Member.Name;
            var list = propertyErrors?.ToList() ?? new List<T>();
            var hadErrors = errors.Remove(propertyName);
            if (list.Count != 0)
            {
                errors[propertyName] = list;
            }

            if (hadErrors || list.Count != 0)
            {
                raiseErrorsChanged(propertyName);
            }
        }
    }

    internal static class PropertySupport
    {
        /// <summary>
        /// The member read by an expression such as () => Name or () => this.Name.
        /// </summary>
        internal static MemberExpression ExtractMember(LambdaExpression expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return body as MemberExpression
                ?? throw new ArgumentException("The expression must read a property.", nameof(expression));
        }
    }

    /// <summary>
    /// Finds the view model of a view by name: the view ...Views.XView (or ...Views.X) gets
    /// ...ViewModels.XViewModel of the view's assembly, made by the default factory, which the
    /// bootstrapper sets to resolve it from the container.
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static Func<Type, object> defaultViewModelFactory = Activator.CreateInstance;

        public static void SetDefaultViewModelFactory(Func<Type, object> viewModelFactory)
        {
            defaultViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        }

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContext)
        {
            var viewType = view.GetType();
            var viewModelName = viewType.FullName.Replace(".Views.", ".ViewModels.") + (viewType.Name.EndsWith("View") ? "Model" : "ViewModel");
            var viewModelType = viewType.Assembly.GetType(viewModelName);
            if (viewModelType != null)
            {
                setDataContext(view, defaultViewModelFactory(viewModelType));
            }
        }
    }

    /// <summary>
    /// AutoWireViewModel="True" sets the element's DataContext to the view model that
    /// ViewModelLocationProvider finds for it.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireViewModelChanged));

        public static bool GetAutoWireViewModel(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoWireViewModelProperty, value);
        }

        private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && d is FrameworkElement element)
            {
                ViewModelLocationProvider.AutoWireViewModelChanged(element, (view, viewModel) => ((FrameworkElement)view).DataContext = viewModel);
            }
        }
    }
}
