/*
 * Records which layer and z-order position a subitem belongs to, and round-trips that as the text
 * "layerId:zIndex". An instance is either built from a live layer or deserialized with only a
 * layer ID. In the deserialized case GetLayer looks the layer up from a controller and caches it.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace TalbeRia.Core.Diagrams.Base
{
    public class SubitemInformation
    {
        // Serialized layer ID
        int layerId;
        IDiagramLayer layer;
        int zIndex;
        public SubitemInformation(IDiagramLayer layer, int zIndex)
        {
            this.layer = layer;
            // -1 marks that the ID comes from the live layer rather than from this field.
            this.layerId = -1;
            ZIndex = zIndex;
        }

        private SubitemInformation(int layerId, int zIndex)
        {
            this.layerId = layerId;
            ZIndex = zIndex;
        }

        public int ZIndex
        {
            get { return zIndex; }
            private set { zIndex = value; }
        }

        public IDiagramLayer GetLayer(IGraphController controller)
        {
            if (layer == null)
            {
                // SingleOrDefault gives null when no layer matches and throws if several share the
                // ID; a null result is not cached, so the next call searches again.
                layer = controller.Layers.SingleOrDefault(a => a.ID == layerId);
            }
            return layer;
        }

        public string Serialize()
        {
            // A live layer's ID takes precedence over the stored one, e.g. layer ID 2 with ZIndex
            // 5 gives "2:5".
            return $"{(layer != null ? layer.ID : layerId)}:{ZIndex}";
        }

        public static SubitemInformation Deserialize(string value)
        {
            // The match is unanchored and takes the first digits:digits pair; if there is no match
            // the groups are empty and int.Parse throws FormatException.
            var match = Regex.Match(value, @"(\d+):(\d+)");
            var layerId = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            var zIndex = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
            return new SubitemInformation(layerId, zIndex);
        }
    }
}
