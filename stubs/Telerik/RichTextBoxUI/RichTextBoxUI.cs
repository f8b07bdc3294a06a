// Stand-in for Telerik UI for WPF: the rich text box's own menus (Telerik.Windows.Controls.RichTextBoxUI
// SelectionMiniToolBar and ContextMenu, and the Menus types of its Showing event). Plain
// stand-ins: the box opens neither of them, so Showing is never raised and a right-click on the
// box reaches the menus around it.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.RichTextBoxUI
{
	public class SelectionMiniToolBar : Control
	{
	}

	public class ContextMenu
	{
		public event EventHandler<Menus.ContextMenuEventArgs> Showing;
	}
}

namespace Telerik.Windows.Controls.RichTextBoxUI.Menus
{
	public class ContextMenuEventArgs : EventArgs
	{
		public ContextMenuGroupCollection ContextMenuGroupCollection { get; } = new ContextMenuGroupCollection();
	}

	public class ContextMenuGroupCollection : List<ContextMenuGroup>
	{
	}

	public class ContextMenuGroup
	{
		public ContextMenuGroup(ContextMenuGroupType type)
		{
			Type = type;
		}

		public ContextMenuGroupType Type { get; }
	}

	public enum ContextMenuGroupType
	{
		ClipboardCommands,
	}
}
