using TalbeRia.Controls;
using TalbeRia.PipeWizard.DataAccess;
using System.Windows;


namespace TalbeRia.PipeWizard.Views
{
    /// <summary>
    /// PipeWizardView.xaml 的交互逻辑
    /// </summary>
    public partial class PipeWizardView : HeaderedView
    {
        /// <summary>
        /// Resolved through the container by its module, then added to the main region under its
        /// view name.
        /// </summary>
        public PipeWizardView()
        {
            InitializeComponent();
        }
    }
}
