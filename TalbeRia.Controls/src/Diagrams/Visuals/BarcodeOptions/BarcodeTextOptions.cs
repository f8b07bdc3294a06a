/*
 * Exposes a barcode presenter's text and layout settings (show text, checksum distance, module
 * width, font family, size, bold and italic) as editable, serializable and undoable properties.
 * The constructor copies the presenter's current values into fields. Each setter goes through
 * SetProperty with a change callback that writes the new value back to the presenter. Both
 * Deserialize overloads assign through those setters, so the presenter follows each value as it is
 * read. AddCommandHandlers maps commands to undoable value commands that capture the old and new
 * value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Diagrams.Services;
using Neodynamic.WPF.Barcode;

namespace TalbeRia.Controls.Diagrams.Visuals.BarcodeOptions
{
    public class BarcodeTextOptions : BarcodeOptionsAdapter
    {
        /// <summary>
        /// Every change callback writes to this presenter.
        /// </summary>
        protected readonly IWpfBarcodeItemPresenter _presenter;
        private string _fontFamily;
        private float _fontSize;
        private bool _isBold;
        private bool _isItalic;
        private bool _showText;
        private float _checksumDistance;
        private float _moduleWidth;

        public BarcodeTextOptions(IWpfBarcodeItemPresenter presenter)
        {
            // The fields are assigned directly and bypass SetProperty and its callbacks, so
            // reading the presenter's state does not write anything back to it.
            _presenter = presenter; 
            _showText = presenter.ShowText;
            _checksumDistance = presenter.ChecksumDistance;
            _moduleWidth = presenter.ModuleWidth;
            // A presenter with no font family leaves the name null.
            _fontFamily = presenter.FontFamily?.Source;
            _fontSize = Convert.ToSingle(presenter.FontSize);
            // Only an exact Bold weight counts as bold; SemiBold or ExtraBold read as false.
            _isBold = presenter.FontWeight == System.Windows.FontWeights.Bold;
            // Only Italic counts; an Oblique style reads as not italic.
            _isItalic = presenter.FontStyle == System.Windows.FontStyles.Italic;
        }

        [ExposedProperty]
        public bool ShowText
        {
            get => _showText;
            set => SetProperty(ref _showText, value, OnShowTextChanged, nameof(ShowText));
        }
    
        [ExposedProperty]
        public float ChecksumDistance
        {
            get => _checksumDistance;
            set => SetProperty(ref _checksumDistance, value, OnChecksumDistanceChanged, nameof(ChecksumDistance));
        }

        [ExposedProperty]
        public float ModuleWidth
        {
            get => _moduleWidth;
            set => SetProperty(ref _moduleWidth, value, OnModuleWidthChanged, nameof(ModuleWidth));
        }

        [ExposedProperty]
        public string FontFamily
        {
            get => _fontFamily;
            set => SetProperty(ref _fontFamily, value, OnFontFamilyChanged, nameof(FontFamily));
        }

        [ExposedProperty]
        public float FontSize
        {
            get => _fontSize;
            set => SetProperty(ref _fontSize, value, OnFontSizeChanged, nameof(FontSize));
        }

        [ExposedProperty]
        public bool IsBold
        {
            get => _isBold;
            set => SetProperty(ref _isBold, value, OnIsBoldChanged, nameof(IsBold));
        }

        [ExposedProperty]
        public bool IsItalic
        {
            get => _isItalic;
            set => SetProperty(ref _isItalic, value, OnIsItalicChanged, nameof(IsItalic));
        }

        /// <summary>
        /// This format restores only FontFamily and ShowText: FontFamily is always read, while
        /// ShowText is read only when it is present, so older data keeps the presenter's value. The
        /// other settings stay as they were.
        /// </summary>
        public override void Deserialize(TacSerializationInfo info)
        {
            base.Deserialize(info);
            FontFamily = info.ReadStringProperty(nameof(FontFamily));
            if (info.ContainsProperty(nameof(ShowText))) ShowText = info.ReadBoolProperty(nameof(ShowText));
        }

        public override void Deserialize(XmlSerializationInfo info)
        {
            base.Deserialize(info);

            // Each read goes through the property setter, so the matching callback updates the
            // presenter as soon as the value is loaded.
            DeserializeProperty(nameof(FontFamily), info, name => FontFamily = info.ReadStringProperty(name));
            DeserializeProperty(nameof(FontSize), info, name => FontSize = info.ReadFloatProperty(name));
            DeserializeProperty(nameof(IsBold), info, name => IsBold = info.ReadBoolProperty(name));
            DeserializeProperty(nameof(IsItalic), info, name => IsItalic = info.ReadBoolProperty(name));
            DeserializeProperty(nameof(ShowText), info, name => ShowText = info.ReadBoolProperty(name));
            DeserializeProperty(nameof(ChecksumDistance), info, name => ChecksumDistance = info.ReadFloatProperty(name));
            DeserializeProperty(nameof(ModuleWidth), info, name => ModuleWidth = info.ReadFloatProperty(name));
        }

        public override void Serialize(XmlSerializationInfo info)
        {
            base.Serialize(info);
            // The flag passed is true for FontFamily only when it is non-empty, for IsBold and
            // IsItalic only when they are on, for ShowText only when it is off, and always for the
            // three numeric settings.
            this.SerializeProperty(nameof(FontFamily), info, !string.IsNullOrEmpty(FontFamily), () => FontFamily);
            this.SerializeProperty(nameof(FontSize), info, true, () => FontSize);
            this.SerializeProperty(nameof(IsBold), info, IsBold, () => IsBold);
            this.SerializeProperty(nameof(IsItalic), info, IsItalic, () => IsItalic);
            this.SerializeProperty(nameof(ShowText), info, !ShowText, () => ShowText);
            this.SerializeProperty(nameof(ChecksumDistance), info, true, () => ChecksumDistance);
            this.SerializeProperty(nameof(ModuleWidth), info, true, () => ModuleWidth);
        }

        protected virtual void OnShowTextChanged(bool old, bool newValue) => _presenter.ShowText = newValue;
        protected virtual void OnChecksumDistanceChanged(float old, float newValue) => _presenter.ChecksumDistance = newValue;
        protected virtual void OnModuleWidthChanged(float old, float newValue) => _presenter.ModuleWidth = newValue;
        protected virtual void OnFontFamilyChanged(string oldFontFamily, string newFontFamily)
           => _presenter.FontFamily = !string.IsNullOrEmpty(newFontFamily) ? new FontFamily(newFontFamily) : null;
        protected virtual void OnFontSizeChanged(float old, float value) => _presenter.FontSize = value;
        /// <summary>
        /// Turning bold off sets Normal, so a weight such as SemiBold that was read at construction
        /// is not restored.
        /// </summary>
        protected virtual void OnIsBoldChanged(bool old, bool value) 
            => _presenter.FontWeight = value ? FontWeights.Bold : FontWeights.Normal;
        protected virtual void OnIsItalicChanged(bool old, bool value)
            => _presenter.FontStyle = value ? FontStyles.Italic : FontStyles.Normal;

        /// <summary>
        /// Base handlers are added first, and IDictionary.Add rejects a key that is already
        /// present. Each handler gets the command parameter c and an aggregator d. It adds an
        /// undoable command that holds the current value as the old value and the computed new
        /// value. Because the command sets the value through the property, undo and redo also
        /// update the presenter.
        /// </summary>
        protected override void AddCommandHandlers(IDictionary<ICommand, Action<object, ICommandAggregator>> commandHandlers)
        {
            base.AddCommandHandlers(commandHandlers);
            // Toggles read the current value when the command runs, not when it is registered, so
            // true becomes false and back on each run.
            commandHandlers.Add(ShapeCommands.ToggleShowTextCommand, (c, d) => d.Add(new UndoableValueDelegateCommand<BarcodeTextOptions, bool>("Toggle show text", this, (i, v) => i.ShowText = v, ShowText, !ShowText)));
            // Numeric parameters go through Convert.ToSingle; for example, a boxed double 2.5
            // becomes 2.5f.
            commandHandlers.Add(ShapeCommands.ChangeChecksumDistanceCommand, (c, d) => d.Add(new UndoableValueDelegateCommand<BarcodeTextOptions, float>("Change checksum distance", this, (i, v) => i.ChecksumDistance = v, ChecksumDistance, Convert.ToSingle(c))));
            commandHandlers.Add(System.Windows.Documents.EditingCommands.ToggleBold, (c, d) => d.Add(new UndoableValueDelegateCommand<BarcodeTextOptions, bool>("Toggle bold text", this, (i, v) => i.IsBold = v, IsBold, !IsBold)));
            commandHandlers.Add(System.Windows.Documents.EditingCommands.ToggleItalic, (c, d) => d.Add(new UndoableValueDelegateCommand<BarcodeTextOptions, bool>("Toggle italic text", this, (i, v) => i.IsItalic = v, IsItalic, !IsItalic)));
            // Only a System.Drawing.FontFamily parameter yields a name; any other parameter gives
            // null, which clears the presenter's font family.
            commandHandlers.Add(EditingCommands.ChangeFontFamilyCommand, (c, d) => d.Add(new UndoableValueDelegateCommand<BarcodeTextOptions, string>("Change font family", this, (i, v) => i.FontFamily = v, FontFamily, (c as System.Drawing.FontFamily)?.Name)));
            commandHandlers.Add(EditingCommands.ChangeFontSizeCommand, (c, d) => d.Add(new UndoableValueDelegateCommand<BarcodeTextOptions, float>("Change font size", this, (i, v) => i.FontSize = v, FontSize, Convert.ToSingle(c))));
            commandHandlers.Add(ShapeCommands.ChangeModuleWidthCommand, (c, d) => d.Add(new UndoableValueDelegateCommand<BarcodeTextOptions, float>("Change width", this, (i, v) => i.ModuleWidth = v, ModuleWidth, Convert.ToSingle(c))));
        }
    }
}
