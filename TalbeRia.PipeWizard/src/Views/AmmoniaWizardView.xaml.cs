/*
 * Code-behind for the ammonia wizard view, whose data context is set to its view model when the
 * container injects it.
 */
using TalbeRia.Controls;
using TalbeRia.PipeWizard.ViewModels;
using Unity;
using System.Windows;

namespace TalbeRia.PipeWizard.Views
{
    /// <summary>
    /// AmmoniaWizardView.xaml 的交互逻辑
    /// </summary>
    public partial class AmmoniaWizardView : HeaderedView
    {
        /// <summary>
        /// Unity calls this setter after construction; a view created with new keeps no
        /// DataContext.
        /// </summary>
        [Dependency]
        public AmmoniaWizardViewModel VM
        {
            set { DataContext = value; }
        }

        public AmmoniaWizardView()
        {
            InitializeComponent();
        }
    }
}
