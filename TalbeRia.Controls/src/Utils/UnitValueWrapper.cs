/*
 * Holds a decimal length in one unit and reports it in pixels, inches, centimeters or mils on
 * demand; each getter switches on the stored unit, taking 96 pixels and 1000 mils per inch.
 */
using TalbeRia.Controls.Diagrams;

namespace TalbeRia.Controls.Utils
{
    public class UnitValueWrapper
    {
        /// <summary>
        /// The stored value is never changed; each getter recomputes from it, so repeated reads
        /// don't compound rounding.
        /// </summary>
        private decimal _value;
        private Unit _valueUnit;

        public UnitValueWrapper(decimal value, Unit valueUnit)
        {
            this._value = value;
            this._valueUnit = valueUnit;
        }

        /// <summary>
        /// A target unit not listed yields -1 rather than an exception, the same value the getters
        /// return for an unknown stored unit.
        /// </summary>
        public decimal ConvertTo(Unit targetUnit)
        {
            switch (targetUnit)
            {
                case Unit.Pixels:
                    return this.Pixels;
                case Unit.Inches:
                    return this.Inches;
                case Unit.Centimeters:
                    return this.Centimeters;
                case Unit.Mils:
                    return this.Mills;
                default:
                    return -1M;
            }
        }

        /// <summary>
        /// Inches act as the common base: 192 px gives 2, 2.54 cm gives 1, and 500 mils gives 0.5.
        /// </summary>
        public decimal Inches
        {
            get
            {
                switch (this._valueUnit)
                {
                    case Unit.Inches:
                        return this._value;
                    case Unit.Pixels:
                        return this._value / 96M;
                    case Unit.Centimeters:
                        return UnitConvert.ToInches(this._value);
                    case Unit.Mils:
                        return this._value / 1000M;
                    default:
                        return -1M;
                }
            }
        }

        public decimal Centimeters
        {
            get
            {
                switch (this._valueUnit)
                {
                    case Unit.Inches:
                        return UnitConvert.ToCentimeters(this._value);
                    case Unit.Pixels:
                        // Pixels and mils are first reduced to inches, then scaled by 2.54, so 96
                        // px becomes 1 in and then 2.54 cm.
                        return UnitConvert.ToCentimeters(this._value / 96M);
                    case Unit.Centimeters:
                        return this._value;
                    case Unit.Mils:
                        return UnitConvert.ToCentimeters(this._value / 1000M);
                    default:
                        return -1M;
                }
            }
        }

        public decimal Pixels
        {
            get
            {
                switch (this._valueUnit)
                {
                    case Unit.Inches:
                        return this._value * 96M;
                    case Unit.Pixels:
                        return this._value;
                    case Unit.Centimeters:
                        // 5.08 cm is 2 in, which gives 192 px.
                        return UnitConvert.ToInches(this._value) * 96M;
                    case Unit.Mils:
                        return this._value / 1000M * 96M;
                    default:
                        return -1M;
                }
            }
        }

        public decimal Mills
        {
            get
            {
                switch (this._valueUnit)
                {
                    case Unit.Inches:
                        return this._value * 1000M;
                    case Unit.Pixels:
                        // 48 px times 1000 is 48000, and dividing by 96 gives 500 mils.
                        return this._value * 1000M / 96M;
                    case Unit.Centimeters:
                        // Scaling by 1000 before converting to inches gives mils directly: 2.54 cm
                        // becomes 2540, and 2540 / 2.54 = 1000 mils.
                        return UnitConvert.ToInches(this._value * 1000M);
                    case Unit.Mils:
                        return this._value;
                    default:
                        return -1M;
                }
            }
        }
    }
}
