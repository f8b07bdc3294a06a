using System.Drawing;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Serialization;
using Splat;

namespace TalbeRia.Core.Diagrams.Items
{
    /// <summary>
    /// An item that contains a bitmap as image.
    /// </summary>
    public abstract class ImageDiagramItem : DiagramItemAdapter, IImageDiagramItem
    {
        #region Private Fields

        private IBitmap _source;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageDiagramItem" /> class.
        /// </summary>
        public ImageDiagramItem()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the name of the element. This is the name that is used for serialization.
        /// </summary>
        /// <value>The name of the element.</value>
        public override string ElementName
        {
            // This name is the element name used in serialization, so changing it affects which
            // saved element the item matches.
            get { return "Image"; }
        }

        /// <summary>
        /// Gets or sets the source as <see cref="IBitmap" />.
        /// </summary>
        /// <value>The source bitmap.</value>
        public IBitmap Source
        {
            get
            {
                return _source;
            }

            set
            {
                // OnSourceChanged is passed as the change callback, so derived items can react to
                // a new bitmap through that override.
                SetProperty(
                    ref _source, 
                    value,
                    OnSourceChanged,
                    "Source");
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        ///     Called to automatically resize the item according to its content.
        /// </summary>
        /// <returns>The size of the item according to its content.</returns>
        protected override SizeF AutoSize()
        {
            // The item takes the bitmap's pixel width and height as its size. This needs a
            // non-null source; a 640x480 bitmap gives SizeF(640, 480).
            return new SizeF(_source.Width, _source.Height);
        }

        #endregion

        #region Serialization Methods

        /// <summary>
        /// Serializes this item into the specified XML serialization writer.
        /// </summary>
        /// <param name="info">Information about the XML serialization.</param>
        public override void Serialize(XmlSerializationInfo info)
        {
            base.Serialize(info);

            // if the image is the result of a field expression, we need to write the 
            // expression instead
            FieldExpressionBase expression;
            // A bound Source is written as its field expression text, not as bitmap content, so a
            // reload rebinds the field instead of freezing the value it held when saved.
            if (_registeredFieldExpressions.TryGetValue("Source", out expression))
            {
                info.AddContent(expression.ToString());
            }
            else
            {
                info.AddContent(_source);
            }
        }

        /// <summary>
        /// Deserializes this item from the specified XML serialization reader.
        /// </summary>
        /// <param name="info">Information about the XML serialization.</param>
        public override void Deserialize(XmlSerializationInfo info)
        {
            base.Deserialize(info);

            // the image could contain a field expression, so we check this first
            var content = info.GetContent();
            // The content is checked as a field before any image is read. A field reference is
            // bound to Source, and Source is left unset here.
            if (Field.IsField(content))
            {
                var field = Field.Parse(content);
                this.BindPropertyToField("Source", field);
            }
            else
            {
                Source = info.GetImage();
            }
        }

        /// <summary>
        /// Deserializes this item from the specified <see cref="TacSerializationInfo"/>.
        /// </summary>
        /// <param name="info">Information about serialization.</param>
        public override void Deserialize(TacSerializationInfo info)
        {
            // In this format Source is set before the base runs, the reverse of the XML path. Any
            // base logic that reads the image therefore sees the loaded bitmap.
            Source = info.GetImage();
            base.Deserialize(info);
        }

        #endregion

        /// <summary>
        /// Called when the value of <see cref="Source"/> has changed.
        /// </summary>
        /// <param name="oldBitmap">Previous value.</param>
        /// <param name="newBitmap">New value.</param>
        protected virtual void OnSourceChanged(IBitmap oldBitmap, IBitmap newBitmap)
        {
        }
        
    }
}
