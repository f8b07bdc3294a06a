/*
 * Reads typed multi-binding arguments, reporting failure instead of throwing when a slot is
 * absent.
 */
namespace TalbeRia.App.Extensions
{
    internal static class ArrayExtensions
    {
        /// <summary>
        /// Returns false with a default value for an index past the end, null or UnsetValue;
        /// otherwise it casts, which throws if the boxed type is not T.
        /// </summary>
        public static bool GetValue<T>(this object[] array, int index, out T value)
        {
            if (array.Length <= index)
            {
                value = default(T);
                return false;
            }

            var argumentValue = array[index];
            if (argumentValue == null || argumentValue == System.Windows.DependencyProperty.UnsetValue)
            {
                value = default(T);
                return false;
            }

            value = (T)argumentValue;
            return true;
        }
    }
}
