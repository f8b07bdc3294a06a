using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Registers the view's shortcut keys with the window that shows the view, so they work
    /// wherever the focus is in that window, and takes them away again when the view is unloaded.
    /// </summary>
    public class RegisterAppShortcutKeysBehavior : Behavior<FrameworkElement>
    {
        private InputBindingCollection _inputBindings = new InputBindingCollection();

        private Window _window;

        /// <summary>
        /// The shortcuts; a new collection assigned while the view is shown replaces the
        /// registered one at once.
        /// </summary>
        public InputBindingCollection InputBindings
        {
            get { return _inputBindings; }
            set
            {
                var window = _window;
                Unregister();
                _inputBindings = value ?? new InputBindingCollection();
                if (window != null)
                    Register(window);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.Unloaded += OnUnloaded;
            if (AssociatedObject.IsLoaded)
                Register(Window.GetWindow(AssociatedObject));
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.Unloaded -= OnUnloaded;
            Unregister();
            base.OnDetaching();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Register(Window.GetWindow(AssociatedObject));
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unregister();
        }

        private void Register(Window window)
        {
            if (window == null || _window == window)
                return;

            Unregister();
            _window = window;
            foreach (var binding in _inputBindings.OfType<InputBinding>())
                _window.InputBindings.Add(binding);
        }

        private void Unregister()
        {
            if (_window == null)
                return;

            foreach (var binding in _inputBindings.OfType<InputBinding>())
                _window.InputBindings.Remove(binding);
            _window = null;
        }
    }
}
