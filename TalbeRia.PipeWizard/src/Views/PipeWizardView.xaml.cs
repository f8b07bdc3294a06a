/*
 * Code-behind for the pipe wizard view, which takes its view model as data context when the
 * container builds it.
 */
using TalbeRia.Controls;
using TalbeRia.PipeWizard.ViewModels;
using Unity;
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
        /// Unity calls this setter after the constructor runs, so XAML bindings reach the view
        /// model only for container-built views.
        /// </summary>
        [Dependency]
        public PipeWizardViewModel VM
        {
            set { DataContext = value; }
        }

        public PipeWizardView()
        {
            InitializeComponent();
        }
    }
}
