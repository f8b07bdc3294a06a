/*
 * Holds the text of one signal word in one language, keyed by signal word id and language id. Its
 * settable Language and SignalWordRef references start null.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class SignalWordTextDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private int _signalWordId;
		private int _languageId;
		private string _signalWord;
		private LanguageDTO _language;
		private SignalWordDTO _signalWordRef;
		#endregion

		#region CONSTRUCTOR
		public SignalWordTextDTO(int id, int signalWordId, int languageId, string signalWord)
        {
			_id = id;
			_signalWordId = signalWordId;
			_languageId = languageId;
			_signalWord = signalWord;
		}
        #endregion

        #region GETTERS
		public int Id { get { return _id; } }
		/// <summary>
		/// SignalWord returns the text string, while the SignalWordDTO object is exposed as
		/// SignalWordRef.
		/// </summary>
		public string SignalWord { get { return _signalWord; } }
		public int SignalWordId { get { return _signalWordId; } }
		public int LanguageId { get { return _languageId; } }
		public LanguageDTO Language
		{
			get { return _language; }
			set { _language = value; }
		}

		public SignalWordDTO SignalWordRef
		{
			get { return _signalWordRef; }
			set { _signalWordRef = value; }
		}
        #endregion
	}
}
