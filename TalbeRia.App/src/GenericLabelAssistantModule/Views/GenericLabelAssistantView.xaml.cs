/*
 * Code-behind for a HeaderedView whose only work is loading its XAML markup through
 * InitializeComponent.
 */
using System.Windows.Controls;
using TalbeRia.Controls;

namespace TalbeRia.App.GenericLabelAssistantModule.Views
{
    public partial class GenericLabelAssistantView : HeaderedView
    {
        #region Ctor

        public GenericLabelAssistantView()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
