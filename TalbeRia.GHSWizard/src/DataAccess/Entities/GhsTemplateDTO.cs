/*
 * Immutable pair of an id and a template string, both fixed by the constructor;
 * GhsSupplyTemplateDTO refers to it through TemplateId and its Template property.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class GhsTemplateDTO : IEntity
	{
        #region PROPERTIES
		private int _id;
		private string _template;
		#endregion

		#region CONSTRUCTOR
		public GhsTemplateDTO(int id, string template)
        {
			_id = id;
			_template = template;
		}
        #endregion

        #region GETTERS
		public int Id{get{return _id;}}
		public string Template { get { return _template; } }
        #endregion
	}
}
