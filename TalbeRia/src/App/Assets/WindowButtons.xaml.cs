/*
 * Gives the control a WindowState dependency property that, once the control is loaded, follows
 * the nearest enclosing Window's WindowState, plus a ButtonForeground brush property that the
 * caller sets. Until Loaded runs, WindowState keeps its registered default of Normal.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace TalbeRia.App.Assets;

public partial class WindowButtons : UserControl {
    public static readonly DependencyProperty WindowStateProperty = DependencyProperty.Register("WindowState", typeof(WindowState), typeof(WindowButtons), new PropertyMetadata(WindowState.Normal));
    public static readonly DependencyProperty ButtonForegroundProperty = DependencyProperty.Register("ButtonForeground", typeof(Brush), typeof(WindowButtons), new PropertyMetadata());
    public WindowButtons() {
        InitializeComponent();
        // The binding is made on Loaded because the ancestor Window can only be found once the
        // control is in a window's tree; clearing first drops any binding set earlier, from XAML
        // or a previous load.
        Loaded += (_, _) => {
            BindingOperations.ClearBinding(this, WindowStateProperty);
            SetBinding(WindowStateProperty, new Binding { Path = new PropertyPath(Window.WindowStateProperty), RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Window), 1) });
        };
    }

    public WindowState WindowState { 
        get { 
            return (WindowState) GetValue(WindowStateProperty); 
        } set { 
            SetValue(WindowStateProperty, value); 
        } 
    }

    public Brush ButtonForeground {
        get {
            return (Brush) GetValue(ButtonForegroundProperty);
        }
        set {
            SetValue(ButtonForegroundProperty, value);
        }
    }
}
