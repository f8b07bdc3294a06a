/*
 * Builds a label for a supply and a product. It creates the label from the supply's template text,
 * links it to the product, and places the product's pictograms as symbol items around the supply's
 * pictogram centres. It then adds geometry items on top. For the configurable-ink supply type, a
 * rotated outline is bound to the ribbon's text colour over each pictogram. For other types,
 * filled diamonds bound to the ribbon's fill colour cover the slots left without a pictogram.
 * Positions are computed in inches and converted with SerializationHelper.FromInch.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Media;
using TalbeRia.GHSWizard.Models;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.GHSWizard.Services
{
    public class LabelService : IxtaVexService
    {
        private readonly IxtaVexManagementService _labelManagementService;
        private readonly IxtaVexLinker _labelLinker;
        /// <summary>
        /// A closed, filled square turned 45 degrees inside a 100 by 100 box, with its corners at
        /// the middle of each edge.
        /// </summary>
        private readonly PathGeometry _diamondWarning;
        /// <summary>
        /// Shape used for the configurable-ink overlays; SetBounds resizes it to the pictogram size
        /// and rotates it by 45 degrees.
        /// </summary>
        private readonly RectangleGeometry _diamondClear;

        public LabelService(IxtaVexManagementService labelManagementService, IxtaVexLinker labelLinker)
        {
            _labelManagementService = labelManagementService;
            _labelLinker = labelLinker;

            _diamondWarning = new PathGeometry();
            var figure = new PathFigure
            {
                IsClosed = true,
                IsFilled = true,
                StartPoint = new PointF(50, 0)
            };
            figure.Segments.Add(new LineSegment(new PointF(100, 50), true));
            figure.Segments.Add(new LineSegment(new PointF(50, 100), true));
            figure.Segments.Add(new LineSegment(new PointF(0, 50), true));
            _diamondWarning.Figures.Add(figure);

            _diamondClear = new RectangleGeometry(new RectangleF(0, 0, 96, 48));
        }

        public async Task<BrarelioLabelTemplate> CreateLabelTemplate(GhsSupply supply, Product product)
        {
            // Without a template no label is created, and callers get null.
            if (supply.Template == null)
                return null;
            var label = await _labelManagementService.CreateFromText(supply.Template.Template, supply.Supply, supply.Orientation.Orientation);
            await _labelLinker.LinkLabelToProduct(label, product);

            var doc = label.DiagramDocument;

            // Slot count is SupplyDiamondsCount, or TemplateDiamondCount for configurable-ink
            // supplies, which must then have a value. It is capped by the product's pictograms.
            // For example, 4 slots and 2 pictograms place 2 pictograms.
            var numberOfPictograms = Math.Min(supply.Supply.SensorType != SupplyType.SelnevelInksConfigurable ? supply.SupplyDiamondsCount : supply.TemplateDiamondCount.Value, product.Pictograms.Count);
            for (var i = 0; i < numberOfPictograms; i++)
            {
                var picto = doc.ItemFactory.CreateSymbolDiagramItem();
                SetPictogramText(picto, product.Pictograms[i], supply.PictogramSize.Value, supply.GetPictogramCenter(i).Value);
                doc.AddItemToTopLayer(picto);
            }

            if (supply.Supply.SensorType == SupplyType.SelnevelInksConfigurable)
            {
                var ribbon = label.RibbonField;

                for (var i = 0; i < numberOfPictograms; i++)
                {
                    var diamondWarning = doc.ItemFactory.CreateGeometryDiagramItem();
                    diamondWarning.Data = _diamondClear;
                    diamondWarning.BorderThickness = supply.PictogramBorder ?? 1;
                    diamondWarning.BindPropertyToField(PropertyNames.TextColor, ribbon);
                    SetBounds(diamondWarning, supply.PictogramSize.Value, supply.GetPictogramCenter(i).Value);
                    doc.AddItemToTopLayer(diamondWarning);
                }
            }
            else
            {
                // Only non-configurable supplies fill unused slots. For example, 4 slots and 2
                // pictograms add diamonds at slot indexes 2 and 3.
                if (supply.SupplyDiamondsCount > product.Pictograms.Count)
                {
                    for (var i = 0; i <  supply.SupplyDiamondsCount - product.Pictograms.Count; i++)
                    {
                        var clearDiamond = doc.ItemFactory.CreateGeometryDiagramItem();
                        clearDiamond.BindPropertyToField(PropertyNames.FillColor, label.RibbonField);
                        clearDiamond.Data = _diamondWarning;
                        // The diamond is sized 1.05 times the pictogram size, so it is slightly
                        // larger than the slot.
                        var bounds = CalculateBounds(new SizeF(1.05f, 1.05f), null, supply.PictogramSize.Value, supply.GetPictogramCenter(product.Pictograms.Count + i).Value);
                        var state = clearDiamond.UpdateBounds(bounds);
                        clearDiamond.ApplyState(state);
                        doc.AddItemToTopLayer(clearDiamond);
                    }
                }
            }

            return label;
        }

        /// <summary>
        /// The symbol is always set, but bounds are only changed when the pictogram has a preferred
        /// size; otherwise the item keeps the bounds the factory gave it.
        /// </summary>
        private void SetPictogramText(ISymbolDiagramItem diamond, Pictogram pictogram, SizeF labelScale, PointF relativeCenter)
        {
            diamond.SvgSymbol = pictogram.Symbol;
            if (!pictogram.PreferredSize.HasValue)
                return;

            var bounds = CalculateBounds(pictogram.PreferredSize.Value, pictogram.PrefferedPosition, labelScale, relativeCenter);
            var newState = diamond.UpdateBounds(bounds);
            diamond.ApplyState(newState);
        }

        private void SetBounds(IGeometryDiagramItem diamond, SizeF labelScale, PointF relativeCenter)
        {
            var bounds = CalculateBounds(new SizeF(1f,1f), null, labelScale, relativeCenter);
            // UpdateBounds only returns a new state; nothing moves until ApplyState is called, and
            // rotation is applied after sizing.
            var state = diamond.UpdateBounds(bounds);
            diamond.ApplyState(state);
            var state2 = diamond.Rotate(45);
            diamond.ApplyState(state2);
        }

        /// <summary>
        /// The size is a fraction of labelScale, centred on relativeCenter. A preferred position of
        /// 0.5 means no shift. Example: size 0.8×0.8, scale 1×1, centre (2,1) gives x 1.6, y 0.6. A
        /// preferred X of 0.6 moves x to 1.7.
        /// </summary>
        private static RectangleF CalculateBounds(SizeF size, PointF? prefferedPosition, SizeF labelScale, PointF relativeCenter)
        {
            var width = size.Width * labelScale.Width;
            var height = size.Height * labelScale.Height;
            var x = relativeCenter.X - width / 2f;
            var y = relativeCenter.Y - height / 2f;
            if (prefferedPosition.HasValue)
            {
                x += (prefferedPosition.Value.X - 0.5f) * labelScale.Width;
                y += (prefferedPosition.Value.Y - 0.5f) * labelScale.Height;
            }
            return new RectangleF(SerializationHelper.FromInch(x), SerializationHelper.FromInch(y), SerializationHelper.FromInch(width), SerializationHelper.FromInch(height));
        }
    }
}
