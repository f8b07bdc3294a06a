/*
 * Immutable localized signal word in one language, keyed by its own id, the signal word id and the
 * language id.
 */
namespace TalbeRia.GHSWizard.Models
{
	public class SignalWordText
	{
		public SignalWordText(int id, int signalWordId, int languageId, string signalWord)
		{
			Id = id;
		    SignalWordId = signalWordId;
		    LanguageId = languageId;
		    SignalWord = signalWord;
        }

		public int Id { get; }

		public string SignalWord { get; }

        public int SignalWordId { get; }

        public int LanguageId { get; }
	}
}
