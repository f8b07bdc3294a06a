// Stand-in for IQToolkit: the entity provider and its tables. A table is an IQueryable; when a
// query runs, the Where clauses applied straight to a table are translated to parameterised SQL
// (see SqlWhere), the matching rows are read into DTOs, and the rest of the query (Select,
// OrderBy, Any, Max, First...) runs over them in memory. Associations named by the provider's
// EntityPolicy are filled after loading. Insert/Update/Delete write through parameterised SQL.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IQToolkit.Data;
using IQToolkit.Data.Common;
using IQToolkit.Data.Mapping;

namespace IQToolkit
{
    public interface IEntityProvider
    {
        IEntityTable<T> GetTable<T>(string tableId);
    }

    public interface IUpdatable<T> : IQueryable<T>
    {
    }

    public interface IEntityTable<T> : IUpdatable<T>
    {
        /// <summary>The row whose primary key is <paramref name="id"/>, or null.</summary>
        T GetById(object id);
    }

    /// <summary>Writes to a table; each returns the number of rows affected.</summary>
    public static class Updatable
    {
        public static int Insert<T>(this IUpdatable<T> table, T instance) => Table(table).Insert(instance);

        public static int Update<T>(this IUpdatable<T> table, T instance) => Table(table).Update(instance, null);

        public static int Delete<T>(this IUpdatable<T> table, T instance) => Table(table).Delete(instance);

        public static int Delete<T>(this IUpdatable<T> table, Expression<Func<T, bool>> predicate) => Table(table).Delete(predicate);

        private static EntityTable<T> Table<T>(IUpdatable<T> table)
            => table as EntityTable<T> ?? throw new NotSupportedException("Only provider tables can be updated.");
    }

    internal class Query<T> : IOrderedQueryable<T>
    {
        public Query(IQueryProvider provider, Expression expression)
        {
            Provider = provider;
            Expression = expression ?? Expression.Constant(this);
        }

        public Type ElementType => typeof(T);

        public Expression Expression { get; }

        public IQueryProvider Provider { get; }

        public IEnumerator<T> GetEnumerator() => Provider.Execute<IEnumerable<T>>(Expression).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace IQToolkit.Data
{
    /// <summary>An entity provider over one ADO.NET connection, opened for each statement.</summary>
    public class DbEntityProvider : IEntityProvider, IQueryProvider
    {
        private readonly Dictionary<(string, Type), object> _tables = new Dictionary<(string, Type), object>();

        public DbEntityProvider(DbConnection connection, QueryMapping mapping, QueryPolicy policy)
        {
            Connection = connection;
            Mapping = mapping;
            Policy = policy ?? QueryPolicy.Default;
        }

        public DbConnection Connection { get; }

        public QueryMapping Mapping { get; }

        public QueryPolicy Policy { get; set; }

        /// <summary>
        /// Creates a provider of <paramref name="providerType"/>. The connection string may be
        /// a plain file path, or wrap the ADO.NET string as <c>Provider=...;connection string="..."</c>.
        /// </summary>
        public static DbEntityProvider From(Type providerType, string connectionString, QueryMapping mapping, QueryPolicy policy)
        {
            if (!connectionString.Contains("="))
            {
                connectionString = "Data Source=" + connectionString;
            }
            else
            {
                var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
                if (builder.TryGetValue("connection string", out var inner))
                    connectionString = (string)inner;
            }

            return (DbEntityProvider)Activator.CreateInstance(providerType, connectionString, mapping, policy);
        }

        public IEntityTable<T> GetTable<T>(string tableId)
        {
            lock (_tables)
            {
                if (!_tables.TryGetValue((tableId, typeof(T)), out var table))
                {
                    table = new EntityTable<T>(this, tableId, Mapping.GetTable(tableId, typeof(T)));
                    _tables.Add((tableId, typeof(T)), table);
                }

                return (IEntityTable<T>)table;
            }
        }

        internal ITable GetTable(string entityId, Type elementType)
        {
            var method = typeof(DbEntityProvider).GetMethod(nameof(GetTable), new[] { typeof(string) }).MakeGenericMethod(elementType);
            return (ITable)method.Invoke(this, new object[] { entityId });
        }

        IQueryable<TElement> IQueryProvider.CreateQuery<TElement>(Expression expression) => new Query<TElement>(this, expression);

        IQueryable IQueryProvider.CreateQuery(Expression expression)
        {
            var elementType = expression.Type.GetInterfaces().Concat(new[] { expression.Type })
                .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
            return (IQueryable)Activator.CreateInstance(typeof(Query<>).MakeGenericType(elementType), this, expression);
        }

        TResult IQueryProvider.Execute<TResult>(Expression expression) => (TResult)((IQueryProvider)this).Execute(expression);

        object IQueryProvider.Execute(Expression expression)
        {
            var body = new TableLoader().Visit(expression);
            return Expression.Lambda<Func<object>>(Expression.Convert(body, typeof(object))).Compile()();
        }

        /// <summary>Runs one command; the callers query from several threads, so they take turns on the connection.</summary>
        internal TResult Run<TResult>(string sql, IList<object> values, Func<DbCommand, TResult> action)
        {
            lock (Connection)
            {
                var opened = Connection.State != ConnectionState.Open;
                if (opened)
                    Connection.Open();

                try
                {
                    using (var command = Connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        for (int i = 0; i < values.Count; i++)
                        {
                            var parameter = command.CreateParameter();
                            parameter.ParameterName = "@p" + i;
                            parameter.Value = values[i] ?? DBNull.Value;
                            command.Parameters.Add(parameter);
                        }

                        return action(command);
                    }
                }
                finally
                {
                    if (opened)
                        Connection.Close();
                }
            }
        }

        /// <summary>Replaces each table in a query by its rows, filtered in SQL where it can.</summary>
        private sealed class TableLoader : ExpressionVisitor
        {
            protected override Expression VisitConstant(ConstantExpression node)
                => node.Value is ITable table ? table.Load(new List<string>(), new List<object>()) : node;

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                var wheres = new List<MethodCallExpression>();
                Expression source = node;
                while (source is MethodCallExpression call && call.Method.DeclaringType == typeof(Queryable)
                    && call.Method.Name == nameof(Queryable.Where) && Predicate(call).Parameters.Count == 1)
                {
                    wheres.Insert(0, call);
                    source = call.Arguments[0];
                }

                if (wheres.Count == 0 || !(source is ConstantExpression constant) || !(constant.Value is ITable table))
                    return base.VisitMethodCall(node);

                var conditions = new List<string>();
                var values = new List<object>();
                var translated = 0;
                while (translated < wheres.Count)
                {
                    var condition = SqlWhere.Translate(Predicate(wheres[translated]), table.Mapping, values);
                    if (condition == null)
                        break;
                    conditions.Add(condition);
                    translated++;
                }

                // What SQL cannot say is left to LINQ over the loaded rows.
                var result = table.Load(conditions, values);
                for (; translated < wheres.Count; translated++)
                    result = Expression.Call(wheres[translated].Method, result, Visit(wheres[translated].Arguments[1]));
                return result;
            }

            private static LambdaExpression Predicate(MethodCallExpression where)
            {
                var argument = where.Arguments[1];
                while (argument.NodeType == ExpressionType.Quote)
                    argument = ((UnaryExpression)argument).Operand;
                return (LambdaExpression)argument;
            }
        }
    }

