using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;
using System.Threading.Tasks;

namespace TalbeRia.Infrastructure.Model
{
    /// <summary>
    /// Symbol stored in a database and referenced by ID; content is fetched through the resolver
    /// when first needed.
    /// </summary>
    public class DatabaseSymbolInfo : ISymbol, ISerializable, IDatabaseSymbol
    {
        private ISymbolResolver _symbolResolver;

        private int _id;
        private string _content;
        private string _name;
        private string _category;
        private bool _isLoaded;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseSymbolInfo"/> class.
        /// </summary>
        protected DatabaseSymbolInfo()
        {
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Identifier { get { return string.Format("@{0}", _id); } }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public int Id { get { return _id; } }

        public string Category { get { return _category; } }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get { return _name; } }

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        string IDatabaseSymbol.Content { get { return _content; } }

        /// <summary>
        /// Creates the database symbol from database.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        public static DatabaseSymbolInfo FromDatabase(int id, string name, string category, string content)
        {
            return new DatabaseSymbolInfo()
            {
                _isLoaded = true,
                _id = id,
                _name = name,
                _category = category,
                _content = content
            };
        }

        /// <summary>
        /// Creates from serialized.
        /// </summary>
        /// <param name="symbolResolver">The symbol resolver.</param>
        /// <returns></returns>
        public static DatabaseSymbolInfo FromSerialized(ISymbolResolver symbolResolver)
        {
            // No ID or content is set here; Deserialize supplies the ID and clears the loaded flag
            // so GetContent goes to the resolver.
            return new DatabaseSymbolInfo()
            {
                _isLoaded = true,
                _symbolResolver = symbolResolver
            };
        }

        /// <summary>
        /// Serializes the specified information.
        /// </summary>
        /// <param name="info">The information.</param>
        public void Serialize(Core.Diagrams.Serialization.XmlSerializationInfo info)
        {
            info.AddContent(Identifier);
        }

        /// <summary>
        /// Deserializes the specified information.
        /// </summary>
        /// <param name="info">The information.</param>
        public void Deserialize(Core.Diagrams.Serialization.XmlSerializationInfo info)
        {
            var content = info.GetContent();
            content = content.TrimStart('@');

            // Throws FormatException if the stored text is not an integer after the "@" is
            // removed.
            _id = int.Parse(content);
            _isLoaded = false;
        }

        public Task<string> GetContent()
        {
            // Uses the held content only when it is both marked loaded and non-empty; otherwise it
            // asks the resolver again.
            if (_isLoaded && !string.IsNullOrEmpty(_content))
            {
                return Task.FromResult(_content);
            }

            // Requires a resolver; instances built by FromDatabase have none, so they depend on
            // their stored content being non-empty.
            return _symbolResolver.FindSymbolContent(_id)
                .ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        // A failed lookup returns an empty string and leaves the instance
                        // unloaded, so the next call retries.
                        return string.Empty;
                    }

                    var symbol = task.Result;

                    // Fills name and category from the resolved record as well, so they become
                    // available only after the first successful load.
                    _isLoaded = true;
                    _name = symbol.Name;
                    _category = symbol.Category;
                    _content = symbol.Content;

                    return _content;
                });
        }
    }
}
