/*
 * Gives keyboard focus to the attached element whenever it is loaded. OnAttached both subscribes
 * to Loaded and focuses at once if the element is already loaded, because a Loaded event that has
 * already fired would not reach the new handler.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace TalbeRia.Shared.Behaviors {
    public class FocusWhenLoadedBehavior : Behavior<FrameworkElement> {
        public FocusWhenLoadedBehavior() {
            IK8ViYLTQMXu5ClR4B.jrwAxApI76g0iRKvjU.zOkOZrpzfJcbm();
        }

        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
            if (AssociatedObject.IsLoaded) {
                Focus();
            }
        }

        protected override void OnDetaching() {
            AssociatedObject.Loaded -= OnLoaded;
            base.OnDetaching();
        }

        private void OnLoaded(object sender, RoutedEventArgs eventArgs) {
            Focus();
        }

        private void Focus() {
            Keyboard.Focus(AssociatedObject);
        }
    }
}
