/*
 * Code-behind for a symbol view that gives the symbol box keyboard focus on Loaded, after the
 * element has been built and shown, not in the constructor.
 */
using System.Windows;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for NounProjectSymbolView.xaml
    /// </summary>
    public partial class NounProjectSymbolView
    {
        public NounProjectSymbolView()
        {
            InitializeComponent();

            Loaded += NounProjectSymbolView_Loaded;
        }

        private void NounProjectSymbolView_Loaded(object sender, RoutedEventArgs e)
        {
            symbolBox.Focus();
        }
    }
}
