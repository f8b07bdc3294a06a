using Prism.Interactivity;
using Prism.Regions;
using System.Windows;
using System.Windows.Shell;

namespace TalbeRia.Shared
{
    /// <summary>
    /// Popup window with no caption, no taskbar entry and no resizing, sized to its content.
    /// </summary>
    public class PopupWindowAction : Prism.Interactivity.PopupWindowAction
    {
        protected override Window CreateWindow()
        {
            var parentWindow = Window.GetWindow(AssociatedObject);
            var popupWindow = new Window
            {
                Owner = parentWindow,
                ShowInTaskbar = false, // não mostra na barra de tarefas
                ResizeMode = ResizeMode.NoResize // não permite mudar o tamanho
            };
            // Caption height zero removes the draggable title area, so the content draws its own
            // header.
            WindowChrome.SetWindowChrome(popupWindow, new WindowChrome { CaptionHeight = 0 });

            // define o tamanho do dialog do mesmo tamanho do conteúdo
            if (WindowContent != null)
            {
                // Width and Height of the content must be set explicitly; a NaN from auto-sized
                // content is copied as it is.
                popupWindow.Width = WindowContent.Width;
                popupWindow.Height = WindowContent.Height;
            }

            // compartilha a região entre o diálogo e o MainWindow para
            // que as views declaradas em um módulo possam ser injetadas no diálogo
            RegionManager.SetRegionManager(popupWindow, RegionManager.GetRegionManager(AssociatedObject));

            return popupWindow;
        }
    }
}
