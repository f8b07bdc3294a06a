/*
 * Binds named properties of an item to Field objects and reads or writes properties chosen by a
 * lambda expression selector.
 */
using System;
using System.Linq.Expressions;

namespace TalbeRia.Core.Diagrams.Fields
{
  public interface IFieldBindingTarget
  {
    FieldExpressionBase BindPropertyToField(string property, Field field);

    FieldExpressionBase GetPropertyBinding(string property);

    object GetPropertyValue<T>(Expression<Func<T>> propertySelector);

    void SetProperty<T>(Expression<Func<T>> propertySelector, object value);
  }
}
