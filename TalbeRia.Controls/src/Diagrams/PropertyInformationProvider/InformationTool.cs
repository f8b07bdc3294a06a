/*
 * Wraps a composite selection in one DiagramItemDecorator, built in the constructor, and exposes
 * it as a dynamic object. Every read of Properties returns that same caching wrapper.
 */
namespace TalbeRia.Controls.Diagrams.PropertyInformationProvider
{
    using TalbeRia.Core.Diagrams.Base;
    using TalbeRia.Core.Diagrams.Properties;
    using System.Dynamic;
    using System.Windows;
    using System.Windows.Controls;

    public class InformationTool
    {
        private ICompositeDiagramItem _selection;
        private DiagramItemDecorator _decorator;

        public InformationTool(ICompositeDiagramItem selection)
        {
            _selection = selection;
            _decorator = new DiagramItemDecorator(selection);
        }

        public DynamicObject Properties => this._decorator;
    }
}
