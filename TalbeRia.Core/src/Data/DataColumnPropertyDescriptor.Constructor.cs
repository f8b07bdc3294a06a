namespace TalbeRia.Core.Data
{
    public partial class DataColumnPropertyDescriptor
    {
        /// <summary>
        /// The property is named after its column.
        /// </summary>
        public DataColumnPropertyDescriptor(DataViewColumn column)
            : base(column.Name, null)
        {
            this.column = column;
        }
    }
}
