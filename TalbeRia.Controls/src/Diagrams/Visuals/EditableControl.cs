/*
 * Base control for editable diagram items: it keeps the item given at construction and an edit
 * flag whose real changes reach subclasses through a hook and listeners through an event.
 */
using System;
using System.Windows.Controls;
using TalbeRia.Core.Diagrams.Base;


namespace TalbeRia.Controls.Diagrams.Visuals
{
    public abstract class EditableControl : Control
    {
        public EditableControl(IDiagramItem diagramItem)
        {
            Item = diagramItem;
        }
        public IDiagramItem Item { get; }

        #region Edit mode

        public event Action<bool> IsInEditModeChanged = delegate { };

        private bool _isInEditMode;

        public bool IsInEditMode
        {
            get => _isInEditMode;
            set
            {
                // Setting the current value again returns here, so neither the hook nor the event
                // fires.
                if (_isInEditMode == value)
                    return;

                var oldMode = _isInEditMode;
                _isInEditMode = value;
                // The hook runs first, so subclasses have reacted before listeners hear of the
                // change.
                OnIsInEditModeChanged(oldMode, value);
                IsInEditModeChanged?.Invoke(value);
            }
        }

        #endregion

        #region Protected Methods

        protected virtual void OnIsInEditModeChanged(bool oldMode, bool newMode)
        {
        }
        #endregion
    }

}
