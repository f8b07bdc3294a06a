/*
 * Adds a lazily built WPF presenter to a diagram layer and keeps its visibility, opacity and
 * background in step with the layer's IsActive, IsEnabled and Background.
 */
using TalbeRia.Core.Diagrams.Items;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    using System.Windows;
    using Splat;

    public class WpfDiagramLayer : DiagramLayer
    {
        private DiagramLayerPresenter _presenter;

        public WpfDiagramLayer(int id)
            : base(id)
        {
        }

        protected override void OnIsActiveChanged(bool oldIsActive, bool newIsActive)
        {
            // Before Visual is first read there is no presenter, so such changes are skipped here
            // and picked up when it is built.
            if (_presenter != null)
                _presenter.Visibility = newIsActive ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void OnIsEnabledChanged(bool oldIsEnabled, bool newIsEnabled)
        {
            if (_presenter != null)
                _presenter.Opacity = newIsEnabled ? 1 : 0.7;
        }

        protected override void OnBackgroundChanged(System.Drawing.Color oldBackground, System.Drawing.Color newBackground)
        {
            if (_presenter != null)
                _presenter.Background = newBackground.ToNativeBrush();
        }

        public UIElement Visual
        {
            get
            {
                // Built on first read from the current state, so an inactive layer starts
                // collapsed and a disabled one starts at 0.7 opacity.
                if (_presenter == null)
                {
                    _presenter = new DiagramLayerPresenter(this);
                    _presenter.Visibility = IsActive ? Visibility.Visible : Visibility.Collapsed;
                    _presenter.Opacity = IsEnabled ? 1 : 0.7;
                    _presenter.Background = Background.ToNativeBrush();
                }

                return _presenter;
            }
        }
    }
}
