/*
 * Stores a supplier's id, name, address, telephone and emergency contact details, all passed to
 * the constructor. Only Id has a setter, so it can change after construction while the string
 * values stay as given.
 */
using TalbeRia.GHSWizard.DataAccess.Base;

namespace TalbeRia.GHSWizard.DataAccess.Entities
{
	public class SupplierDTO : IEntity
	{
		#region PROPERTIES
		private int _id;
		private string _name;
		private string _address;
		private string _telephone;
		private string _emergencyContact;
		private string _emergencyTelephone;
		#endregion

		#region CONSTRUCTOR
		public SupplierDTO(int id, string name, string address, string telephone, string emergencyContact, string emergencyTelephone)
		{
			this._id = id;
			this._name = name;
			this._address = address;
			this._telephone = telephone;
			this._emergencyContact = emergencyContact;
			this._emergencyTelephone = emergencyTelephone;
		}
		#endregion

		#region GETTERS
		/// <summary>
		/// ProductDTO.SupplierId holds its own int copy of this number, so changing Id here does
		/// not update products that point to this supplier.
		/// </summary>
		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public string Name { get { return _name; } }
		public string Address { get { return _address; } }
		public string Telephone { get { return _telephone; } }
		public string EmergencyContact { get { return _emergencyContact; } }
		public string EmergencyTelephone { get { return _emergencyTelephone; } }
		#endregion
	}
}
