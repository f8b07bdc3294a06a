/*
 * Immutable pairing of a numeric id with a template string.
 */
namespace TalbeRia.GHSWizard.Models
{
	public class GhsTemplate
	{
		public GhsTemplate(int id, string template)
		{
			Id = id;
            Template = template;
		}

		public int Id { get; }

        public string Template { get; }
    }
}
