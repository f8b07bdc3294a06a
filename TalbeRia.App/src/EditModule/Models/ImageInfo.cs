/*
 * Keeps an image file path in an ItemTimestamp and loads the bitmap from that path on demand
 * through Splat's BitmapLoader. Image returns the cached bitmap once Load has stored it; otherwise
 * it starts Load and blocks on the result. ImageSource converts Image to a native WPF image
 * lazily, on first access. Equality compares only the Item paths of the two timestamps.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media;
using TalbeRia.App.Model;

using Splat;

namespace TalbeRia.App.EditModule.Models
{
    public class ImageInfo : ITimestampItem
    {
        private IBitmap imageState;
        private Lazy<ImageSource> nativeImageState;

        private ItemTimestamp timestamp;

        public ImageInfo( ItemTimestamp timestamp )
        {
            this.timestamp = timestamp;
            // Deferred, so the file is read only when ImageSource is first used, and the
            // conversion is done once.
            nativeImageState = new Lazy<ImageSource>( () => Image.ToNative() );
        }

        /// <summary>
        /// A picture opened from a file now, recorded as an image.
        /// </summary>
        public ImageInfo( string filename )
            : this( new ItemTimestamp( filename, LabelConsts.Image ) )
        {
        }

        #region INotifyPropertyChanged implementation

        [SuppressMessage( "ReSharper", "OptionalParameterRefOut" )]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        public bool IsLoaded => imageState != null;

        /// <summary>
        /// Blocks the caller until the file is read. Load runs on the thread pool, so the wait does
        /// not need the calling thread to finish it.
        /// </summary>
        public IBitmap Image => IsLoaded ? imageState : Load().Result;

        public ItemTimestamp Timestamp
        {
            get => timestamp;
            set
            {
                timestamp = value;
                PropertyChanged?.Invoke( this, new System.ComponentModel.PropertyChangedEventArgs( nameof( Timestamp ) ) );
            }
        }

        public ImageSource ImageSource => nativeImageState.Value;

        public Task<IBitmap> Load()
        {
            return Task.Run( async () =>
            {
                using ( var stream = File.OpenRead( timestamp.Item ) )
                {
                    // Storing the bitmap here is what makes IsLoaded true and lets later Image
                    // calls skip the file.
                    imageState = await BitmapLoader.Current.Load( stream, null, null );
                    return imageState;
                }
            } );
        }

        public bool Equals( ITimestampItem other )
        {
            // A null other compares this path with null, so it counts as equal only when this path
            // is null too.
            return timestamp.Item == other?.Timestamp.Item;
        }
    }
}
