/*
 * Backs the template-conversion dialog. When a request arrives, it prepares the shared
 * SupplyBrowser with a suggested supply, a resin ribbon and the template's orientation. When the
 * dialog closes confirmed, it copies the browser's selections into the request.
 */
using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;
using System;
using System.Linq;
using System.Printing;

namespace TalbeRia.Infrastructure.ViewModels
{
    public class TemplateConvertViewModel : CancellableNotificationViewModelBase<ConvertTemplateRequest>
    {
        private SupplyBrowser _supplyBrowser;
        private TacLabelTemplate _template;
        private ITemplateConvertor _templateConvertor;

        public TemplateConvertViewModel(SupplyBrowser supplyBrowser, ITemplateConvertor templateConvertor)
        {
            _supplyBrowser = supplyBrowser;
            _templateConvertor = templateConvertor;
        }

        public SupplyBrowser SupplyBrowser
        {
            get
            {
                return _supplyBrowser;
            }
        }

        protected async override void OnRequestChanged(ConvertTemplateRequest newNotification)
        {
            _template = newNotification.Template;
            // Null categories mark a browser not yet loaded; initialising only then reuses data
            // loaded for an earlier request.
            if (_supplyBrowser.SupplyCategories == null)
            {
                await _supplyBrowser.Initialize();
            }

            SupplyInfo suggestedSupply = _templateConvertor.SuggestSupply(_template);
            // With no suggestion, the browser keeps whatever it had selected; otherwise selections
            // are set from the category down to the supply itself.
            if (suggestedSupply != null)
            {
                _supplyBrowser.SelectedSupplyCategory = suggestedSupply.Category;
                _supplyBrowser.SelectedOption = suggestedSupply.Option;
                _supplyBrowser.SelectedSize = suggestedSupply.Dimensions;
                _supplyBrowser.SelectedSupply = suggestedSupply;
            }

            // Null if no ribbon's color is named exactly RESIN.
            _supplyBrowser.SelectedRibbon = _supplyBrowser.Ribbons.FirstOrDefault(c => c.Color.Name == "RESIN");

            _supplyBrowser.SelectedOrientation = _template.Orientation;
        }

        protected override void BeforeFinishInteraction(ConvertTemplateRequest request)
        {
            // On cancel, the request's Supply, Ribbon and Orientation are left untouched.
            if (!request.Confirmed)
            {
                return;
            }

            request.Supply = _supplyBrowser.SelectedSupply;
            request.Ribbon = _supplyBrowser.SelectedRibbon;
            request.Orientation = _supplyBrowser.SelectedOrientation;
        }
    }
}
