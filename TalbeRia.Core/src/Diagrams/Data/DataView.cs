/*
 * Wraps a column of string values taken from an IDataSource, together with the query that selected
 * them, so callers can enumerate the values, request a total length asynchronously, and register
 * or unregister the view with its source. The nested DataViewQuery holds the selection: a source
 * ID, a column name and an optional row window. It writes itself to and reads itself from XML
 * property bags, and it rebuilds a DataView by finding its source in a graph controller and
 * passing itself to that source's view builder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Data {
  public class DataView : IEnumerable<string> {
    private Func<Task<long>> _length;
    private DataViewQuery _query;
    private IDataSource _source;
    private IEnumerable<string> _data;

    /// <summary>
    /// Chains to the query-only constructor first. Enumerating, GetLength, Register and Unregister
    /// all rely on the source, data and length callback set here, which the query-only constructor
    /// leaves unset.
    /// </summary>
    public DataView(IDataSource source, DataViewQuery query, IEnumerable<string> data, Func<Task<long>> calculateLength) : this(query) {
      Source = source;
      Data = data;
      _length = calculateLength;
    }

    public DataView(DataViewQuery query) {
      _query = query;
    }

    public IDataSource Source {
      get { return _source; }
      private set { _source = value; }
    }
    public IEnumerable<string> Data {
      get { return _data; }
      private set { _data = value; }
    }

    public string ColumnName {
      get { return _query.ColumnName; }
    }

    public DataViewQuery Query {
      get { return _query; }
    }

    public IEnumerator<string> GetEnumerator() {
      return Data.GetEnumerator();
    }

    /// <summary>
    /// Invokes the stored callback on every call, so each call may start a new length calculation
    /// rather than reuse an earlier result.
    /// </summary>
    public Task<long> GetLength() {
      return _length.Invoke();
    }

    public void Register() {
      Source.RegisterView(this);
    }

    public void Unregister() {
      Source.UnregisterView(this);
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }

    public class DataViewQuery : IXmlSerializable  {
      private System.Guid _id;
      private System.Guid _sourceID;
      private string _columnName;
      private long? _startingRow;
      private long? _numberOfRecords;

      /// <summary>
      /// Every query starts with a new random ID, and Deserialize replaces it only when the XML
      /// carries one.
      /// </summary>
      public DataViewQuery() {
        ID = System.Guid.NewGuid();
      }

      public DataViewQuery(System.Guid source, string columnName) : this() {
        SourceID = source;
        ColumnName = columnName;
      }

      /// <summary>
      /// Only this overload sets the row bounds; the other constructors leave both null, meaning no
      /// row window.
      /// </summary>
      public DataViewQuery(System.Guid source, string columnName, long startingRow, long numberOfRecords) : this(source, columnName) {
        StartingRow = startingRow;
        NumberOfRecords = numberOfRecords;
      }

      public System.Guid ID {
        get { return _id; }
        private set { _id = value; }
      }
      public System.Guid SourceID {
        get { return _sourceID; }
        private set { _sourceID = value; }
      }
      public string ColumnName {
        get { return _columnName; }
        private set { _columnName = value; }
      }
      public long? StartingRow {
        get { return _startingRow; }
        private set { _startingRow = value; }
      }
      public long? NumberOfRecords {
        get { return _numberOfRecords; }
        private set { _numberOfRecords = value; }
      }

      public string ElementName {
        get { return XmlNames.DataViewElement; }
      }

      /// <summary>
      /// Row bounds are written only when present, so a missing bound stays null on Deserialize
      /// instead of turning into zero.
      /// </summary>
      public void Serialize(XmlSerializationInfo info) {
        info.AddProperty(XmlNames.IdProperty, ID);
        info.AddProperty(XmlNames.SourceIdProperty, SourceID);
        info.AddProperty(XmlNames.ColumnNameProperty, ColumnName);
        if(StartingRow.HasValue) {
          info.AddProperty(XmlNames.StartingRowProperty, StartingRow.Value);
        }
        if(NumberOfRecords.HasValue) {
          info.AddProperty(XmlNames.NumberOfRecordsProperty, NumberOfRecords.Value);
        }
      }

      /// <summary>
      /// SourceID and ColumnName are read unconditionally, while ID and both row bounds are read
      /// only if present.
      /// </summary>
      public void Deserialize(XmlSerializationInfo info) {
        if(info.ContainsProperty(XmlNames.IdProperty)) {
          ID = info.ReadGuidProperty(XmlNames.IdProperty);
        }
        SourceID = info.ReadGuidProperty(XmlNames.SourceIdProperty);
        ColumnName = info.ReadStringProperty(XmlNames.ColumnNameProperty);
        if(info.ContainsProperty(XmlNames.StartingRowProperty)) {
          StartingRow = info.ReadInt64Property(XmlNames.StartingRowProperty);
        }
        if(info.ContainsProperty(XmlNames.NumberOfRecordsProperty)) {
          NumberOfRecords = info.ReadInt64Property(XmlNames.NumberOfRecordsProperty);
        }
      }

      /// <summary>
      /// SingleOrDefault throws if two sources share the ID and yields null if none matches, in
      /// which case null is returned instead of a view.
      /// </summary>
      public DataView CreateDataView(IGraphController graph) {
        IDataSource source = graph.DataSources.SingleOrDefault(a => a.ID == this.SourceID);
        return source?.CreateViewBuilder().WithQuery(this).Build();
      }

      /// <summary>
      /// ID takes no part in equality, so two queries created separately for the same source,
      /// column and window are equal.
      /// </summary>
      public override bool Equals(object obj) {
        DataViewQuery other = obj as DataViewQuery;
        return other != null &&
               SourceID.Equals(other.SourceID) &&
               ColumnName == other.ColumnName &&
               EqualityComparer<long?>.Default.Equals(StartingRow, other.StartingRow) &&
               EqualityComparer<long?>.Default.Equals(NumberOfRecords, other.NumberOfRecords);
      }

      /// <summary>
      /// Hashes the same four fields that Equals compares, keeping equal queries at equal hash
      /// codes.
      /// </summary>
      public override int GetHashCode() {
        var hashCode = 112818041;
        hashCode = hashCode * -1521134295 + EqualityComparer<System.Guid>.Default.GetHashCode(SourceID);
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ColumnName);
        hashCode = hashCode * -1521134295 + EqualityComparer<long?>.Default.GetHashCode(StartingRow);
        hashCode = hashCode * -1521134295 + EqualityComparer<long?>.Default.GetHashCode(NumberOfRecords);
        return hashCode;
      }


      /// <summary>
      /// EqualityComparer checks for null before calling Equals, so two null queries are equal and
      /// a null query is unequal to a non-null one.
      /// </summary>
      public static bool operator ==(DataViewQuery query1, DataViewQuery query2) {
        return EqualityComparer<DataViewQuery>.Default.Equals(query1, query2);
      }

      public static bool operator !=(DataViewQuery query1, DataViewQuery query2) {
        return !(query1 == query2);
      }
    }
  }
}
