/*
 * Holds a product's id, CAS number, name and supplier name, set once by the constructor and
 * read-only afterwards.
 */
namespace TalbeRia.GHSWizard.DataAccess
{
	public class FoundProduct
	{
		public FoundProduct(int id, string casNumber, string name, string supplierName)
		{
			Id = id;
			CASNumber = casNumber;
			Name = name;
			SupplierName = supplierName;
		}
		public int Id { get; }
		public string CASNumber { get; }
		public string Name { get; }
		public string SupplierName { get; }
	}
}
