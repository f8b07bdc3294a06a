/*
 * Provides one command that opens the current product's SDS document in the default browser
 * through OSUtils.
 */
using TalbeRia.Shared.Utils;
using Prism.Commands;
using Prism.Regions;
using System.Windows.Input;

namespace TalbeRia.GHSWizard.ViewModels
{
    public class EditSubstance_SDSViewModel : EditSubstanceViewModelBase
    {
        public EditSubstance_SDSViewModel(IRegionManager regionManager) : base(regionManager)
        {
            _viewSDSCommand = new DelegateCommand(OnViewSDS);
        }

        private readonly DelegateCommand _viewSDSCommand;

        public ICommand ViewSDSCommand => _viewSDSCommand;

        void OnViewSDS()
        {
            // Does nothing when the product, its SDS or the document string is null or empty.
            if (string.IsNullOrEmpty(Product?.SDS?.Document)) return;
            OSUtils.OpenInDefaultBrowser(Product.SDS.Document);
        }
    }
}
