/*
 * Immutable pairing of a supply type with a name, both fixed at construction and exposed
 * read-only.
 */
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.App.GenericLabelAssistantModule.ViewModels
{
    public class SupplySensorType
    {
        public SupplySensorType(SupplyType type, string name)
        {
            Type = type;
            Name = name;
        }

        public SupplyType Type { get; }

        public string Name { get; }
    }
}
