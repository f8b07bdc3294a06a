/*
 * Declares the diagram editor's routed UI commands as shared static fields and creates every one
 * of them in the static constructor, which the runtime runs before any field is first read. Each
 * command gets display text, a name and DiagramCommands as its owner type. What a command does is
 * left to whatever command bindings or executors receive it. Only the zoom in, zoom out and select
 * next/previous commands carry default input gestures, so the rest must be raised from menus,
 * buttons or code.
 */
namespace TalbeRia.Controls.Diagrams {
	#region -- Using directives ---------------------
	using System.Windows.Input;

	#endregion //Using directives

	public static class DiagramCommands {

		#region -- View commands --

		/// <summary>
		/// Zoom in and zoom out each answer to a Ctrl-modified numeric keypad key and to a
		/// Ctrl-modified wheel gesture, so keyboard and mouse zoom share one command.
		/// </summary>
		public static readonly RoutedUICommand ZoomInCommand;
		public static readonly RoutedUICommand ZoomOutCommand;
		/// <summary>
		/// Selection stepping is tied to Tab for forward and Shift+Tab for backward; these are the
		/// only gestures in the class that use no Ctrl modifier.
		/// </summary>
		public static readonly RoutedUICommand SelectNextCommand;
		public static readonly RoutedUICommand SelectPreviousCommand;

		/// <summary>
		/// Per-item flag toggles with no default gesture; which state each one flips is decided by
		/// the code that handles the command.
		/// </summary>
		public static readonly RoutedUICommand ToggleItemSelectionCommand;
		public static readonly RoutedUICommand ToggleItemLockCommand;
		public static readonly RoutedUICommand ToggleItemPrintableCommand;

		/// <summary>
		/// Unlike ZoomIn and ZoomOut, this general zoom command has no gesture, so any zoom level
		/// it sets must come from its handler and parameter.
		/// </summary>
		public static readonly RoutedUICommand ZoomCommand;

		/// <summary>
		/// Layer add and remove commands; neither has a gesture, and their handlers decide which
		/// layer is affected.
		/// </summary>
		public static readonly RoutedUICommand AddLayerCommand;
		public static readonly RoutedUICommand RemoveLayerCommand;

		#endregion //View commands

		#region -- Visibility commands --

		/// <summary>
		/// Visibility and enabled toggles, split between single items and whole layers.
		/// </summary>
		public static readonly RoutedUICommand ToggleItemVisibilityCommand;
		public static readonly RoutedUICommand ToggleLayerVisibilityCommand;
		public static readonly RoutedUICommand ToggleLayerEnabledCommand;

		#endregion //Visibility commands

		#region -- Snapping commands --

		/// <summary>
		/// Snap toggles, one for snapping against other items and one for snapping against the
		/// surface.
		/// </summary>
		public static readonly RoutedUICommand ToggleSnapToItemsCommand;
		public static readonly RoutedUICommand ToggleSnapToSurfaceCommand;

		#endregion //Snapping commands

		#region -- Behavior commands --

		/// <summary>
		/// The only behavior command; like the other toggles, it is created without gestures.
		/// </summary>
		public static readonly RoutedUICommand ToggleAspectRatioLockCommand;

		#endregion //Behavior commands

		#region -- Z-Order commands --

		/// <summary>
		/// Z-order commands: going by their text, two move an item one position and two move it to
		/// an end of the stack.
		/// </summary>
		public static readonly RoutedUICommand BringUpCommand;
		public static readonly RoutedUICommand BringDownCommand;
		public static readonly RoutedUICommand BringToTopCommand;
		public static readonly RoutedUICommand BringToBackCommand;

		#endregion //Z-Order commands

		#region -- Hierarchy commands --

		/// <summary>
		/// GroupCommand's Name is "group" rather than following the pattern the other commands use,
		/// so anything that matches commands by Name must use that string.
		/// </summary>
		public static readonly RoutedUICommand GroupCommand;
		public static readonly RoutedUICommand UngroupCommand;

