// Stand-in for IQToolkit: the entity policy (which associations load with an entity) and the
// entity session (tables whose rows are remembered as read, so that SubmitChanges writes back
// the rows that changed since).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IQToolkit.Data;
using IQToolkit.Data.Common;

namespace IQToolkit.Data
{
    public class EntityPolicy : QueryPolicy
    {
        private readonly HashSet<(Type, string)> _included = new HashSet<(Type, string)>();

        /// <summary>Loads the association <paramref name="fnMember"/> names with every entity of its type.</summary>
        public void IncludeWith<TEntity>(Expression<Func<TEntity, object>> fnMember)
        {
            var body = fnMember.Body is UnaryExpression convert && convert.NodeType == ExpressionType.Convert ? convert.Operand : fnMember.Body;
            if (!(body is MemberExpression member) || member.Expression != fnMember.Parameters[0])
                throw new ArgumentException("Expected a member of the entity.", nameof(fnMember));
            _included.Add((typeof(TEntity), member.Member.Name.ToUpperInvariant()));
        }

        internal override bool IsIncluded(Type entityType, string member)
            => _included.Contains((entityType, member.ToUpperInvariant()));
    }
}

namespace IQToolkit
{
    public interface IEntitySession
    {
        ISessionTable<T> GetTable<T>(string tableId);

        void SubmitChanges();
    }

    public interface ISessionTable<T> : IQueryable<T>
    {
    }

    public class EntitySession : IEntitySession, IQueryProvider
    {
        private readonly IEntityProvider _provider;
        private readonly List<ITable> _tables = new List<ITable>();
        private readonly Dictionary<object, object[]> _read = new Dictionary<object, object[]>(new SameRow());

        public EntitySession(IEntityProvider provider)
        {
            _provider = provider;
        }

        public ISessionTable<T> GetTable<T>(string tableId)
        {
            var table = _provider.GetTable<T>(tableId);
            if (!_tables.Contains((ITable)table))
                _tables.Add((ITable)table);
            return new SessionTable<T>(this, table.Expression);
        }

        /// <summary>Updates every row read through this session whose values differ from those read.</summary>
        public void SubmitChanges()
        {
            // This stub's SubmitChanges writes only updates, for rows read through the session
            // whose values changed; it has no way to insert or delete rows, while IQToolkit's
            // EntitySession also submits inserts and deletes.
            foreach (var entry in _read.ToList())
            {
                var table = Table(entry.Key);
                var values = table.Mapping.GetValues(entry.Key, table.Mapping.WriteColumns);
                if (values.SequenceEqual(entry.Value))
                    continue;

                var keys = table.Mapping.Keys.Select(k => entry.Value[Array.IndexOf(table.Mapping.WriteColumns, k)]).ToArray();
                table.Update(entry.Key, keys);
                _read[entry.Key] = values;
            }
        }

        IQueryable<TElement> IQueryProvider.CreateQuery<TElement>(Expression expression) => new SessionTable<TElement>(this, expression);

        IQueryable IQueryProvider.CreateQuery(Expression expression) => ((IQueryProvider)_provider).CreateQuery(expression);

        TResult IQueryProvider.Execute<TResult>(Expression expression)
        {
            var result = ((IQueryProvider)_provider).Execute(expression);
            if (result is IEnumerable rows && typeof(TResult).IsGenericType && typeof(TResult).GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                var track = typeof(EntitySession).GetMethod(nameof(TrackEach), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                return (TResult)track.MakeGenericMethod(typeof(TResult).GetGenericArguments()).Invoke(this, new object[] { rows });
            }

            Track(result);
            return (TResult)result;
        }

        object IQueryProvider.Execute(Expression expression) => ((IQueryProvider)_provider).Execute(expression);

        private IEnumerable<T> TrackEach<T>(IEnumerable<T> rows)
        {
            foreach (var row in rows)
            {
                Track(row);
                yield return row;
            }
        }

        private void Track(object row)
        {
            var table = row == null ? null : Table(row);
            if (table != null && !_read.ContainsKey(row))
                _read.Add(row, table.Mapping.GetValues(row, table.Mapping.WriteColumns));
        }

        private ITable Table(object row) => _tables.FirstOrDefault(t => t.Mapping.ElementType == row.GetType());

        private sealed class SameRow : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object x, object y) => ReferenceEquals(x, y);

            int IEqualityComparer<object>.GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }

        private sealed class SessionTable<T> : Query<T>, ISessionTable<T>
        {
            public SessionTable(EntitySession session, Expression expression)
                : base(session, expression)
            {
            }
        }
    }
}
