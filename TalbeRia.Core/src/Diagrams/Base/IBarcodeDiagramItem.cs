using System.Drawing;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Items.BarcodeValidation;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Base
{
  /// <summary>
  /// A barcode item whose content can come from a source or a bound field.
  /// </summary>
  public interface IBarcodeDiagramItem : IDiagramItem, IFieldBindingTarget
  {
    /// <summary>
    /// Type of the barcode activator.
    /// </summary>
    string Type { get; set; }

    /// <summary>
    /// Text representation of the barcode.
    /// </summary>
    string Text { get; }

    /// <summary>
    /// Color of the barcode text.
    /// </summary>
    Color Foreground { get; set; }

    /// <summary>
    /// Source of the barcode.
    /// </summary>
    IBarcodeDataSource Source { get; set; }

    /// <summary>
    /// Barcode options for the barcode activator.
    /// </summary>
    IBarcodeOptions Options { get; }

    /// <summary>
    /// Specifies whether during barcode activation a checksum should be added.
    /// </summary>
    bool AddChecksum { get; }

    /// <summary>
    /// Validates the barcode item given then its field.
    /// </summary>
    ValidationResult Validate(int? pageFrom, int? pageTo);
  }
}