		#endregion //Hierarchy commands

		#region -- Item commands --

		/// <summary>
		/// Item geometry commands are split by axis, so a handler can tell the axis from the
		/// command alone.
		/// </summary>
		public static readonly RoutedUICommand MoveItemHorizontallyCommand;
		public static readonly RoutedUICommand MoveItemVerticallyCommand;
		public static readonly RoutedUICommand OffsetItemHorizontallyCommand;
		public static readonly RoutedUICommand OffsetItemVerticallyCommand;
		public static readonly RoutedUICommand ResizeItemHorizontallyCommand;
		public static readonly RoutedUICommand ResizeItemVerticallyCommand;
		public static readonly RoutedUICommand RotateItemCommand;

		#endregion //Item commands

		#region -- Layout commands --

		/// <summary>
		/// Alignment commands, three per axis.
		/// </summary>
		public static readonly RoutedUICommand AlignHorizontalLeftCommand;
		public static readonly RoutedUICommand AlignHorizontalCenterCommand;
		public static readonly RoutedUICommand AlignHorizontalRightCommand;

		public static readonly RoutedUICommand AlignVerticalTopCommand;
		public static readonly RoutedUICommand AlignVerticalCenterCommand;
		public static readonly RoutedUICommand AlignVerticalBottomCommand;

		#endregion //Layout commands

		#region -- Orientation commands --

		/// <summary>
		/// The fields are named FlipX and FlipY, but their Name strings are
		/// FlipItemHorizontallyCommand and FlipItemVerticallyCommand, so lookups by Name need the
		/// latter.
		/// </summary>
		public static readonly RoutedUICommand FlipXItemCommand;
		public static readonly RoutedUICommand FlipYItemCommand;

		#endregion //Orientation commands

