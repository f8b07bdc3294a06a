/*
 * Keeps a barcode item's bearer bar style and width in step with its presenter: values are copied
 * from the presenter at construction and written back through change callbacks. Property setters,
 * XML loading and undoable commands all go through SetProperty, so each path reaches the presenter
 * the same way.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Diagrams.Services;

namespace TalbeRia.Controls.Diagrams.Visuals.BarcodeOptions
{
    /// <summary>
    /// Barcode base bearer bar options
    /// </summary>
    public class BarcodeBearerBarsOptions : BarcodeMovableTextOptions
    {
        private float _bearerBarWidth;
        private BearerBarStyle _bearerBars;

        public BarcodeBearerBarsOptions([NotNull] IWpfBarcodeItemPresenter presenter) : base(presenter)
        {
            // Fields are set directly rather than through the setters, so no change callback fires
            // and nothing is written back to the presenter during construction.
            _bearerBarWidth = presenter.BearerBarWidth;
            _bearerBars = presenter.BearerBars;
        }

        [ExposedProperty]
        public float BearerBarWidth
        {
            get => _bearerBarWidth;
            set => SetProperty(ref _bearerBarWidth, value, OnBearerBarWidthChanged);
        }

        [ExposedProperty]
        public BearerBarStyle BearerBars
        {
            get => _bearerBars;
            set => SetProperty(ref _bearerBars, value, OnBearerBarsChanged);
        }

        public override void Deserialize(XmlSerializationInfo info)
        {
            base.Deserialize(info);

            // Loading assigns through the property setters, so every loaded value also reaches the
            // presenter; base state is read first.
            DeserializeProperty(nameof(BearerBars), info, name => BearerBars = (BearerBarStyle)info.ReadEnumProperty(typeof(BearerBarStyle), name));
            DeserializeProperty(nameof(BearerBarWidth), info, name => BearerBarWidth = info.ReadFloatProperty(name));
        }

        public override void Serialize(XmlSerializationInfo info)
        {
            base.Serialize(info);

            // Both entries get a flag that depends only on the style, so the width's flag follows
            // BearerBars rather than the width itself.
            SerializeProperty(nameof(BearerBars), info, BearerBars != BearerBarStyle.None, () => BearerBars.ToString());
            SerializeProperty(nameof(BearerBarWidth), info, BearerBars != BearerBarStyle.None, () => BearerBarWidth);
        }

        protected override void AddCommandHandlers(IDictionary<ICommand, Action<object, ICommandAggregator>> commandHandlers)
        {
            base.AddCommandHandlers(commandHandlers);
            // The parameter is cast to BearerBarStyle, so any other type throws
            // InvalidCastException; the style current when the command runs becomes the undo
            // value.
            commandHandlers.Add(ShapeCommands.ChangeBearerBarsCommand,
                (c, d) =>
                    d.Add(new UndoableValueDelegateCommand<BarcodeBearerBarsOptions, BearerBarStyle>(String.Empty, this,
                        (i, v) => i.BearerBars = v, BearerBars, (BearerBarStyle)c)));
            // Convert.ToSingle turns the parameter into a float, for example 2 becomes 2f, and a
            // null parameter gives 0.
            commandHandlers.Add(ShapeCommands.ChangeBearerBarWidthCommand,
                (c, d) =>
                    d.Add(new UndoableValueDelegateCommand<BarcodeBearerBarsOptions, float>(String.Empty, this,
                        (i, v) => i.BearerBarWidth = v, BearerBarWidth, Convert.ToSingle(c))));
        }

        protected virtual void OnBearerBarWidthChanged(float old, float newValue)
        {
            _presenter.BearerBarWidth = newValue;
        }

        protected virtual void OnBearerBarsChanged(BearerBarStyle old, BearerBarStyle newValue)
        {
            _presenter.BearerBars = newValue;
        }
    }

}