    internal interface ITable
    {
        MappedTable Mapping { get; }

        /// <summary>The rows matching all <paramref name="conditions"/>, as a constant query.</summary>
        Expression Load(IList<string> conditions, List<object> values);

        IEnumerable LoadAll();

        int Update(object instance, object[] originalKeys);
    }

    internal sealed class EntityTable<T> : Query<T>, IEntityTable<T>, ITable
    {
        private readonly DbEntityProvider _provider;
        private readonly string _name;

        public EntityTable(DbEntityProvider provider, string tableId, MappedTable mapping)
            : base(provider, null)
        {
            _provider = provider;
            _name = MappedTable.Quote(tableId);
            Mapping = mapping;
        }

        public MappedTable Mapping { get; }

        public Expression Load(IList<string> conditions, List<object> values)
            => Expression.Constant(Read(conditions, values).AsQueryable(), typeof(IQueryable<T>));

        public IEnumerable LoadAll() => Read(new List<string>(), new List<object>());

        int ITable.Update(object instance, object[] originalKeys) => Update((T)instance, originalKeys);

        public T GetById(object id)
        {
            if (Mapping.Keys.Length != 1)
                throw new InvalidOperationException($"Table {_name} has no single primary key.");
            return Read(new[] { MappedTable.Quote(Mapping.Keys[0].Name) + " = @p0" }, new List<object> { id }).FirstOrDefault();
        }

        public int Insert(T instance)
        {
            var columns = Mapping.WriteColumns;
            var sql = $"INSERT INTO {_name} ({string.Join(", ", columns.Select(c => MappedTable.Quote(c.Name)))}) VALUES ({string.Join(", ", columns.Select((c, i) => "@p" + i))})";
            return Execute(sql, Mapping.GetValues(instance, columns));
        }

