namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Represents a symbol or barcode in the supply database.
    /// </summary>
    public interface IDatabaseSymbol
    {
        /// <summary>
        /// Gets the symbol's id in the database.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Gets the symbol's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the symbols category name.
        /// </summary>
        string Category { get; }

        /// <summary>
        /// Gets the graphics content of the symbol.
        /// </summary>
        string Content { get; }
    }
}
