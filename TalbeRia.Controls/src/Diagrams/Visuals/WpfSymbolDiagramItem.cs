/*
 * Shows an SVG symbol diagram item in WPF by wrapping an SVG host in a Viewbox that serves as the
 * item's Visual. Each model change handled here is written straight onto that Viewbox or the SVG
 * host, so the visual follows size, position, rotation, z-order, visibility, colour and flip.
 * Position is applied as Canvas.Left and Canvas.Top, which only takes effect when the Visual sits
 * in a Canvas.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Services;
using TalbeRia.Core.Diagrams.Items;
using System.Windows.Automation;
using Splat;

using SysDrawing = System.Drawing;

namespace TalbeRia.Controls.Diagrams.Visuals
{
	public class WpfSymbolDiagramItem : SymbolDiagramItem, IVisualizableDiagramItem, ICommandExecutor
	{
		/// <summary>
		/// One static array shared by every instance and returned as is by GetContextMenu.
		/// </summary>
		private static MenuInformation[] _contextMenu = new[]
		{
			new MenuInformation("Cut", ApplicationCommands.Cut),
			new MenuInformation("Copy", ApplicationCommands.Copy),
			null,
			new MenuInformation("Delete", ApplicationCommands.Delete),
		};

		private ISvgHost _svgHost;
		private Viewbox _hostAdapter;

		public WpfSymbolDiagramItem()
		{
			// Builds the SVG host and the Viewbox that the change handlers below write to.
			InitializeComponent();
		}

		public UIElement Visual
		{
			get { return _hostAdapter; }
		}

		public virtual void ExecuteCommand(ICommand command, object parameter, ICommandAggregator aggregator)
		{
		}

		public MenuInformation[] GetContextMenu()
		{
			return _contextMenu;
		}

		protected override void OnSvgSymbolChanged(ISymbol oldSymbol, ISymbol newSymbol)
		{
			_svgHost.Symbol = newSymbol;
		}

		protected override void OnSizeChanged(SysDrawing.SizeF old, SysDrawing.SizeF newSize)
		{
			_hostAdapter.Width = newSize.Width;
			_hostAdapter.Height = newSize.Height;
		}

		protected override void OnPositionChanged(SysDrawing.PointF oldPosition, SysDrawing.PointF newPosition)
		{
			Canvas.SetLeft(_hostAdapter, newPosition.X);
			Canvas.SetTop(_hostAdapter, newPosition.Y);
		}

		/// <summary>
		/// The RotateTransform is created on first use with its origin at the centre, and replaces
		/// any other transform already set. For an angle of 90 the symbol is drawn a quarter turn
		/// clockwise about its middle.
		/// </summary>
		protected override void OnRotationAngleChanged(float old, float value)
		{
			RotateTransform t = Visual.RenderTransform as RotateTransform;
			if(t == null)
			{
				t = new RotateTransform();

				_hostAdapter.RenderTransform = t;
				_hostAdapter.RenderTransformOrigin = new Point(0.5, 0.5);
			}

			t.Angle = value;
		}

		protected override void OnZIndexChanged(int oldZIndex, int newZIndex)
		{
			Panel.SetZIndex(Visual, newZIndex);
		}

		protected override void OnIsVisibleChanged(bool old, bool value)
		{
			_hostAdapter.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
		}

		protected override void OnForegroundColorChanged(SysDrawing.Color? oldColor, SysDrawing.Color? newColor)
		{
			// A null colour leaves the host's foreground null.
			_svgHost.Foreground = newColor?.ToNativeBrush();
		}

		/// <summary>
		/// Fill with StretchDirection.Both scales the symbol up or down to exactly the item's width
		/// and height, without keeping its aspect ratio.
		/// </summary>
		private void InitializeComponent()
		{
			_svgHost = new SvgElement() { SnapsToDevicePixels = true, SubstitudeContentForeground = true };

			_hostAdapter = new Viewbox();
			_hostAdapter.Child = _svgHost.Host;
			_hostAdapter.Stretch = Stretch.Fill;
			_hostAdapter.StretchDirection = StretchDirection.Both;
		}

		protected override void OnFlipXChanged(bool oldValue, bool newValue)
		{
			base.OnFlipX(newValue, Visual);
		}

		protected override void OnFlipYChanged(bool oldValue, bool newValue)
		{
			base.OnFlipY(newValue, Visual);
		}
	}
}
