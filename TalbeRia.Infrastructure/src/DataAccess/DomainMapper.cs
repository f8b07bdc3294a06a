/*
 * Extension methods that convert color and orientation rows to model objects and back.
 */
using System;
using System.Printing;
using System.Windows;
using System.Windows.Media;
using TalbeRia.Infrastructure.DataAccess.DTO;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.Infrastructure.DataAccess
{
	public static class DomainMapper
	{
		// Colors
		public static SupplyColor ToDomain(this ColorDTO dto)
		{
			// ConvertFromString throws if Code is not a color string; ToDTO writes the color back
			// as "#AARRGGBB" text.
			return new SupplyColor(dto.Id, dto.Name, (Color)ColorConverter.ConvertFromString(dto.Code), dto.GraphicID);
		}

		public static ColorDTO ToDTO(this SupplyColor color)
		{
			return new ColorDTO(color.ID, color.Color.ToString(), color.Name, color.GraphicID);
		}

		// Orientation
		public static SupplyOrientation ToDomain(this SupplyOrientationDTO dto)
		{
			// Enum.Parse is case-sensitive and throws on an unknown name; ToDTO stores the enum
			// name, so values round-trip.
			return new SupplyOrientation(dto.Id, (PageOrientation)Enum.Parse(typeof(PageOrientation), dto.Orientation));
		}

		public static SupplyOrientationDTO ToDTO(this SupplyOrientation orientation)
		{
			return new SupplyOrientationDTO(orientation.ID, orientation.Orientation.ToString());
		}
	}
}
