using TalbeRia.Shared;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for RibbonView_Format.xaml
    /// </summary>
    public partial class RibbonView_Format : RibbonViewTab
    {
        /// <summary>Initializes a new instance of the <see cref="RibbonView_Format"/> class.</summary>
        public RibbonView_Format( )
        {
            // The tab's layout and commands are defined entirely in the XAML.
            InitializeComponent();
        }
    }
}
