/*
 * Converts between inches and centimeters using the exact factor of 2.54 centimeters per inch.
 */
namespace TalbeRia.Controls.Utils
{
    public static class UnitConvert
    {
        private static readonly decimal Cent = 2.54M;

        public static decimal ToCentimeters(decimal inches) => inches * 2.54M;
        public static decimal ToInches(decimal centimeters) => centimeters / 2.54M;
    }
}
