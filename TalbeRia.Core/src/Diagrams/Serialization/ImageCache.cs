using Splat;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Serialization
{
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    /// <summary>
    /// Holds all of the images
    /// </summary>
    public class ImageCache : IXmlSerializable
    {
        private readonly Dictionary<int, IBitmap> _imageCache;

        private readonly Dictionary<IBitmap, int> _imageToPositionCache;

        private int _imageCounter;

        public ImageCache()
        {
            _imageCache = new Dictionary<int, IBitmap>();
            // Pictures are matched by their encoded bytes, not by reference, so two separate but
            // identical bitmaps get one key.
            _imageToPositionCache = new Dictionary<IBitmap, int>(new ImageComparer());
        }

        #region Base Members

        /// <summary>
        /// Obtains element name.
        /// </summary>
        public static string XmlElementName => "Images";

        #endregion


        #region IXmlSerializable members

        public string ElementName => XmlElementName;
        #endregion

        /// <summary>
        /// Obtains if there are any images in the cache
        /// </summary>
        public bool IsEmpty => _imageCache.Count == 0;

        /// <summary>
        /// Registers the given image if not already registered
        /// </summary>
        /// <param name="image">The image</param>
        /// <returns>The registered key of the image</returns>
        public int RegisterImage(IBitmap image)
        {
            if (!_imageToPositionCache.TryGetValue(image, out var key))
            {
                // Keys start at 0 and grow by one for each new distinct picture.
                key = _imageCounter;
                InsertImage(key, image);
            }

            return key;
        }

        /// <summary>
        /// Gets the image for the given key (if any)
        /// </summary>
        /// <param name="key">That key of the image</param>
        /// <returns>The image if a value for the given key was found, null otherwise</returns>
        public IBitmap GetImage(int key)
        {
            return _imageCache.TryGetValue(key, out var image) ? image : null;
        }

        /// <summary>
        /// Serialize.
        /// </summary>
        /// <param name="info">The <see cref="XmlSerializationInfo"/>.</param>
        public void Serialize(XmlSerializationInfo info)
        {
            foreach (var kvp in _imageCache)
            {
                var e = new XElement("Image");

                e.Add(new XAttribute("Id", kvp.Key));

                // Pictures are written in dictionary order with explicit Ids, so loading depends
                // on the Id attribute, not on position.
                e.Value = Convert.ToBase64String(kvp.Value.ToBytes());
                info.Element.Add(e);
            }
        }

        /// <summary>
        /// Deserialize.
        /// </summary>
        /// <param name="info">The <see cref="XmlSerializationInfo"/>.</param>
        public void Deserialize(XmlSerializationInfo info)
        {
            foreach (var e in info.Element.Elements("Image"))
            {
                // A missing Id attribute gives a NullReferenceException, and a non-numeric Id
                // makes int.Parse throw.
                var key = int.Parse(e.Attribute("Id").Value);

                using (var ms = new MemoryStream(Convert.FromBase64String(e.Value)))
                {
                    Task<IBitmap> loadBitmap = BitmapLoader.Current.Load(ms, null, null);
                    loadBitmap.Wait();
                    IBitmap bitmap = loadBitmap.Result;
                    // A duplicate Id, or two pictures with the same bytes, makes Dictionary.Add
                    // throw.
                    InsertImage(key, bitmap);
                }
            }
        }

        private void InsertImage(int key, IBitmap bitmap)
        {
            // The counter is kept one past the highest key inserted, so a later registration
            // always gets an unused key.
            _imageCounter = Math.Max(_imageCounter, key + 1);
            _imageToPositionCache.Add(bitmap, key);
            _imageCache.Add(key, bitmap);
        }

        /// <summary>
        /// Used to explicitly compare two images using the base64 representation
        /// </summary>
        /// <seealso cref="IEqualityComparer{T}" />
        public class ImageComparer : IEqualityComparer<IBitmap>
        {
            /// <summary>
            /// Determines whether the specified objects are equal.
            /// </summary>
            /// <param name="x">The first object of type <paramref name="x" /> to compare.</param>
            /// <param name="y">The second object of type <paramref name="y" /> to compare.</param>
            /// <returns>
            /// <c>true</c> if the specified objects are equal; otherwise, <c>false</c>.
            /// </returns>
            public bool Equals(IBitmap x, IBitmap y)
            {
                // Two nulls are equal, and a null and a non-null are not, before any bytes are
                // read.
                if (x == null && y == null)
                {
                    return true;
                }

                if ((x == null && y != null) || (x != null && y == null))
                {
                    return false;
                }

                // Each comparison encodes both pictures in full, so every lookup costs time in
                // proportion to the picture size.
                var x64 = Convert.ToBase64String(x.ToBytes());
                var y64 = Convert.ToBase64String(y.ToBytes());

                return x64.Equals(y64);
            }

            /// <summary>
            /// Returns a hash code for this instance.
            /// </summary>
            /// <param name="obj">The object.</param>
            /// <returns>
            /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
            /// </returns>
            public int GetHashCode(IBitmap obj)
            {
                // The hash comes from the same base64 text as Equals, so equal pictures always
                // hash alike.
                var base64String = Convert.ToBase64String(obj.ToBytes());
                return base64String.GetHashCode();
            }
        }
    }
}