        /// <summary>Writes every column of the row whose key had <paramref name="originalKeys"/> (or the instance's own keys).</summary>
        public int Update(T instance, object[] originalKeys)
        {
            if (Mapping.Keys.Length == 0)
                throw new InvalidOperationException($"Table {_name} has no primary key.");

            var columns = Mapping.WriteColumns;
            var values = Mapping.GetValues(instance, columns).Concat(originalKeys ?? Mapping.GetValues(instance, Mapping.Keys)).ToArray();
            var sets = columns.Select((c, i) => MappedTable.Quote(c.Name) + " = @p" + i);
            var keys = Mapping.Keys.Select((c, i) => MappedTable.Quote(c.Name) + " IS @p" + (columns.Length + i));
            return Execute($"UPDATE {_name} SET {string.Join(", ", sets)} WHERE {string.Join(" AND ", keys)}", values);
        }

        /// <summary>Deletes the row with the instance's key; without a key, the rows equal to it in every column.</summary>
        public int Delete(T instance)
        {
            var columns = Mapping.Keys.Length > 0 ? Mapping.Keys : Mapping.WriteColumns;
            var matches = columns.Select((c, i) => MappedTable.Quote(c.Name) + " IS @p" + i);
            return Execute($"DELETE FROM {_name} WHERE {string.Join(" AND ", matches)}", Mapping.GetValues(instance, columns));
        }

        public int Delete(Expression<Func<T, bool>> predicate)
        {
            var values = new List<object>();
            var condition = SqlWhere.Translate(predicate, Mapping, values);
            if (condition == null)
                return this.AsEnumerable().Where(predicate.Compile()).ToList().Sum(Delete);
            return Execute($"DELETE FROM {_name} WHERE {condition}", values);
        }

        private int Execute(string sql, IList<object> values)
            => _provider.Run(sql, values, command => command.ExecuteNonQuery());

        private List<T> Read(IList<string> conditions, List<object> values)
        {
            var columns = Mapping.ReadColumns;
            var sql = $"SELECT {string.Join(", ", columns.Select(c => MappedTable.Quote(c.Name)))} FROM {_name}";
            if (conditions.Count > 0)
                sql += " WHERE " + string.Join(" AND ", conditions);

            var rows = _provider.Run(sql, values, command =>
            {
                var list = new List<T>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[columns.Length];
                        reader.GetValues(row);
                        list.Add((T)Mapping.Create(row));
                    }
                }

                return list;
            });

            foreach (var association in Mapping.Associations)
            {
                if (_provider.Policy.IsIncluded(typeof(T), association.Member))
                    Include(rows, association);
            }

            return rows;
        }

        /// <summary>Sets the association member of each row to the related row with the same key.</summary>
        private void Include(List<T> rows, AssociationAttribute association)
        {
            var relatedMapping = _provider.Mapping.GetTable(association.RelatedEntityID);
            // Each included association reads the whole related table and matches rows in memory
            // on their key values, and a row whose key members hold a null is left unset;
            // IQToolkit fetches included associations with SQL queries on the related keys rather
            // than loading the related table entire.
            var related = _provider.GetTable(association.RelatedEntityID, relatedMapping.ElementType).LoadAll();
            var relatedKeys = Properties(relatedMapping.ElementType, association.RelatedKeyMembers);
            var byKey = new Dictionary<string, object>();
            foreach (var item in related)
                byKey[Key(item, relatedKeys)] = item;

            var keys = Properties(typeof(T), association.KeyMembers);
            var member = MappedTable.FindProperty(typeof(T), association.Member);
            foreach (var row in rows)
            {
                var key = Key(row, keys);
                if (key != null && byKey.TryGetValue(key, out var value))
                    member.SetValue(row, value);
            }
        }

        private static PropertyInfo[] Properties(Type type, string members)
            => members.Split(',').Select(m => MappedTable.FindProperty(type, m.Trim())).ToArray();

        private static string Key(object entity, PropertyInfo[] properties)
        {
            var values = properties.Select(p => p.GetValue(entity)).ToArray();
            return values.Any(v => v == null) ? null : string.Join("\u001f", values.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}

namespace IQToolkit.Data.SQLite
{
    /// <summary>The entity provider over System.Data.SQLite.</summary>
    public class SQLiteQueryProvider : DbEntityProvider
    {
        public SQLiteQueryProvider(string connectionString, QueryMapping mapping, QueryPolicy policy)
            : base(new SQLiteConnection(LocalPath(connectionString)), mapping, policy)
        {
        }

        /// <summary>A data source written with Windows separators names the same file on this machine.</summary>
        private static string LocalPath(string connectionString)
        {
            var builder = new SQLiteConnectionStringBuilder(connectionString);
            // Where the local directory separator is not a backslash, this stub rewrites
            // backslashes in the data source to that separator; IQToolkit's SQLite provider hands
            // the connection string to System.Data.SQLite as given.
            if (Path.DirectorySeparatorChar != '\\' && builder.DataSource != null)
                builder.DataSource = builder.DataSource.Replace('\\', Path.DirectorySeparatorChar);
            return builder.ConnectionString;
        }
    }
}
