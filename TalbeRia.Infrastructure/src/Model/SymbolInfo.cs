/*
 * Holds an SVG string as a symbol whose identifier is the content itself, and keeps the SVG's size
 * alongside it. The size is recomputed whenever content is set, through the content constructor or
 * Deserialize, so the two fields stay in step. Null or empty content gives an empty size.
 * GetContent returns the stored string as an already-completed task.
 */
using TalbeRia.Controls.Utils;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;
using Splat;
using System.Drawing;
using System.Threading.Tasks;

namespace TalbeRia.Infrastructure.Model
{
    public class SymbolInfo : ISymbol, ISerializable
    {
        private SizeF _svgSize;
        private string _content;

        public SymbolInfo()
        {
        }

        public SymbolInfo(string content)
        {
            _content = content;
            _svgSize = calculateSvgSize(content);
        }

        public SizeF SvgSize { get { return _svgSize; } }
        public string Identifier { get { return _content; } }

        public void Serialize(XmlSerializationInfo info)
        {
            info.AddContent(_content);
        }

        /// <summary>
        /// Replaces the content with the serialized text and recomputes the size. A symbol made
        /// with the parameterless constructor gets its size only here.
        /// </summary>
        public void Deserialize(XmlSerializationInfo info)
        {
            _content = info.GetContent();
            _svgSize = calculateSvgSize(_content);
        }

        public virtual Task<string> GetContent()
        {
            return Task.FromResult(_content);
        }

        private static SizeF calculateSvgSize(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return SizeF.Empty;
            }

            return SvgUtils.GetSvgSize(content).FromNative();
        }
    }
}
