using System.Windows.Controls;
using TalbeRia.Controls;
using TalbeRia.App.GenericLabelAssistantModule.ViewModels;
using Unity;

namespace TalbeRia.App.GenericLabelAssistantModule.Views
{
    public partial class GenericLabelAssistantView : HeaderedView
    {
        /// <summary>
        /// Unity injects the view model after construction, and it becomes the DataContext for all
        /// bindings.
        /// </summary>
        [Dependency]
        public GenericLabelAssistantViewModel VM
        {
            set { DataContext = value; }
        }

        #region Ctor

        public GenericLabelAssistantView()
        {
            // Loads the XAML, which creates the named diagram viewer.
            this.InitializeComponent();
        }
        #endregion
    }
}
