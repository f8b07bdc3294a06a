/*
 * Reduces a sequence to one shared value: the first element is returned only if every element
 * equals it by object.Equals. Otherwise the result is null, or the supplied default, and an empty
 * sequence gives the same result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeRia.Core.Diagrams.Properties
{
    public class CommonPropertyValueAggregator : IPropertyValueAggregator
    {
        public object Aggregate(IEnumerable<object> values)
        {
            if (!values.Any())
                return null;

            var first = values.First();
            if (!values.All(i => object.Equals(i, first)))
                return null;

            return first;
        }

        public TResult Aggregate<TResult>(IEnumerable<TResult> values, TResult defaultValue = default(TResult))
        {
            if (!values.Any())
                return defaultValue;

            var first = values.First();
            if(!values.All(i=> object.Equals(i, first)))
                return defaultValue;

            return first;
        }
    }
}
