/*
 * Combines many property values into one; the generic form also takes a default value.
 */
using System.Collections.Generic;

namespace TalbeRia.Core.Diagrams.Properties
{
  public interface IPropertyValueAggregator
  {
    object Aggregate(IEnumerable<object> values);

    TResult Aggregate<TResult>(IEnumerable<TResult> values, TResult defaultValue);
  }
}
