/*
 * Builds a new WPF LineBreak inline for a line break in the paragraph model, each time Build is
 * called.
 */
using System;
using TalbeRia.Core.Diagrams.Documents;

namespace TalbeRia.Controls.Diagrams.Visuals
{
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Naming", "CA1724:Type names should not match namespaces", Justification = "Breaking change.")]

  public class XamlLineBreakModel : LineBreakModel, IXamlInlineModel
  {
    public System.Windows.Documents.Inline Build()
    {
      return new System.Windows.Documents.LineBreak();
    }
  }
}
