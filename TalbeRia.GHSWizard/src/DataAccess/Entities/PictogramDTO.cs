/*
 * Stores a pictogram's id, symbol id, display symbol string and optional preferred size and
 * position. The constructor sets all of them once, and they are exposed read-only. It does not
 * implement IEntity.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class PictogramDTO
	{
        #region PROPERTIES
		private int _id;
		private int _symbolId;
		/// <summary>
		/// Each preferred size and position value is null when none was supplied.
		/// </summary>
		private float? _preferredWidth;
		private float? _preferredHeight;
		private float? _preferredPositionX;
		private float? _preferredPositionY;
		private string _displaySymbol;
		#endregion

		#region CONSTRUCTOR
		/// <summary>
		/// The parameter order differs from the field order: displaySymbol comes third, before the
		/// four nullable floats, so positional callers must pass it there.
		/// </summary>
		public PictogramDTO(int id, int symbolId, string displaySymbol, float? preferredWidth, float? preferredHeight,
			float? preferredPositionX, float? preferredPositionY)
        {
			_id = id;
			_symbolId = symbolId;
			_displaySymbol = displaySymbol;
			_preferredWidth = preferredWidth;
			_preferredHeight = preferredHeight;
			_preferredPositionX = preferredPositionX;
			_preferredPositionY = preferredPositionY;
		}
        #endregion

        #region GETTERS
		public int Id { get { return _id; } }
		public int SymbolId { get { return _symbolId; } }
		public string DisplaySymbol { get { return _displaySymbol; } }
		public float? PreferredWidth { get { return _preferredWidth; } }
		public float? PreferredHeight { get { return _preferredHeight; } }
		public float? PreferredPositionX { get { return _preferredPositionX; } }
		public float? PreferredPositionY { get { return _preferredPositionY; } }
        #endregion
	}
}
