/*
 * Code-behind for a ribbon tab that derives from RibbonViewTab and adds no logic of its own beyond
 * loading its markup.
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
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for RibbonView_StaticBar.xaml
    /// </summary>
    public partial class RibbonView_StaticBar : TalbeRia.Shared.RibbonViewTab
    {
        /// <summary>
        /// The constructor only loads the XAML, so every control and binding on this tab comes from
        /// the markup.
        /// </summary>
        public RibbonView_StaticBar()
        {
            InitializeComponent();
        }
    }
}
