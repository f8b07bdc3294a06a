using TalbeRia.Controls;
using System.Windows;

namespace TalbeRia.PipeWizard.Views
{
    /// <summary>
    /// AmmoniaWizardView.xaml 的交互逻辑
    /// </summary>
    public partial class AmmoniaWizardView : HeaderedView
    {
        /// <summary>
        /// Resolved through the container by its module, then added to the main region.
        /// </summary>
        public AmmoniaWizardView()
        {
            InitializeComponent();
        }
    }
}
