using System.ComponentModel;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Documents
{
  /// <summary>
  /// Interface for inline models i.e XHTML element representations
  /// </summary>
  public interface IInlineModel : IXmlSerializable, ILogicalItem, INotifyPropertyChanged
  {
    /// <summary>
    /// Plain text of the inline element.
    /// </summary>
    string Text { get; }
  }
}
