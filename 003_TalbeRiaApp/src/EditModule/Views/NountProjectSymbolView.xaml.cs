using System.Windows;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for NountProjectSymbolView.xaml
    /// </summary>
    public partial class NountProjectSymbolView
    {
        public NountProjectSymbolView()
        {
            InitializeComponent();

            // Focus is set on Loaded because the box cannot take focus before it is in the visual
            // tree.
            Loaded += NountSymbolView_Loaded;
        }

        private void NountSymbolView_Loaded(object sender, RoutedEventArgs e)
        {
            symbolBox.Focus();
        }
    }
}
