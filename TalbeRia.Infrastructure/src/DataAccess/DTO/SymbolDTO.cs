/*
 * Holds one symbol: id, category ID, name and symbol string are fixed by the constructor.
 */
namespace TalbeRia.Infrastructure.DataAccess.DTO
{
	public class SymbolDTO
	{
		// Fields
		private int _id;
		private int _categoryID;
		private string _name;
		private string _symbol;

		/// <summary>
		/// The constructor does not set this, so it stays null until assigned, and nothing checks
		/// it against CategoryID.
		/// </summary>
		private SymbolCategoryDTO _category;

		// Constructors
		public SymbolDTO(int id, int categoryID, string name, string symbol)
		{
			_id = id;
			_categoryID = categoryID;
			_name = name;
			_symbol = symbol;
		}

		// Properties
		public int Id => _id;
		public int CategoryID => _categoryID;
		public string Name => _name;
		public string Symbol => _symbol;

		public SymbolCategoryDTO Category
		{
			get => _category;
			set => _category = value;
		}
	}
}
