/*
 * Immutable record of a signal word id and an integer precedence, both passed to the constructor;
 * the text for each language lives in SignalWordTextDTO.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class SignalWordDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private int _precedence;
		#endregion

		#region CONSTRUCTOR
		public SignalWordDTO(int id, int precedence)
        {
			_id = id;
			_precedence = precedence;
		}
        #endregion

        #region GETTERS
		public int Id { get { return _id; } }
		public int Precedence { get { return _precedence; } }
        #endregion
	}
}
