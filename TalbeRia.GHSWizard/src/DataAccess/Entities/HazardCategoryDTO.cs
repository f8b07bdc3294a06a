/*
 * Stores a hazard category's id and the ids of its class, optional signal word and optional hazard
 * statement, all fixed at construction. The constructor does not set the object references or the
 * Pictograms list, so they stay null until other code assigns them.
 */
using System.Collections.Generic;
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
    public class HazardCategoryDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private int _hazardClassId;
		/// <summary>
		/// Both ids are nullable, so a category can be built with no signal word id or no hazard
		/// statement id.
		/// </summary>
		private int? _signalWordId;
		private int? _hazardStatementId;
		private HazardClassDTO _hazardClass;
		private SignalWordDTO _signalWord;
		private HazardStatementDTO _hazardStatement;
		private List<int> _pictograms;
		#endregion

		#region CONSTRUCTOR
		public HazardCategoryDTO(int id, int hazardClassId, int? signalWordId, int? hazardStatementId)
        {
			_id = id;
			_hazardClassId = hazardClassId;
			_signalWordId = signalWordId;
			_hazardStatementId = hazardStatementId;
		}
        #endregion

        #region GETTERS
		public int Id { get { return _id; } }
		public int HazardClassId { get { return _hazardClassId; } }
		public int? SignalWordId { get { return _signalWordId; } }
		public int? HazardStatementId { get { return _hazardStatementId; } }

		public HazardClassDTO HazardClass
		{
			get { return _hazardClass; }
			set { _hazardClass = value; }
		}

		public SignalWordDTO SignalWord
		{
			get { return _signalWord; }
			set { _signalWord = value; }
		}

		public HazardStatementDTO HazardStatement
		{
			get { return _hazardStatement; }
			set { _hazardStatement = value; }
		}

		/// <summary>
		/// The list holds plain ints, not PictogramDTO objects, and the setter replaces the whole
		/// list reference.
		/// </summary>
		public List<int> Pictograms
		{
			get { return _pictograms; }
			set { _pictograms = value; }
		}
        #endregion
	}
}
