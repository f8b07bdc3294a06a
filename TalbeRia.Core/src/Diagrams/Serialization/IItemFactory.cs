/*
 * Creates an item of type T from an XML element name.
 */
namespace TalbeRia.Core.Diagrams.Serialization
{
  public interface IItemFactory<T>
  {
    T CreateItem(string elementName);
  }
}
