// Stand-in for IQToolkit, the LINQ data-access library the code maps its SQLite tables with.
// Written from the project's callers: the mapping is read from [Table]/[Column]/[Association]
// attributes on the properties of a context class (TalbeRiaDb, CustomSuppliesDB, GhsDb,
// MyChemicalsDb). Column names are the Member names; rows become DTOs through the constructor
// whose parameters match the columns (names compared ignoring case), then through setters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using IQToolkit.Data.Common;

namespace IQToolkit.Data.Mapping
{
    /// <summary>Marks a context property as a mapped table; the table id is the property name.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class TableAttribute : Attribute
    {
    }

    /// <summary>One mapped column: the entity member of that name, stored under the same name.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public class ColumnAttribute : Attribute
    {
        public string Member { get; set; }

        public bool IsPrimaryKey { get; set; }
    }

    /// <summary>A reference from the entity's KeyMembers to RelatedKeyMembers of the table RelatedEntityID.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public class AssociationAttribute : Attribute
    {
        public string Member { get; set; }

        public string KeyMembers { get; set; }

        public string RelatedEntityID { get; set; }

        public string RelatedKeyMembers { get; set; }
    }

    /// <summary>The mapping declared by the attributes on a context type's table properties.</summary>
    public class AttributeMapping : QueryMapping
    {
        private readonly List<MappedTable> _tables;

        public AttributeMapping(Type contextType)
        {
            _tables = contextType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(p => p.IsDefined(typeof(TableAttribute), true))
                .Select(p => new MappedTable(
                    p.Name,
                    p.PropertyType.GetGenericArguments().Single(),
                    p.GetCustomAttributes<ColumnAttribute>(true).ToArray(),
                    p.GetCustomAttributes<AssociationAttribute>(true).ToArray()))
                .ToList();
        }

        /// <summary>
        /// The property named like the table id, else the one mapping the element type (some
        /// callers pass a table name that differs from the property name).
        /// </summary>
        internal override MappedTable GetTable(string tableId, Type elementType)
        {
            return _tables.FirstOrDefault(t => t.EntityId == tableId && t.ElementType == elementType)
                ?? _tables.FirstOrDefault(t => t.ElementType == elementType)
                ?? throw new InvalidOperationException($"No mapped table for '{tableId}' ({elementType.Name}).");
        }

        internal override MappedTable GetTable(string entityId)
        {
            return _tables.FirstOrDefault(t => t.EntityId == entityId)
                ?? throw new InvalidOperationException($"No mapped table '{entityId}'.");
        }
    }

    /// <summary>One mapped table: its columns resolved against the element type.</summary>
    internal sealed class MappedTable
    {
        internal sealed class Column
        {
            public string Name;
            public bool IsKey;
            public PropertyInfo Property;
            public int CtorIndex = -1;

            public bool CanRead => CtorIndex >= 0 || Property?.CanWrite == true;

            public bool CanWrite => Property?.CanRead == true;
        }

        private readonly ConstructorInfo _ctor;

        public MappedTable(string entityId, Type elementType, ColumnAttribute[] columns, AssociationAttribute[] associations)
        {
            EntityId = entityId;
            ElementType = elementType;
            Associations = associations;
            Columns = columns.Select(c => new Column { Name = c.Member, IsKey = c.IsPrimaryKey, Property = FindProperty(elementType, c.Member) }).ToArray();

            // The constructor that takes the most columns; a tie goes to the shorter one.
            var best = -1;
            foreach (var ctor in elementType.GetConstructors().OrderBy(c => c.GetParameters().Length))
            {
                var matched = ctor.GetParameters().Count(p => FindColumn(p.Name) != null);
                if (matched > best)
                {
                    best = matched;
                    _ctor = ctor;
                }
            }

            if (_ctor != null)
            {
                var parameters = _ctor.GetParameters();
                for (int i = 0; i < parameters.Length; i++)
                {
                    var column = FindColumn(parameters[i].Name);
                    if (column != null)
                        column.CtorIndex = i;
                }
            }

            ReadColumns = Columns.Where(c => c.CanRead).ToArray();
            WriteColumns = Columns.Where(c => c.CanWrite).ToArray();
            Keys = WriteColumns.Where(c => c.IsKey).ToArray();
        }

        public string EntityId { get; }

        public Type ElementType { get; }

        public Column[] Columns { get; }

        public Column[] ReadColumns { get; }

        public Column[] WriteColumns { get; }

        public Column[] Keys { get; }

        public AssociationAttribute[] Associations { get; }

        public Column FindColumn(string name)
            => Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

        public static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        public static PropertyInfo FindProperty(Type type, string name)
        {
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            return properties.FirstOrDefault(p => p.Name == name)
                ?? properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Builds one entity from values given in the order of <see cref="ReadColumns"/>.</summary>
        public object Create(object[] values)
        {
            var parameters = _ctor.GetParameters();
            var args = parameters.Select(p => ConvertTo(null, p.ParameterType)).ToArray();
            for (int i = 0; i < ReadColumns.Length; i++)
            {
                if (ReadColumns[i].CtorIndex >= 0)
                    args[ReadColumns[i].CtorIndex] = ConvertTo(values[i], parameters[ReadColumns[i].CtorIndex].ParameterType);
            }

            var entity = _ctor.Invoke(args);
            for (int i = 0; i < ReadColumns.Length; i++)
            {
                var column = ReadColumns[i];
                if (column.CtorIndex < 0)
                    column.Property.SetValue(entity, ConvertTo(values[i], column.Property.PropertyType));
            }

            return entity;
        }

        public object[] GetValues(object entity, Column[] columns)
            => columns.Select(c => c.Property.GetValue(entity)).ToArray();

        public static object ConvertTo(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
                return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value))
                return value;
            if (target.IsEnum)
                return Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}

namespace IQToolkit.Data.Common
{
    using IQToolkit.Data.Mapping;

    /// <summary>Where a provider finds its tables' columns and associations.</summary>
    public abstract class QueryMapping
    {
        internal abstract MappedTable GetTable(string tableId, Type elementType);

        internal abstract MappedTable GetTable(string entityId);
    }

    /// <summary>What a provider loads along with an entity; the default loads no association.</summary>
    public class QueryPolicy
    {
        public static readonly QueryPolicy Default = new QueryPolicy();

        internal virtual bool IsIncluded(Type entityType, string member) => false;
    }
}
