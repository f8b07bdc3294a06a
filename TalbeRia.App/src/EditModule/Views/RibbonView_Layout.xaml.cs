/*
 * Code-behind for the Layout ribbon tab. It offers surface or selection as alignment targets. It
 * moves the selected item when a horizontal or vertical position box loses focus. Each box shows
 * the position of the origin point picked in originSelector, and its Tag holds the item's bounds
 * before the edit. The handlers convert the typed value back to a left or top coordinate and run a
 * move command on the box's command target.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using TalbeRia.Controls.Diagrams;
using System.Windows.Controls.Primitives;
using Prism.Regions;
using Prism.Logging;
using Unity;
using log4net;
using TalbeRia.Controls;
using System.Windows.Interop;
using TalbeRia.Core.Diagrams.Services;
using TalbeRia.Core.Extensions;
using System.Windows.Media.Animation;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for RibbonView_Layout.xaml
    /// </summary>
    public partial class RibbonView_Layout : TalbeRia.Shared.RibbonViewTab
    {
        public RibbonView_Layout()
        {
            InitializeComponent();

            alignmentCombo.ItemsSource = new [] {ItemAlignmentTo.Surface, ItemAlignmentTo.Selection};
        }

        private void OnHorizontalOriginBoxLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var positionBox = sender as NumericTextBox;
            var selectedOrigin = (Point) originSelector.SelectedItem;
            var oldBounds = (System.Drawing.RectangleF) ((FrameworkElement) positionBox).Tag;

            // The origin point is a fraction of the item's size. For example, with origin X 0.5,
            // width 100 and a typed 150, the new left edge is 150 - 0.5*100 = 100.
            var newOriginX = System.Convert.ToSingle(positionBox.NumericValue - (selectedOrigin.X*oldBounds.Width));
            // A result within 0.001 of the current X sends no move, so leaving the box without
            // changing it does nothing.
            if (double.IsNaN(newOriginX) || double.IsInfinity(newOriginX) || Math.AreClose(newOriginX, oldBounds.X, 0.001f))
                return;

            DiagramCommands.MoveItemHorizontallyCommand.Execute(newOriginX, positionBox.CommandTarget);
        }

        private void OnVerticalOriginBoxLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var positionBox = sender as NumericTextBox;
            var selectedOrigin = (Point) originSelector.SelectedItem;
            var oldBounds = (System.Drawing.RectangleF) ((FrameworkElement) positionBox).Tag;

            // This is the same conversion on the vertical axis. With origin Y 1 (bottom), height
            // 40 and a typed 240, the new top is 200.
            var newOriginY = System.Convert.ToSingle(positionBox.NumericValue - (selectedOrigin.Y*oldBounds.Height));
            if (double.IsNaN(newOriginY) || double.IsInfinity(newOriginY) || Math.AreClose(newOriginY, oldBounds.Y, 0.001f))
                return;

            DiagramCommands.MoveItemVerticallyCommand.Execute(newOriginY, positionBox.CommandTarget);
        }
    }
}
