/*
 * Wraps one XElement and writes or reads typed values as its attributes, formatting and parsing
 * numbers with the invariant culture so stored text does not depend on the current locale. Points,
 * sizes and rectangles go through SerializationHelper.ToInch when written and, by default, back
 * through FromInch when read. Strings written as attributes or text first lose the control
 * characters that XML 1.0 cannot hold. Of the Read methods, only ReadStringProperty tolerates a
 * missing attribute; the others dereference it and throw.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Drawing;

namespace TalbeRia.Core.Diagrams.Serialization
{
    public abstract class XmlSerializationInfoBase
    {
        private XElement _element;
        public XmlSerializationInfoBase(XElement element)
        {
            _element = element;
        }
        public XElement Element
        {
            get { return _element; }
        }
        /// <summary>
        /// A null value passes through ReplaceHexadecimalSymbols unchanged, and XAttribute then
        /// throws ArgumentNullException, so callers must pass a non-null string.
        /// </summary>
        public void AddProperty(string name, string value)
        {
            _element.Add(new XAttribute(name, ReplaceHexadecimalSymbols(value)));
        }
        /// <summary>
        /// The cleaned text is appended as a text node after any existing content, and GetContent
        /// reads it back through Element.Value.
        /// </summary>
        public void AddContent(string text)
        {
            _element.Add(ReplaceHexadecimalSymbols(text));
        }
        /// <summary>
        /// The Type is stored through XAttribute's object conversion, which uses Type.ToString,
        /// giving the namespace-qualified name without the assembly, e.g. System.Int32.
        /// </summary>
        public void AddProperty(string name, Type value)
        {
            _element.Add(new XAttribute(name, value));
        }
        public void AddProperty(string name, Media.Geometry value)
        {
            _element.Add(new XAttribute(name, value.ToString(CultureInfo.InvariantCulture)));
        }
        public void AddProperty(string name, Double value)
        {
            _element.Add(new XAttribute(name, value.ToString(CultureInfo.InvariantCulture)));
        }
        public void AddProperty(string name, Single value)
        {
            _element.Add(new XAttribute(name, value.ToString(CultureInfo.InvariantCulture)));
        }
        public void AddProperty(string name, Decimal value)
        {
            _element.Add(new XAttribute(name, value.ToString(CultureInfo.InvariantCulture)));
        }
        public void AddProperty(string name, Int32 value)
        {
            _element.Add(new XAttribute(name, value.ToString(CultureInfo.InvariantCulture)));
        }
        /// <summary>
        /// Char.Parse in ReadCharProperty needs exactly one character back, which this
        /// single-character string provides.
        /// </summary>
        public void AddProperty(string name, Char value)
        {
            _element.Add(new XAttribute(name, value.ToString()));
        }
        public void AddProperty(string name, Int64 value)
        {
            _element.Add(new XAttribute(name, value.ToString(CultureInfo.InvariantCulture)));
        }
        public void AddProperty(string name, Color value)
        {
            _element.Add(new XAttribute(name, StringUtils.ToString(value, CultureInfo.InvariantCulture)));
        }
        /// <summary>
        /// The point is passed through ToInch before formatting. ReadPointProperty undoes this with
        /// FromInch unless normalize is false, in which case the stored values come back unchanged.
        /// </summary>
        public void AddProperty(string name, PointF value)
        {
            _element.Add(new XAttribute(name, StringUtils.ToString(SerializationHelper.ToInch(value), CultureInfo.InvariantCulture)));
        }
        public void AddProperty(string name, SizeF value)
        {
            _element.Add(new XAttribute(name, StringUtils.ToString(SerializationHelper.ToInch(value), CultureInfo.InvariantCulture)));
        }
        public void AddProperty(string name, RectangleF value)
        {
            _element.Add(new XAttribute(name, StringUtils.ToString(SerializationHelper.ToInch(value), CultureInfo.InvariantCulture)));
        }
        /// <summary>
        /// Convert.ToString gives "True" or "False", and Boolean.Parse in ReadBoolProperty accepts
        /// both case-insensitively.
        /// </summary>
        public void AddProperty(string name, Boolean value)
        {
            _element.Add(new XAttribute(name, Convert.ToString(value, CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Convert.ToString formats a Guid in the hyphenated "D" form, which Guid.Parse in
        /// ReadGuidProperty accepts.
        /// </summary>
        public void AddProperty(string name, Guid value)
        {
            _element.Add(new XAttribute(name, Convert.ToString(value, CultureInfo.InvariantCulture)));
        }
        public bool ContainsProperty(string name)
        {
            var attr = _element.Attribute(name);
            return attr != null;
        }

        /// <summary>
        /// Returns true only when the attribute exists and Field.IsField accepts its text; calling
        /// this first keeps ReadField from being reached with a missing attribute.
        /// </summary>
        public bool IsFieldProperty(string name)
        {
            var attr = _element.Attribute(name);
            return attr != null && Field.IsField(attr.Value);
        }

        public Field ReadField(string name)
        {
            var fld = Field.Parse(_element.Attribute(name).Value);
            // Every field read here leaves with ShouldSerialize set to true, whatever Field.Parse
            // produced.
            fld.ShouldSerialize = true;
            return fld;
        }

        /// <summary>
        /// Returns the raw attribute text; unlike ReadStringProperty, a missing attribute throws
        /// NullReferenceException.
        /// </summary>
        public string ReadProperty(string name)
        {
            return _element.Attribute(name).Value;
        }
        public Media.Geometry ReadGeometryProperty(string name)
        {
            return Media.Geometry.CreateGeometryFromString(_element.Attribute(name).Value, CultureInfo.InvariantCulture);
        }
        public double ReadDoubleProperty(string name)
        {
            return Double.Parse(_element.Attribute(name).Value, CultureInfo.InvariantCulture);
        }
        public float ReadFloatProperty(string name)
        {
            return Single.Parse(_element.Attribute(name).Value, CultureInfo.InvariantCulture);
        }
        public decimal ReadDecimalProperty(string name)
        {
            return Decimal.Parse(_element.Attribute(name).Value, CultureInfo.InvariantCulture);
        }
        public int ReadIntProperty(string name)
        {
            return Int32.Parse(_element.Attribute(name).Value, CultureInfo.InvariantCulture);
        }
        public byte ReadByteProperty(string name)
        {
            return Byte.Parse(_element.Attribute(name).Value, CultureInfo.InvariantCulture);
        }
        public char ReadCharProperty(string name)
        {
            return Char.Parse(_element.Attribute(name).Value);
        }
        public long ReadInt64Property(string name)
        {
            return Int64.Parse(_element.Attribute(name).Value, CultureInfo.InvariantCulture);
        }
        public bool ReadBoolProperty(string name)
        {
            return Boolean.Parse(_element.Attribute(name).Value);
        }
        public string ReadStringProperty(string name)
        {
            return _element.Attribute(name)?.Value;
        }

        public Guid ReadGuidProperty(string name)
        {
            return Guid.Parse(_element.Attribute(name).Value);
        }
        /// <summary>
        /// Because normalize defaults to true, stored inch values are converted through FromInch
        /// unless the caller asks for the raw parsed point; the method is virtual so derived
        /// readers can override it.
        /// </summary>
        public virtual PointF ReadPointProperty(string name, bool normalize = true)
        {
            var result = StringUtils.ParsePoint(_element.Attribute(name).Value, CultureInfo.InvariantCulture);
            if (normalize)
            {
                return SerializationHelper.FromInch(result);
            }
            return result;
        }

        public virtual SizeF ReadSizeProperty(string name, bool normalize = true)
        {
            var result = StringUtils.ParseSize(_element.Attribute(name).Value, CultureInfo.InvariantCulture);
            if (normalize)
            {
                return SerializationHelper.FromInch(result);
            }
            return result;
        }

        /// <summary>
        /// Enum.Parse accepts a member name or numeric text, matches names case-sensitively in this
        /// overload, and throws ArgumentException for an unknown name.
        /// </summary>
        public object ReadEnumProperty(Type enumType, string name)
        {
            return Enum.Parse(enumType, _element.Attribute(name).Value);
        }
        public virtual RectangleF ReadRectProperty(string name, bool normalize = true)
        {
            var result = StringUtils.ParseRectangle(_element.Attribute(name).Value, CultureInfo.InvariantCulture);
            if (normalize)
            {
                return SerializationHelper.FromInch(result);
            }
            return result;
        }
        public Color ReadColorProperty(string name)
        {
            var s = _element.Attribute(name).Value;
            // An empty attribute value yields Color.Empty without calling ParseColor, while a
            // missing attribute still throws.
            if (string.IsNullOrEmpty(s)) return Color.Empty;

            return StringUtils.ParseColor(s);
        }
        public Type ReadTypeProperty(string name)
        {
            // Type.GetType with a name that has no assembly finds only types in the calling
            // assembly or the core library, and returns null for anything else.
            return Type.GetType(_element.Attribute(name).Value);
        }
        public string GetContent()
        {
            return _element.Value;
        }

        public static string ReplaceHexadecimalSymbols(string txt)
        {            
            if (string.IsNullOrEmpty(txt))
            {
                return txt;
            }

            // The character class removes the C0 control characters except tab, line feed and
            // carriage return, so "a\x01b" becomes "ab" while "a\tb" is kept.
            string r = @"[\x00-\x08\x0B\x0C\x0E-\x1F]";
            return Regex.Replace(txt, r, string.Empty, RegexOptions.Compiled);
        }
    }
}
