/*
 * Mirrors a run model's text and formatting onto a WPF Run. Each overridden change handler turns
 * the new value into an action on a Run and passes it to ActionToInline. Build creates a fresh Run
 * and replays every recorded action in order, so a later change to the same property wins. After
 * the first Build, changes also reach the most recently built Run at once.
 */
using TalbeRia.Core.Diagrams.Documents;
using TalbeRia.Core.Diagrams.Serialization;
using Splat;
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows.Documents.Media;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Naming", "CA1724:Type names should not match namespaces", Justification = "Breaking change.")]

    public class XamlRunModel : RunModel, IXamlInlineModel
    {
        /// <summary>
        /// Grows with every change and is never cleared here, so each Build replays the full
        /// history in the order it happened.
        /// </summary>
        private List<Action<Run>> _buildActions;
        /// <summary>
        /// Holds the Run from the most recent Build, or null before the first Build.
        /// </summary>
        private Run _run;

        public XamlRunModel(XamlParagraphModel paragraph) : base(paragraph)
        {
            _buildActions = new List<Action<Run>>();
        }

        protected override void OnTextChanged(string oldText, string newText)
        {
            ActionToInline(span => { span.Text = newText; });
        }

        protected override void OnFontFamilyChanged(string oldFontFamily, string newFontFamily)
        {
            ActionToInline(span =>
            {
                // A null or empty family clears the local value so the Run inherits its font from
                // its parent.
                if (string.IsNullOrEmpty(newFontFamily))
                    span.ClearValue(TextElement.FontFamilyProperty);
                else
                    span.FontFamily = new FontFamily(newFontFamily);
            });
        }

        protected override void OnFontSizeChanged(float oldFontSize, float newFontSize)
        {
            // The model holds points, while WPF needs device-independent pixels at 96 per inch, so
            // 12 pt becomes 16.
            ActionToInline(span => { span.FontSize = global::Telerik.Windows.Documents.Media.Unit.PointToDip(newFontSize); });
        }

        protected override void OnIsBoldChanged(bool old, bool value)
        {
            ActionToInline(span => { span.FontWeight = value ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal; });
        }

        protected override void OnIsItalicChanged(bool old, bool value)
        {
            ActionToInline(span => { span.FontStyle = value ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal; });
        }
  
        protected override void OnIsUnderlineChanged(bool old, bool value)
        {
          
        }
     
        protected override void OnTextColorChanged(System.Drawing.Color? oldTextColor, System.Drawing.Color? newTextColor)
        {
            // A null colour records no action, so any earlier colour stays on this Run and on
            // later builds.
            if (newTextColor.HasValue == false) return;
            ActionToInline(span => { span.Foreground = newTextColor.Value.ToNativeBrush(); });
        }
    
        public System.Windows.Documents.Inline Build()
        {
          // Each Build makes a new Run, and later changes go only to this newest one.
          _run = new Run();

          foreach (var buildAction in _buildActions)
          {
            buildAction(_run);
          }

          return _run;
        }

        /// <summary>
        /// Before Build the action is queued; after Build it is applied to the existing Run at once
        /// and also queued for later builds.
        /// </summary>
        private void ActionToInline(Action<Run> action)
        {
            if (_run != null)
            {
                action(_run);
                _buildActions.Add(action);
                return;
            }

            _buildActions.Add(action);
        }
    }
}
