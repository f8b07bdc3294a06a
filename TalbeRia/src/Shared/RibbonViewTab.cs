/*
 * A PrismUserControl with a Header dependency property. The tab's content can therefore take part
 * in Prism regions, and its caption can be bound in XAML.
 */
using System.Windows;

namespace TalbeRia.Shared
{
    public class RibbonViewTab : PrismUserControl
    {
        public static readonly DependencyProperty HeaderProperty;

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
        
        static RibbonViewTab()
        {
            HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(string),
                typeof(RibbonViewTab), new PropertyMetadata());
        }
    }
}
