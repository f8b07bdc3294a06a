/*
 * Checks that UnitValueWrapper converts lengths between units, taking one inch written in each
 * unit.
 */
using TalbeRia.Controls.Diagrams;
using TalbeRia.Controls.Utils;
using Xunit;

namespace TalbeRia.Tests.Controls
{
    public class UnitTests
    {
        [Fact]
        public void ALengthReadsTheSameInEveryUnit()
        {
            // One inch: 96 px, 2.54 cm, 1000 mil.
            foreach (var (value, unit) in new[] { (96m, Unit.Pixels), (1m, Unit.Inches), (2.54m, Unit.Centimeters), (1000m, Unit.Mils), (1m, Unit.Imperial) })
            {
                var length = new UnitValueWrapper(value, unit);
                Assert.Equal(96m, length.ConvertTo(Unit.Pixels));
                Assert.Equal(1m, length.ConvertTo(Unit.Inches));
                Assert.Equal(2.54m, length.ConvertTo(Unit.Millimeter));
                Assert.Equal(1000m, length.ConvertTo(Unit.Mils));
            }

            // The unit (Unit)9 gives -1 on either side of a conversion: as the source through
            // Pixels and as the target through ConvertTo.
            Assert.Equal(-1m, new UnitValueWrapper(1m, (Unit)9).Pixels);
            Assert.Equal(-1m, new UnitValueWrapper(1m, Unit.Inches).ConvertTo((Unit)9));
        }
    }
}
