/*
 * Lists how CSV data is embedded: not at all, partially or fully.
 */
namespace TalbeRia.Core.Diagrams.Data.Csv
{
  public enum CsvEmbedMode
  {
    None,
    Partial,
    Full
  }
}
