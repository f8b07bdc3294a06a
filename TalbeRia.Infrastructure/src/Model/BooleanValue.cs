/*
 * Empty class: a public parameterless constructor and no members.
 */
namespace TalbeRia.Infrastructure.Model
{
    public class BooleanValue
    {
        public BooleanValue() { }
    }
}
