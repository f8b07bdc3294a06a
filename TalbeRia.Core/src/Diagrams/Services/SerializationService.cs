/*
 * Writes the controller's layers and their items through a serialization context, and rebuilds the
 * diagram from a deserialization context. Serialize wraps all output in Begin/End, and wraps each
 * layer in BeginLayer/EndLayer. Deserialize removes the existing layers, adds each item to its
 * layer before adding the layer to the controller, and finally clears undo history.
 */
using System.Linq;

using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Services
{
    public class SerializationService : ISerializationService
    {
        public void Attach(IGraphController controller)
        {
            _controller = controller;
        }

        public void Serialize(ISerializationContext context)
        {
            Serialize(context, _controller.Layers.ToArray());
        }

        public void Serialize(ISerializationContext context, params IDiagramLayer[] layers)
        {
            context.Begin(_controller);
            foreach (var layer in layers)
            {
                context.BeginLayer(layer);
                // Logical items that do not implement ISerializable are skipped without any error.
                foreach (var serializable in layer.LogicalItems.OfType<ISerializable>())
                {
                    context.SerializeItem(serializable);
                }
                context.EndLayer(layer);
            }
            context.End(_controller);
        }

        public void Deserialize(IDeserializationContext context)
        {
            // Existing layers are removed before reading, so loaded layers never mix with the old
            // ones.
            _controller.RemoveAllLayers();

            context.Begin(_controller);
            // The factory is reset after the context begins and before any layer is read.
            _controller.LayerFactory.Reset();

            foreach (var layer in context.GetLayers())
            {
                foreach (var item in context.GetItems(layer).OfType<IDiagramItem>())
                {
                    _controller.AddItem(item, layer, false);
                }
                _controller.AddLayer(layer);
            }

            context.End(_controller);

            // History from before the load is discarded, so undo cannot act on items of the
            // replaced diagram.
            _controller.UndoRedoService.Clear();
        }

        private IGraphController _controller;
    }
}
