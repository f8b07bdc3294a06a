using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TalbeRia.Controls.Diagrams.Visuals.Adorners;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Controls.Diagrams.Visuals
{
	/// <summary>
	/// Editable control that shows the editor from CreateEditor in an overlay while in edit mode.
	/// </summary>
	public abstract class AdornerEditableControl : EditableControl
	{
		#region Fields

		private EditAdorner _editAdorner;

		private AdornerLayer _adornerLayer;

		protected UIElement _activeEditor;

		#endregion

		#region Constructors

		public AdornerEditableControl(IDiagramItem diagramItem)
			: base(diagramItem)
		{
		}

		#endregion

		protected abstract UIElement CreateEditor();

		protected override void OnIsInEditModeChanged(bool oldMode, bool newMode)
		{
			if (newMode)
				ShowEditAdorner();
			else
				HideEditAdorner();
		}

		#region Private Methods

		protected virtual void ShowEditAdorner()
		{
			// The editor is created once and kept for later edit sessions.
			if (_editAdorner == null)
			{
				_activeEditor = CreateEditor();

				_editAdorner = new EditAdorner(this, _activeEditor);
			}

			// The adorner layer is looked up on each entry, so a control that was not yet in a tree
			// with one finds it later; while there is none the editor is not shown.
			_adornerLayer = AdornerLayer.GetAdornerLayer(this);
			_adornerLayer?.Add(_editAdorner);
		}

		protected virtual void HideEditAdorner()
		{
			if (_editAdorner == null)
				return;

			_adornerLayer?.Remove(_editAdorner);
		}

        #endregion
    }
}
