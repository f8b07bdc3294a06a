/*
 * Implements IGroupDiagramItemFactory by handing the given per-subitem dictionary to a new
 * GroupDiagramItem, which stores that same instance.
 */
namespace TalbeRia.Controls.Diagrams {
	#region -- Using directives ---------------------
	using System.Collections.Generic;

	using Core.Diagrams;
	using Core.Diagrams.Base;

	#endregion //Using directives

	public class GroupDiagramItemFactory : IGroupDiagramItemFactory {
		public IGroupDiagramItem Create(IReadOnlyDictionary<IDiagramItem, SubitemInformation> subitemInformation) {
			return new GroupDiagramItem(subitemInformation);
		}
	}
}
