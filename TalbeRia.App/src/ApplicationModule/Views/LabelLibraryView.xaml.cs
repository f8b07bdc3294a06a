/*
 * Code-behind for the label library: a click toggles a tree item open or closed, and each scroll
 * viewer gets a handler for line-scroll commands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Core;


namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for LabelLibraryView.xaml
    /// </summary>
    public partial class LabelLibraryView : Controls.HeaderedView
    {
        public LabelLibraryView()
        {
            InitializeComponent();
        }

        private void ListViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (item != null)
            {
                item.IsExpanded = !item.IsExpanded;
            }
            // The click is marked handled even when the sender is not a TreeViewItem, so it stops
            // bubbling to enclosing items.
            e.Handled = true;
        }

        private void scrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Only add once.
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // Loaded can fire more than once, and the binding is added only while the viewer has
            // none.
            if (scrollViewer.CommandBindings.Count == 0)
            {
                scrollViewer.CommandBindings.Add(new CommandBinding(ComponentCommands.ScrollByLine, executeScroll));
            }
        }

        private static void executeScroll(object sender, ExecutedRoutedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // A negative parameter scrolls up one line, while zero or positive scrolls down; a
            // null parameter converts to 0 and so scrolls down.
            if (Convert.ToInt32(e.Parameter) < 0)
                scrollViewer.LineUp();
            else
                scrollViewer.LineDown();
        }
    }
}
