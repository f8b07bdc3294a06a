using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;
using System.IO;
using System.Threading.Tasks;

namespace TalbeRia.Infrastructure.Model
{
    /// <summary>
    /// Symbol backed by a file path; text is read lazily and cached after the first load.
    /// </summary>
    public class FileSymbol : ISymbol
    {
        private const string FilePrefix = "File:";

        private string path;
        private string content;
        private bool isLoaded;

        public FileSymbol()
        {
        }

        public FileSymbol(string filename)
        {
            path = filename;
        }

        /// <summary>
        /// The path after the prefix SymbolFactory knows a file symbol by, so a symbol recorded by
        /// its identifier (the editor's history) is made again as a file symbol.
        /// </summary>
        public string Identifier => FilePrefix + path;

        public Task<string> GetContent()
        {
            if (isLoaded)
            {
                return Task.FromResult(content);
            }

            // A missing file loads as an empty string and is still marked loaded, so it is not
            // retried.
            return Task.Run(() => Load());
        }

        public void Serialize(XmlSerializationInfo info)
        {
            if (!isLoaded)
            {
                // Loads synchronously when needed, since serialization has no async path.
                Load();
            }

            info.AddContent(content);
        }

        public void Deserialize(XmlSerializationInfo info)
        {
            // Only the path is restored, from an identifier or a plain path; content is read again
            // on next access.
            path = info.GetContent();
            if (path.StartsWith(FilePrefix))
            {
                path = path.Substring(FilePrefix.Length);
            }
        }

        private string Load()
        {
            content = string.Empty;

            if (File.Exists(path))
            {
                content = File.ReadAllText(path);
            }

            isLoaded = true;

            return content;
        }
    }
}
