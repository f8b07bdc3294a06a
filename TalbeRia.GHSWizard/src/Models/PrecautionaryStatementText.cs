/*
 * Immutable localized wording of one precautionary statement, which also counts its blank
 * placeholders once, when it is constructed.
 */
using TalbeRia.GHSWizard.Properties;
using System.Linq;

namespace TalbeRia.GHSWizard.Models
{
	public class PrecautionaryStatementText
	{
		public PrecautionaryStatementText(int id, int precautionaryStatementID, int languageId, string text)
		{
			Id = id;
		    PrecautionaryStatementID = precautionaryStatementID;
		    LanguageId = languageId;
		    Text = text;
            // Splits Text on the resource string Strings.BlankSpace and counts the tokens that the
            // tokenizer marks as delimiters.
            BlankSpacesCount = new StringTokenizer(Text, Strings.BlankSpace).GetTokens().Count(c => c.IsDelimiter);
        }

		public int Id { get; }

        public string Text { get; }

        public int PrecautionaryStatementID { get; }

        public int LanguageId { get; }

        public int BlankSpacesCount { get; }


    }
}
