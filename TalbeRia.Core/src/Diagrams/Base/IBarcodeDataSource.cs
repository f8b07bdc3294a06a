/*
 * Barcode data source: an XML-serializable, change-notifying sequence of strings whose length
 * comes back asynchronously as a long.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface IBarcodeDataSource : IXmlSerializable, IEnumerable<string>, INotifyPropertyChanged
  {
    Task<long> GetLength();
  }
}
