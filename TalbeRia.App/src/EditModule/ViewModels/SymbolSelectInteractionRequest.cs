/*
 * A confirmation that hands the symbol chosen in the symbol picker back to the caller.
 */
namespace TalbeRia.App.EditModule.ViewModels
{
    using TalbeRia.Core.Diagrams.Base;
    using Prism.Interactivity.InteractionRequest;

    public class SymbolSelectInteractionRequest : Confirmation
    {
        public ISymbol SelectedSymbol { get; set; }
    }
}
