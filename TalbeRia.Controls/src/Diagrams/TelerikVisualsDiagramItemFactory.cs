/*
 * Overrides three creation methods of WpfDiagramItemFactory to return WpfSymbolDiagramItem,
 * NeoBarcodeDiagramItem and TelerikParagraphDiagramItem; any other item kinds are created as the
 * base factory does.
 */
namespace TalbeRia.Controls.Diagrams {
	#region -- Using directives ---------------------

	using Core.Diagrams.Base;

	using Visuals;
	using Visuals.Telerik;

	#endregion //Using directives

	public class TelerikVisualsDiagramItemFactory : WpfDiagramItemFactory {
		public override ISymbolDiagramItem CreateSymbolDiagramItem() {
			return new WpfSymbolDiagramItem();
		}

		public override IBarcodeDiagramItem CreateBarcodeDiagramItem() {
			return new NeoBarcodeDiagramItem();
		}

		public override IParagraphDiagramItem CreateParagraphDiagramItem() {
			return new TelerikParagraphDiagramItem();
		}
	}
}
