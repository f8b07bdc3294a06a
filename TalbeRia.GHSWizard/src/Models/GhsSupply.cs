/*
 * Holds the layout data for placing pictograms on one supply. An optional pictogram size, border,
 * template diamond count and up to five pictogram centers come in through the constructor, and a
 * template, supply and orientation are assigned afterwards. Assigning Supply derives
 * SupplyDiamondsCount from the supply option's name, so both that count and Dimensions depend on
 * Supply being set first. The centers are packed into an array in argument order, and
 * GetPictogramCenter reads them by position, returning null for positions past the end.
 */
using TalbeRia.Infrastructure.Model;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;

namespace TalbeRia.GHSWizard.Models
{
	public class GhsSupply
	{
		private PointF[] _pictogramCenters;
		private SizeF? _pictogramSize;
		private int _id;
        private GhsTemplate _template;
        private SupplyInfo _supply;
        private SupplyOrientation _supplyOrientation;
        private int? _templateDiamondCount;
        private int? _pictogramBorder;
        private int _supplyDiamondsCount;

        public GhsSupply(int id, SizeF? pictogramSize,
            int? templateDiamondCount, 
            int? pictogramBorder, 
            PointF? pictogram1Center, 
            PointF? pictogram2Center,
            PointF? pictogram3Center,
			PointF? pictogram4Center,
			PointF? pictogram5Center)
		{
			_id = id;
			_pictogramSize = pictogramSize;
            _templateDiamondCount = templateDiamondCount;
            _pictogramBorder = pictogramBorder;

            // Null centers are skipped rather than stored, so later centers shift down. If only
            // centers 1, 3 and 4 are given, the array has length 3 and center 3 sits at index 1.
            var temp = new List<PointF>();

            if (pictogram1Center.HasValue)
                temp.Add(pictogram1Center.Value);

            if (pictogram2Center.HasValue)
                temp.Add(pictogram2Center.Value);

            if (pictogram3Center.HasValue)
                temp.Add(pictogram3Center.Value);

            if (pictogram4Center.HasValue)
                temp.Add(pictogram4Center.Value);

            if (pictogram5Center.HasValue)
                temp.Add(pictogram5Center.Value);

            _pictogramCenters = temp.ToArray();
		}

        public int Id
        {
            get
            {
                return _id;
            }
        }

	    /// <summary>
	    /// Reads straight through to the assigned supply, so Supply must be set before this is
	    /// read.
	    /// </summary>
	    public SupplyDimension Dimensions => _supply.Dimensions;

        /// <summary>
        /// Zero until Supply is assigned; afterwards it is the number parsed from the option name.
        /// </summary>
        public int SupplyDiamondsCount => _supplyDiamondsCount;

	    public int? PictogramBorder => _pictogramBorder;

		public int? TemplateDiamondCount => _templateDiamondCount;

        public SizeF? PictogramSize
		{
			get
			{
				return _pictogramSize;
			}
		}

		public PointF[] PictogramCenters
		{
			get
			{
				return _pictogramCenters;
			}
		}

        public GhsTemplate Template
        {
            get
            {
                return _template;
            }
            set
            {
                if (_template == value)
                    return;

                _template = value;
            }
        }

		/// <summary>
		/// Positions follow the packed array, not the constructor's argument numbers. Any index at
		/// or past the number of supplied centers yields null.
		/// </summary>
		public PointF? GetPictogramCenter(int index)
		{
			if (_pictogramCenters.Length > index)
			{
				return _pictogramCenters[index];
			}
			return null;
		}

        public SupplyInfo Supply
        {
            get { return _supply; }
            // Setting null throws when the option name is read. If the name does not match, the
            // diamond count is reset to zero.
            set
            {
                // Assigning the same instance again does nothing and does not parse the option
                // name again.
                if (_supply == value)
                    return;

                _supply = value;

                var match = _regex.Match( _supply.Option.Name);
                if (match.Success)
                {
                    _supplyDiamondsCount = int.Parse(match.Groups[1].Value);
                }
                else
                {
                    _supplyDiamondsCount = 0;
                }
            }
        }

        /// <summary>
        /// Matches, at the end of the name, a space, a run of digits, a space and Raute followed by
        /// any number of n. For an option named "Etikett 3 Rauten", group 1 is "3", which gives a
        /// count of 3.
        /// </summary>
        private static readonly Regex _regex = new Regex(@" ([0-9]*) Raute(n)*$");

        public SupplyOrientation Orientation
        {
            get
            {
                return _supplyOrientation;
            }
            set
            {
                _supplyOrientation = value;
            }
        }
    }
}
