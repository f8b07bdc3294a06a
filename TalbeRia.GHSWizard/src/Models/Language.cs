/*
 * A language identified by Id that carries a code and a name along with it. Equality and hashing
 * use only the Id.
 */
namespace TalbeRia.GHSWizard.Models
{
	public class Language
	{
        public static Language Default { get; internal set; }
        public Language(int id, string code, string name)
		{
			Id = id;
			Code = code;
			Name = name;
		}

		public int Id { get; }

		public string Code { get; }

		public string Name { get; }


        public override bool Equals(object obj)
        {
            // Requires exactly the same runtime type, so an instance of a subclass never equals a
            // Language, even when the Id is the same.
            if (obj == null || GetType() != obj.GetType())
                return false;

            var other = (Language)obj;

            return Id == other.Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

    }
}
