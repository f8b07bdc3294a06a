/*
 * Code-behind for the symbol view. It focuses the symbol box once the view is loaded and routes
 * ScrollByLine commands on a scroll viewer to line scrolling, with the sign of the command
 * parameter choosing the direction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for SymbolView.xaml
    /// </summary>
    public partial class SymbolView
    {
        public SymbolView()
        {
            InitializeComponent();

            Loaded += SvgView_Loaded;
        }

        private void SvgView_Loaded( object sender, RoutedEventArgs e )
        {
            symbolBox.Focus();
        }

        private void ScrollViewer_Loaded( object sender, RoutedEventArgs e )
        {
            // Assumes the sender is a ScrollViewer, since the result is used without a null check.
            var scrollViewer = sender as ScrollViewer;

            // InputBindings do not work on a ScrollViewer because it's Handled by default
            if ( scrollViewer.CommandBindings.Count == 0 )
            {
                // Added only when the viewer has no command bindings of any kind, so a repeated
                // Loaded event does not stack duplicate bindings.
                scrollViewer.CommandBindings.Add( new CommandBinding( ComponentCommands.ScrollByLine, OnScrollByLine ) );
            }
        }

        private static void OnScrollByLine( object sender, ExecutedRoutedEventArgs e )
        {
            var scrollViewer = sender as ScrollViewer;
            // For example, a parameter of -1 scrolls up one line, while 0 or any positive value
            // scrolls down.
            var param = Convert.ToInt32( e.Parameter );

            if ( param < 0 )
                scrollViewer.LineUp();
            else
                scrollViewer.LineDown();
        }
    }
}
