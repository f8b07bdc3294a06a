/*
 * Adds checksum display and rendering flags on top of the bearer bar options, copied from the
 * presenter at construction and pushed back to it through the change callbacks. Both flags load
 * from either serialization format, are written to XML, and change through undoable toggle
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Diagrams.Services;
using ExposedPropertyAttribute = TalbeRia.Core.Diagrams.Properties.ExposedPropertyAttribute;

namespace TalbeRia.Controls.Diagrams.Visuals.BarcodeOptions
{
    /// <summary>
    /// Barcode Code 39 barcode options
    /// </summary>
    public class BarcodeCode39Options : BarcodeBearerBarsOptions
    {
        private bool _showChecksum;
        private bool _renderChecksum;

        public BarcodeCode39Options(IWpfBarcodeItemPresenter presenter) : base(presenter)
        {
            // Fields are set without the setters, so the presenter is not written back while the
            // object is built.
            _showChecksum = presenter.ShowChecksum;
            _renderChecksum = presenter.RenderChecksum;
        }

        [ExposedProperty]
        public bool ShowChecksum
        {
            get => _showChecksum;
            set => SetProperty(ref _showChecksum, value, OnShowChecksumChanged);
        }
        [ExposedProperty]
        public bool RenderChecksum
        {
            get => _renderChecksum;
            set => SetProperty(ref _renderChecksum, value, OnRenderChecksumChanged);
        }

        public override void Deserialize(TacSerializationInfo info)
        {
            base.Deserialize(info);
            // A property missing from the data leaves the flag at the value copied from the
            // presenter instead of resetting it.
            if (info.ContainsProperty(nameof(ShowChecksum)))
                ShowChecksum = info.ReadBoolProperty(nameof(ShowChecksum));
            if (info.ContainsProperty(nameof(RenderChecksum)))
                RenderChecksum = info.ReadBoolProperty(nameof(RenderChecksum));
        }


        public override void Deserialize(XmlSerializationInfo info)
        {
            base.Deserialize(info);

            // Base state, including the bearer bar settings, is read first; each flag is assigned
            // through its setter, so the presenter follows.
            DeserializeProperty(nameof(ShowChecksum), info, name => ShowChecksum = info.ReadBoolProperty(name));
            DeserializeProperty(nameof(RenderChecksum), info, name => RenderChecksum = info.ReadBoolProperty(name));
        }

        public override void Serialize(XmlSerializationInfo info)
        {
            base.Serialize(info);

            // The flag passed here is the negated value, the opposite shape to the bearer bar
            // entries: a true ShowChecksum passes false.
            SerializeProperty(nameof(ShowChecksum), info, !ShowChecksum, () => ShowChecksum);
            SerializeProperty(nameof(RenderChecksum), info, !RenderChecksum, () => RenderChecksum);
        }


        protected override void AddCommandHandlers(IDictionary<ICommand, Action<object, ICommandAggregator>> commandHandlers)
        {
            // Base handlers go in first so the bearer bar commands stay registered; with a
            // Dictionary, adding the same command twice throws ArgumentException.
            base.AddCommandHandlers(commandHandlers);
            // Toggles ignore the command parameter: if ShowChecksum is true when the command runs,
            // true is kept for undo and false is set.
            commandHandlers.Add(ShapeCommands.ToggleShowChecksumCommand, (c, d) => d.Add(new UndoableValueDelegateCommand<BarcodeCode39Options, bool>(string.Empty, this, (i, v) => i.ShowChecksum = v, ShowChecksum, !ShowChecksum)));
            commandHandlers.Add(ShapeCommands.ToggleRenderChecksumCommand, (c, d) => d.Add(new UndoableValueDelegateCommand<BarcodeCode39Options, bool>(string.Empty, this, (i, v) => i.RenderChecksum = v, RenderChecksum, !RenderChecksum)));
        }

        protected virtual void OnShowChecksumChanged(bool oldValue, bool newValue)
        {
            // Only the new value is used, so the presenter always takes the latest flag whatever
            // the old one was.
            _presenter.ShowChecksum = newValue;
        }

        protected virtual void OnRenderChecksumChanged(bool oldValue, bool newValue)
        {
            _presenter.RenderChecksum = newValue;
        }
    }
}
