/*
 * Returns a new CompositeDiagramItem on every call, so no instance is shared between selections.
 */
namespace TalbeRia.Controls.Diagrams
{
    using TalbeRia.Core.Diagrams.Base;
    using TalbeRia.Core.Diagrams.Items;

    public class SelectionItemFactory : ISelectionItemFactory
    {
        public ICompositeDiagramItem Create()
        {
            return new CompositeDiagramItem();
        }
    }
}
