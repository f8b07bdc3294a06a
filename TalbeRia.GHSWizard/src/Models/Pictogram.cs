/*
 * Describes one pictogram: its id, its symbol string wrapped as a display symbol, an optional
 * preferred size and position, and a database symbol that is assigned later.
 */
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Infrastructure.Model;
using System.Drawing;

namespace TalbeRia.GHSWizard.Models
{
	public class Pictogram
	{
		public Pictogram(int id, string displaySymbol, SizeF? preferredSize, PointF? prefferedPosition)
		{
			Id = id;
			PreferredSize = preferredSize;
			PrefferedPosition = prefferedPosition;
			DisplaySymbolText = displaySymbol;
			DisplaySymbol = new SymbolInfo(displaySymbol);
		}

		public int Id { get; }

		public ISymbol DisplaySymbol { get; }

		public string DisplaySymbolText { get; }

        public DatabaseSymbolInfo Symbol { get; set; }

		public SizeF? PreferredSize { get; }

		public PointF? PrefferedPosition { get; }

		public override string ToString()
		{
			// Falls back to the default type name until Symbol is assigned.
			if (Symbol == null)
				return base.ToString();

			return Symbol.Name;
		}
	}
}
