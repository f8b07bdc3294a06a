using System.ComponentModel;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Base
{
  /// <summary>
  /// Options of one barcode symbology, exposed as properties of the barcode item and saved with it.
  /// </summary>
  public interface IBarcodeOptions : IPropertyInformationProvider, IXmlSerializable, ITacSerializable, INotifyPropertyChanged
  {
  }
}
