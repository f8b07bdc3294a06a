/*
 * Adds text alignment and checksum position to the barcode text options and keeps each one in step
 * with the presenter. The constructor seeds both fields from the presenter. Every later change
 * goes through SetProperty, whose change callbacks push the new value back to the presenter.
 * Serialization writes a value only when it differs from its default, Center or Off.
 * Deserialization overwrites a value only when the element holds it, so missing entries keep what
 * the presenter supplied. Alignment and checksum commands become undoable value commands added to
 * the aggregator instead of setting the property directly.
 */
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Diagrams.Services;
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Input;

namespace TalbeRia.Controls.Diagrams.Visuals.BarcodeOptions
{
    public class BarcodeMovableTextOptions : BarcodeTextOptions
    {
        private TextAlignment _textAlignment;
        private BarcodeChecksumPosition _checksumPosition;

        public BarcodeMovableTextOptions(IWpfBarcodeItemPresenter presenter)
            : base(presenter)
        {
            // The presenter's alignment is a different enum type, so this cast maps by underlying
            // numeric value; the reverse cast in OnTextAlignmentChanged depends on the same
            // correspondence.
            _textAlignment = (TextAlignment)presenter.TextAlignment;
            _checksumPosition = presenter.ChecksumPosition;
        }

        #region Properties

        [ExposedProperty]
        public TextAlignment TextAlignment
        {
            get { return _textAlignment; }
            set
            {
                // SetProperty is given the change callback that forwards the value to the
                // presenter, so assigning the field directly would skip that callback.
                SetProperty(ref _textAlignment,
                    value,
                    OnTextAlignmentChanged,
                    nameof(TextAlignment));
            }
        }

        [ExposedProperty]
        public BarcodeChecksumPosition ChecksumPosition
        {
            get { return _checksumPosition; }
            set
            {
                SetProperty(ref _checksumPosition,
                    value,
                    OnChecksumPositionChanged,
                    nameof(ChecksumPosition));
            }
        }

        #endregion

        #region Public methods

        public override void Deserialize(XmlSerializationInfo info)
        {
            base.Deserialize(info);

            // Assigning through the property rather than the field sends the loaded value through
            // OnTextAlignmentChanged to the presenter.
            DeserializeProperty(nameof(TextAlignment),
                info,
                name => TextAlignment = (TextAlignment)info.ReadEnumProperty(typeof(TextAlignment), name));

            DeserializeProperty(nameof(ChecksumPosition),
                info,
                name => ChecksumPosition = (BarcodeChecksumPosition)info.ReadEnumProperty(typeof(BarcodeChecksumPosition), name));
        }

        public override void Serialize(XmlSerializationInfo info)
        {
            base.Serialize(info);

            // Only alignments other than Center are written. TValue is inferred as string here, so
            // SerializeProperty resolves AddProperty(string, string).
            SerializeProperty(nameof(TextAlignment),
                info,
                TextAlignment != TextAlignment.Center,
                () => TextAlignment.ToString());

            SerializeProperty(nameof(ChecksumPosition),
                info,
                ChecksumPosition != BarcodeChecksumPosition.Off,
                () => ChecksumPosition.ToString());
        }

        protected override void AddCommandHandlers(IDictionary<ICommand, Action<object, ICommandAggregator>> commandHandlers)
        {
            // Base handlers are registered first, and Dictionary.Add throws if a command below was
            // already registered by a base class.
            base.AddCommandHandlers(commandHandlers);

            // TextAlignment is read when the handler runs, not when it is registered, so the undo
            // entry holds the value in effect at execution. For example, running AlignLeft while
            // the alignment is Right records Right as old and Left as new.
            commandHandlers.Add(System.Windows.Documents.EditingCommands.AlignLeft,
                (c, d) => d.Add(new UndoableValueDelegateCommand<BarcodeMovableTextOptions, TextAlignment>(
                    "Movable text options",
                    this,
                    (i, v) => i.TextAlignment = v,
                    TextAlignment,
                    TextAlignment.Left)));

            commandHandlers.Add(System.Windows.Documents.EditingCommands.AlignCenter,
                (c, d) => d.Add(new UndoableValueDelegateCommand<BarcodeMovableTextOptions, TextAlignment>(
                    "Movable text options",
                    this,
                    (i, v) => i.TextAlignment = v,
                    TextAlignment,
                    TextAlignment.Center)));

            commandHandlers.Add(System.Windows.Documents.EditingCommands.AlignRight,
                (c, d) => d.Add(new UndoableValueDelegateCommand<BarcodeMovableTextOptions, TextAlignment>(
                    "Movable text options",
                    this,
                    (i, v) => i.TextAlignment = v,
                    TextAlignment,
                    TextAlignment.Right)));

            // The command parameter is unboxed straight to the enum, so a null or unrelated
            // parameter makes the cast throw.
            commandHandlers.Add(ShapeCommands.ChangeChecksumPositionCommand,
                (c, d) => d.Add(new UndoableValueDelegateCommand<BarcodeMovableTextOptions, BarcodeChecksumPosition>(
                    "Checksum position",
                    this,
                    (i, v) => i.ChecksumPosition = v,
                    ChecksumPosition,
                    (BarcodeChecksumPosition)c)));
        }

        #endregion

        #region Protected methods

        protected virtual void OnTextAlignmentChanged(TextAlignment oldTextAlignment, TextAlignment newTextAlignment)
        {
            // Mirrors each change reported by SetProperty onto the presenter so the rendered
            // barcode follows the option.
            _presenter.TextAlignment = (System.Windows.TextAlignment)newTextAlignment;
        }

        protected virtual void OnChecksumPositionChanged(BarcodeChecksumPosition old, BarcodeChecksumPosition newValue)
        {
            _presenter.ChecksumPosition = newValue;
        }

        #endregion
    }
}
