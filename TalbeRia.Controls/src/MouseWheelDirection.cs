/*
 * Names the two directions a mouse wheel can turn, up or down.
 */
namespace TalbeRia.Controls
{
    public enum MouseWheelDirection
    {
        Up,
        Down
    }
}
