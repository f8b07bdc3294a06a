/*
 * Hosts the data-source editing dialog. When a DataRequest arrives, it picks a title from the
 * target's type and forwards the request to every editor in the data-source region whose
 * DataContext implements IDataRequestAware. It then navigates that region to the management view.
 * Finishing is allowed only when all those editors agree, and each editor is notified before the
 * interaction finishes. Apart from the title, the view model keeps no edit state of its own; the
 * editors hold it.
 */
namespace TalbeRia.App.EditModule.ViewModels
{
    using TalbeRia.Core;
    using TalbeRia.Core.Diagrams.Base;
    using TalbeRia.Core.Diagrams.Data;
    using TalbeRia.Core.Diagrams.Items.BarcodeDataSource;
    using TalbeRia.App.Properties;
    using TalbeRia.Shared;
    using Prism.Regions;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TalbeRia.Infrastructure.Model;
    using Prism.Interactivity.InteractionRequest;
    using System.Windows;

    public class DataSourceViewModel : CancellableNotificationViewModelBase<DataRequest>
    {
        private IRegionManager regionManager;
        private string target;

        public DataSourceViewModel(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

        /// <summary>
        /// Holds the dialog title chosen by DetermineTitle, not the target object; it is recomputed
        /// on every new request.
        /// </summary>
        public string Target
        {
            get { return target; }
            private set
            {
                SetProperty(ref target, value, nameof(Target));
            }
        }

        /// <summary>
        /// Re-queried on every access, so it reflects whatever views the region holds at that
        /// moment. Views whose DataContext does not implement IDataRequestAware are skipped, and
        /// Cast throws if any view is not a FrameworkElement.
        /// </summary>
        private IEnumerable<IDataRequestAware> DataRequestAwareEditors 
        {
            get { return regionManager.Regions[EditModule.DataSourceRegion].Views.Cast<FrameworkElement>().Select(t => t.DataContext).OfType<IDataRequestAware>(); }
        }

        protected override void OnRequestChanged(DataRequest newNotification)
        {
            base.OnRequestChanged(newNotification);

            Target = DetermineTitle(newNotification.Target);

            foreach (var e in DataRequestAwareEditors)
            {
                e.OnRequestChanged(request);
            }

            // Shows the management view in the data-source region, addressed by its type name as a
            // relative URI.
            regionManager.RequestNavigate(EditModule.DataSourceRegion, new Uri(nameof(Views.DataSourceManagementView), UriKind.Relative));
        }

        protected override void BeforeFinishInteraction(DataRequest request)
        {
            foreach (var e in DataRequestAwareEditors)
            {
                e.BeforeFinishInteraction(request);
            }
        }

        protected override bool CanFinishInteraction(DataRequest request)
        {
            // All returns true for an empty sequence, so with no aware editors in the region the
            // interaction can finish.
            return DataRequestAwareEditors.All(t => t.CanFinishInteraction(request));
        }

        /// <summary>
        /// The type checks run in order, so an owner matching several interfaces gets the first
        /// matching title; an unrelated or null owner gives an empty title.
        /// </summary>
        private string DetermineTitle(object dataSourceOwner)
        {
            if (dataSourceOwner is DataViewBarcodeDataSource)
            {
                return Resources.DataSourceView_Title_Barcode;
            }
            else if (dataSourceOwner is IScalableTextDiagramItem)
            {
                return Resources.DataSourceView_Title_Scalable;
            }
            else if (dataSourceOwner is IParagraphDiagramItem)
            {
                return Resources.DataSourceView_Title_Paragraph;
            }

            return string.Empty;
        }
    }
}
