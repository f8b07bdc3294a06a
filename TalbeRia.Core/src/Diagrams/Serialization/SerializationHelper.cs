/*
 * Converts diagram coordinates to and from inches at 96 units per inch, for single values, points,
 * sizes and rectangles, and builds serialization info that carries only a "Content" element. The
 * overloads apply the scalar conversion to each component. Converting back from inches rounds to
 * four decimal places, so a round trip can differ from the input beyond that precision.
 */
using System;
using System.Drawing;
using System.Xml.Linq;

namespace TalbeRia.Core.Diagrams.Serialization
{
	public static class SerializationHelper
	{
		public static float ToInch(float o)
		{
			// No rounding happens in this direction: for example, 144 becomes 1.5.
			return o / 96;
		}

		public static PointF ToInch(PointF point)
		{
			return new PointF(ToInch(point.X), ToInch(point.Y));
		}

		public static SizeF ToInch(SizeF size)
		{
			return new SizeF(ToInch(size.Width), ToInch(size.Height));
		}

		public static RectangleF ToInch(RectangleF rect)
		{
			return new RectangleF(ToInch(rect.X), ToInch(rect.Y), ToInch(rect.Width), ToInch(rect.Height));
		}

		public static float FromInch(float o)
		{
			// Rounding to four places removes float noise: 0.3333333 inches gives 31.9999968,
			// which is stored as 32.
			return (float)Math.Round(o * 96, 4);
		}

		public static PointF FromInch(PointF point)
		{
			return new PointF(FromInch(point.X), FromInch(point.Y));
		}

		public static SizeF FromInch(SizeF size)
		{
			return new SizeF(FromInch(size.Width), FromInch(size.Height));
		}

		public static RectangleF FromInch(RectangleF rect)
		{
			return new RectangleF(FromInch(rect.X), FromInch(rect.Y), FromInch(rect.Width), FromInch(rect.Height));
		}

		/// <summary>
		/// 指定したコンテンツを持つXmlSerializationInfoクラスを生成し、返します。
		/// </summary>
		public static XmlSerializationInfo CreateSerializationInfo(string content = "")
		{
			var serializationContent = new XElement("Content");
			// The string is stored as the element's text content, and the default empty string
			// gives an empty element.
			serializationContent.Value = content;

			return new XmlSerializationInfo(null, null, serializationContent);
		}
	}
}
