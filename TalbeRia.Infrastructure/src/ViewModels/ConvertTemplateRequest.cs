/*
 * Carries a label template into the template-conversion dialog and, once the user confirms, brings
 * back the chosen supply, ribbon and page orientation; TemplateConvertViewModel reads Template and
 * fills the other three.
 */
using TalbeRia.Infrastructure.Model;
using Prism.Interactivity.InteractionRequest;
using System.Printing;

namespace TalbeRia.Infrastructure.ViewModels
{
    /// <summary>
    /// As a Prism Confirmation, its Confirmed flag tells whether the output properties were set.
    /// </summary>
    public class ConvertTemplateRequest : Confirmation
    {
        private TacLabelTemplate _template;
        private SupplyInfo _supply;
        private RibbonInfo _ribbon;
        private PageOrientation _orientation;

        public TacLabelTemplate Template
        {
            get { return _template; }
            set { _template = value; }
        }

        public SupplyInfo Supply
        {
            get { return _supply; }
            set { _supply = value; }
        }

        public RibbonInfo Ribbon
        {
            get { return _ribbon; }
            set { _ribbon = value; }
        }

        public PageOrientation Orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }
    }
}
