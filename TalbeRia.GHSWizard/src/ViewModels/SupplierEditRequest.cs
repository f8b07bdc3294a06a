/*
 * Notification that carries the Supplier to edit into the supplier edit dialog.
 */
using TalbeRia.GHSWizard.Models;
using Prism.Interactivity.InteractionRequest;

namespace TalbeRia.GHSWizard.ViewModels
{
    public class SupplierEditRequest : Notification
    {
        Supplier supplier;
		public Supplier Supplier {
            get { return supplier; }
            set { supplier = value; }
        }
    }
}
