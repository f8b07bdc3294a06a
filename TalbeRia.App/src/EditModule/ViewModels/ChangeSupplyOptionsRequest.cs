/*
 * Lets a dialog edit the supply, ribbon and orientation of a print setup. The view model fills its
 * supply browser from an incoming request, and on finishing copies the browser's choices back into
 * that same request for the caller to read.
 */
using Prism.Interactivity.InteractionRequest;
using System.Printing;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure;
using TalbeRia.Shared;

namespace TalbeRia.App.EditModule.ViewModels
{
    public class SupplyOptionsViewModel : CancellableNotificationViewModelBase<ChangeSupplyOptionsRequest>
    {
        private SupplyBrowser supplyBrowser;

        public SupplyOptionsViewModel(SupplyBrowser supplyBrowser)
        {
            this.supplyBrowser = supplyBrowser;
        }

        public SupplyBrowser SupplyBrowser
        {
            get
            {
                return supplyBrowser;
            }
        }
        
        protected override void OnRequestChanged(ChangeSupplyOptionsRequest newNotification)
        {
            // The ribbon and orientation are set in the continuation, only after
            // InitializeFromSupply completes, so they apply to the browser's state for the new
            // supply rather than the previous one.
            supplyBrowser.InitializeFromSupply(newNotification.Supply)
                .ContinueWith(antc =>
                {
                    supplyBrowser.SelectedRibbon = newNotification.Ribbon;
                    supplyBrowser.SelectedOrientation = newNotification.Orientation;
                });
        }

        /// <summary>
        /// The request takes whatever supply is selected in the browser now, so a supply picked in
        /// the dialog replaces the one the request arrived with.
        /// </summary>
        protected override void BeforeFinishInteraction(ChangeSupplyOptionsRequest request)
        {
            request.Supply = supplyBrowser.SelectedSupply;
            request.Ribbon = supplyBrowser.SelectedRibbon;
            request.Orientation = supplyBrowser.SelectedOrientation;
        }
    }

    /// <summary>
    /// One object carries the values both ways: the caller fills it before the dialog opens, and
    /// BeforeFinishInteraction overwrites it.
    /// </summary>
    public class ChangeSupplyOptionsRequest : Confirmation
    {
        private SupplyInfo supply;
        private RibbonInfo ribbon;
        private PageOrientation orientation;

        public SupplyInfo Supply
        {
            get
            {
                return supply;
            }
            set
            {
                supply = value;
            }
        }

        public RibbonInfo Ribbon
        {
            get
            {
                return ribbon;
            }
            set
            {
                ribbon = value;
            }
        }

        public PageOrientation Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                orientation = value;
            }
        }
    }
}