		/// <summary>
		/// Runs once, before the first access to any field; an exception thrown here would make the
		/// whole type unusable.
		/// </summary>
		static DiagramCommands() {
			// This gesture array becomes the command's InputGestures collection, so changing it
			// here changes the gestures for every element that binds the command.
			ZoomInCommand = new RoutedUICommand("Zoom In", "ZoomInCommand", typeof(DiagramCommands),
				new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.Add, ModifierKeys.Control), new MouseWheelGesture(MouseWheelDirection.Up, ModifierKeys.Control) }));

			ZoomOutCommand = new RoutedUICommand("Zoom Out", "ZoomOutCommand", typeof(DiagramCommands),
				new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.Subtract, ModifierKeys.Control), new MouseWheelGesture(MouseWheelDirection.Down, ModifierKeys.Control) }));

			SelectNextCommand = new RoutedUICommand("Select Next", "SelectNextCommand", typeof(DiagramCommands),
				new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.Tab) }));

			SelectPreviousCommand = new RoutedUICommand("Select Previous", "SelectPreviousCommand", typeof(DiagramCommands),
				new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.Tab, ModifierKeys.Shift) }));


			// From here on, commands use the three-argument constructor, so their InputGestures
			// collections start empty.
			ToggleItemSelectionCommand = new RoutedUICommand("Toggle Item Selection", "ToggleItemSelectionCommand", typeof(DiagramCommands));
			ToggleItemLockCommand = new RoutedUICommand("Toggle Item Lock", "ToggleItemLockCommand", typeof(DiagramCommands));
			ToggleItemPrintableCommand = new RoutedUICommand("Toggle Item Printable", "ToggleItemPrintableCommand", typeof(DiagramCommands));

			ZoomCommand = new RoutedUICommand("Zoom", "ZoomCommand", typeof(DiagramCommands));

			AddLayerCommand = new RoutedUICommand("Add Layer", "AddLayerCommand", typeof(DiagramCommands));
			RemoveLayerCommand = new RoutedUICommand("Remove Layer", "RemoveLayerCommand", typeof(DiagramCommands));

			ToggleItemVisibilityCommand = new RoutedUICommand("Toggle Item Visibility", "ToggleItemVisibilityCommand", typeof(DiagramCommands));
			ToggleLayerVisibilityCommand = new RoutedUICommand("Toggle Layer Visibility", "ToggleLayerVisibilityCommand", typeof(DiagramCommands));
			ToggleLayerEnabledCommand = new RoutedUICommand("Toggle Layer Enabled", "ToggleLayerEnabledCommand", typeof(DiagramCommands));

			ToggleSnapToItemsCommand = new RoutedUICommand("Toggle Snap To Items", "ToggleSnapToItemsCommand", typeof(DiagramCommands));
			ToggleSnapToSurfaceCommand = new RoutedUICommand("Toggle Snap To Surface", "ToggleSnapToSurfaceCommand", typeof(DiagramCommands));

			ToggleAspectRatioLockCommand = new RoutedUICommand("Toggle Aspect Ratio Lock", "ToggleAspectRatioLockCommand", typeof(DiagramCommands));

			BringUpCommand = new RoutedUICommand("Bring Up", "BringUpCommand", typeof(DiagramCommands));
			BringDownCommand = new RoutedUICommand("Bring Down", "BringDownCommand", typeof(DiagramCommands));
			BringToTopCommand = new RoutedUICommand("Bring To Top", "BringToTopCommand", typeof(DiagramCommands));
			BringToBackCommand = new RoutedUICommand("Bring To Back", "BringToBackCommand", typeof(DiagramCommands));

			GroupCommand = new RoutedUICommand("Group", "group", typeof(DiagramCommands));
			UngroupCommand = new RoutedUICommand("Ungroup", "UngroupCommand", typeof(DiagramCommands));

			MoveItemHorizontallyCommand = new RoutedUICommand("Move Item Horizontally", "MoveItemHorizontallyCommand", typeof(DiagramCommands));
			MoveItemVerticallyCommand = new RoutedUICommand("Move Item Vertically", "MoveItemVerticallyCommand", typeof(DiagramCommands));
			OffsetItemHorizontallyCommand = new RoutedUICommand("Offset Item Horizontally", "OffsetItemHorizontallyCommand", typeof(DiagramCommands));
			OffsetItemVerticallyCommand = new RoutedUICommand("Offset Item Vertically", "OffsetItemVerticallyCommand", typeof(DiagramCommands));
			ResizeItemHorizontallyCommand = new RoutedUICommand("Resize Item Horizontally", "ResizeItemHorizontallyCommand", typeof(DiagramCommands));
			ResizeItemVerticallyCommand = new RoutedUICommand("Resize Item Vertically", "ResizeItemVerticallyCommand", typeof(DiagramCommands));
			RotateItemCommand = new RoutedUICommand("Rotate Item", "RotateItemCommand", typeof(DiagramCommands));

			AlignHorizontalLeftCommand = new RoutedUICommand("Align Horizontal Left", "AlignHorizontalLeftCommand", typeof(DiagramCommands));
			AlignHorizontalCenterCommand = new RoutedUICommand("Align Horizontal Center", "AlignHorizontalCenterCommand", typeof(DiagramCommands));
			AlignHorizontalRightCommand = new RoutedUICommand("Align Horizontal Right", "AlignHorizontalRightCommand", typeof(DiagramCommands));

			AlignVerticalTopCommand = new RoutedUICommand("Align Vertical Top", "AlignVerticalTopCommand", typeof(DiagramCommands));
			AlignVerticalCenterCommand = new RoutedUICommand("Align Vertical Center", "AlignVerticalCenterCommand", typeof(DiagramCommands));
			AlignVerticalBottomCommand = new RoutedUICommand("Align Vertical Bottom", "AlignVerticalBottomCommand", typeof(DiagramCommands));

			FlipXItemCommand = new RoutedUICommand("Flip Item Horizontally", "FlipItemHorizontallyCommand", typeof(DiagramCommands));
			FlipYItemCommand = new RoutedUICommand("Flip Item Vertically", "FlipItemVerticallyCommand", typeof(DiagramCommands));
		}
	}
}
