// Stand-in for IQToolkit: turns a Where predicate over one table into a parameterised SQLite
// condition. It knows the shapes the callers write: comparisons of columns with captured values
// (null-safe, as in C#), &&, ||, !, nullable HasValue/Value and string.Contains (as SQLite's
// LIKE: ASCII case ignored). Anything else returns null, and the caller filters the loaded rows
// in memory instead.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using IQToolkit.Data.Mapping;

namespace IQToolkit.Data
{
    internal sealed class SqlWhere
    {
        private readonly ParameterExpression _row;
        private readonly MappedTable _table;
        private readonly List<object> _values;

        private SqlWhere(ParameterExpression row, MappedTable table, List<object> values)
        {
            _row = row;
            _table = table;
            _values = values;
        }

        /// <summary>The SQL condition, its values appended to <paramref name="values"/>; null when it cannot be said in SQL.</summary>
        public static string Translate(LambdaExpression predicate, MappedTable table, List<object> values)
        {
            var local = new List<object>(values);
            try
            {
                var sql = new SqlWhere(predicate.Parameters[0], table, local).Sql(predicate.Body);
                values.Clear();
                values.AddRange(local);
                return sql;
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }

        private string Sql(Expression e)
        {
            if (!UsesRow(e))
                return Value(Evaluate(e));

            switch (e.NodeType)
            {
                case ExpressionType.AndAlso: return Binary(e, "AND");
                case ExpressionType.OrElse: return Binary(e, "OR");
                case ExpressionType.Equal: return Binary(e, "IS");
                case ExpressionType.NotEqual: return Binary(e, "IS NOT");
                case ExpressionType.LessThan: return Binary(e, "<");
                case ExpressionType.LessThanOrEqual: return Binary(e, "<=");
                case ExpressionType.GreaterThan: return Binary(e, ">");
                case ExpressionType.GreaterThanOrEqual: return Binary(e, ">=");
                case ExpressionType.Not when e.Type == typeof(bool):
                    return "(NOT " + Sql(((UnaryExpression)e).Operand) + ")";
                case ExpressionType.Convert:
                case ExpressionType.ConvertChecked:
                    return Sql(((UnaryExpression)e).Operand);
                case ExpressionType.MemberAccess:
                    return Member((MemberExpression)e);
                case ExpressionType.Call:
                    var call = (MethodCallExpression)e;
                    if (call.Method.DeclaringType == typeof(string) && call.Method.Name == nameof(string.Contains) && call.Arguments.Count == 1)
                        return "(" + Sql(call.Object) + @" LIKE '%' || replace(replace(replace(" + Sql(call.Arguments[0]) + @", '\', '\\'), '%', '\%'), '_', '\_') || '%' ESCAPE '\')";
                    break;
            }

            throw new NotSupportedException(e.ToString());
        }

        private string Binary(Expression e, string op)
        {
            var binary = (BinaryExpression)e;
            return "(" + Sql(binary.Left) + " " + op + " " + Sql(binary.Right) + ")";
        }

        private string Member(MemberExpression m)
        {
            if (m.Expression == _row)
            {
                var column = _table.FindColumn(m.Member.Name) ?? throw new NotSupportedException(m.Member.Name);
                return MappedTable.Quote(column.Name);
            }

            if (m.Member.DeclaringType.IsGenericType && m.Member.DeclaringType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                if (m.Member.Name == "HasValue")
                    return "(" + Sql(m.Expression) + " IS NOT NULL)";
                if (m.Member.Name == "Value")
                    return Sql(m.Expression);
            }

            throw new NotSupportedException(m.ToString());
        }

        private string Value(object value)
        {
            if (value != null && value.GetType().IsEnum)
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            _values.Add(value);
            return "@p" + (_values.Count - 1);
        }

        private static object Evaluate(Expression e)
        {
            switch (e)
            {
                case ConstantExpression constant:
                    return constant.Value;
                case MemberExpression member when member.Member is FieldInfo field:
                    return field.GetValue(member.Expression == null ? null : Evaluate(member.Expression));
                case MemberExpression member when member.Member is PropertyInfo property:
                    return property.GetValue(member.Expression == null ? null : Evaluate(member.Expression));
                default:
                    return Expression.Lambda(e).Compile().DynamicInvoke();
            }
        }

        private bool UsesRow(Expression e)
        {
            var finder = new RowFinder(_row);
            finder.Visit(e);
            return finder.Found;
        }

        private sealed class RowFinder : ExpressionVisitor
        {
            private readonly ParameterExpression _row;

            public RowFinder(ParameterExpression row) => _row = row;

            public bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found |= node == _row;
                return node;
            }
        }
    }
}
