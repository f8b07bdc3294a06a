/*
 * Carries a data-source edit interaction. It is a Prism confirmation extended with the label
 * template, the data view and the target being edited.
 */
namespace TalbeRia.App.EditModule.ViewModels
{
    using TalbeRia.Core.Diagrams.Base;
    using TalbeRia.Core.Diagrams.Data;
    using TalbeRia.Infrastructure.Model;
    using Prism.Interactivity.InteractionRequest;


    public class DataRequest : Confirmation
    {
        public IxtaVexTemplate Label { get; set; }

        public DataView DataView { get; set; }

        public IDataSourceTarget Target { get; set; }
    }
}
