using TalbeRia.Shared;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for ElementViewer.xaml
    /// </summary>
    public partial class ElementViewer : PrismUserControl
    {
        /// <summary>
        /// Markup-only view; all behaviour lives in the XAML.
        /// </summary>
        public ElementViewer()
        {
            InitializeComponent();
        }
    }
}
