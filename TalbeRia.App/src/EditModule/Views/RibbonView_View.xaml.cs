/*
 * Code-behind for the View ribbon tab, a RibbonViewTab whose constructor only loads its XAML. Any
 * behavior comes from the markup and the base class.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using TalbeRia.Controls.Diagrams;
using System.Windows.Controls.Primitives;
using Prism.Regions;
using Prism.Logging;
using Unity;
using log4net;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using TalbeRia.Controls;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for RibbonView_View.xaml
    /// </summary>
    public partial class RibbonView_View : TalbeRia.Shared.RibbonViewTab
    {
        public RibbonView_View()
        {
            InitializeComponent();
        }
    }
}
