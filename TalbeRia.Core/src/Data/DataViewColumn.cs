/*
 * Immutable pair of a column name and the position of that column's value inside each row's data
 * array.
 */
namespace TalbeRia.Core.Data
{
    public class DataViewColumn
    {
        string name;
        int index;

        public DataViewColumn(string columName, int columIndex)
        {
            this.name = columName;
            this.index = columIndex;
        }

        public string Name
        {
            get { return this.name; }
        }

        public int Index
        {
            get { return this.index; }
        }
    }
}
