/*
 * Matches a mouse wheel turn in one direction combined with an exact set of modifier keys, so it
 * can sit in input bindings like a key gesture. A successful match marks the wheel event handled.
 */
using System.Windows.Input;

namespace TalbeRia.Controls
{
    public class MouseWheelGesture : InputGesture
    {
        private MouseWheelDirection _Direction;
        private ModifierKeys _Modifiers;

        public MouseWheelGesture(MouseWheelDirection direction, ModifierKeys keys)
        {
            Direction = direction;
            Modifiers = keys;
        }

        public MouseWheelDirection Direction { get => _Direction; private set => _Direction = value; }
        public ModifierKeys Modifiers { get => _Modifiers; private set => _Modifiers = value; }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            var args = inputEventArgs as MouseWheelEventArgs;

            if (args == null)
            {
                return false;
            }

            // The sign of Delta decides the direction: positive is Up and negative is Down, so a
            // zero delta matches neither.
            if (
                (Direction == MouseWheelDirection.Up && args.Delta > 0) ||
                (Direction == MouseWheelDirection.Down && args.Delta < 0))
            {
                // Modifiers must match exactly; Ctrl+Shift does not match a Ctrl gesture.
                // Only a full match consumes the wheel event.
                if (Modifiers != Keyboard.Modifiers)
                {
                    return false;
                }

                inputEventArgs.Handled = true;
                return true;
            }

            return false;
        }
    }
}
