/*
 * Toolbar whose Diagram dependency property tracks the Prism region context, so the toolbar's
 * commands can bind to the current diagram. The constructor reads the context once and then
 * listens for changes to its Value. Any context value that is not a Diagram makes the property
 * null.
 */
using System.Windows;
using System.Windows.Controls;
using TalbeRia.Controls;
using Prism.Common;
using Prism.Regions;
using Unity;
using Prism.Logging;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for ToolBarContent.xaml
    /// </summary>
    public partial class ToolBarContent : UserControl
    {
        public ToolBarContent()
        {
            InitializeComponent();

            //Bind data context for commands
            var observableContext = RegionContext.GetObservableContext(this);
            // The context may already hold a value before the handler is attached, and
            // PropertyChanged reports only later changes, so the first value is read here.
            Diagram = observableContext.Value as Diagram;
            observableContext.PropertyChanged += OnObservableContextChanged;
        }

        /// <summary>
        /// The diagram being command.
        /// </summary>
        public Diagram Diagram
        {
            get { return (Diagram) GetValue(DiagramProperty); }
            set { SetValue(DiagramProperty, value); }
        }

        /// <summary>
        /// Identifies the Diagram dependency property.
        /// </summary>
        public static readonly DependencyProperty DiagramProperty =
            DependencyProperty.Register(@"Diagram", typeof (Diagram), typeof (ToolBarContent), new PropertyMetadata(null));

        private void OnObservableContextChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to Value matter; changes to other property names are ignored.
            if (e.PropertyName == @"Value")
            {
                var context = (ObservableObject<object>) sender;
                Diagram = context.Value as Diagram;
            }
        }
    }
}
