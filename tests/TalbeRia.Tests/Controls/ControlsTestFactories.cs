using System.Collections.Generic;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Tests.Core;

namespace TalbeRia.Tests.Controls
{
    // Core's test items and layers, with the groups and the selection the program's document
    // makes (Controls' factories); the item visuals and layer presenters need WPF.
    class ControlsTestFactories : TestFactories, IGroupDiagramItemFactory, IDiagramItemFactory
    {
        public new IGroupDiagramItem Create(IReadOnlyDictionary<IDiagramItem, SubitemInformation> info) => new GroupDiagramItemFactory().Create(info);
        public new IGroupDiagramItem CreatGroupDiagramItem() => new TelerikVisualsDiagramItemFactory().CreatGroupDiagramItem();

        public static GraphController NewDocumentGraph()
        {
            var f = new ControlsTestFactories();
            return new GraphController(f, new SelectionItemFactory(), f, f, f);
        }
    }
}
