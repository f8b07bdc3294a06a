/*
 * Exposes the set of property names an item offers and reads a value by name.
 */
using System.Collections.Generic;

namespace TalbeRia.Core.Diagrams.Properties
{
  public interface IPropertyInformationProvider
  {
    ISet<string> AvailableProperties { get; }

    object GetPropertyValue(string propertyName);
  }
}
