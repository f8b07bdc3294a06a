/*
 * Code-behind for the Print ribbon tab, a RibbonViewTab whose constructor only loads its XAML. Any
 * behavior comes from the markup and the base class.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Core.Diagrams.Data;
using System.Windows.Controls.Primitives;
using Prism.Regions;
using Prism.Logging;
using Unity;
using log4net;
using System.Windows.Interop;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for RibbonView_Print.xaml
    /// </summary>
    public partial class RibbonView_Print : TalbeRia.Shared.RibbonViewTab
    {
        public RibbonView_Print()
        {
            InitializeComponent();
        }
    }
}
