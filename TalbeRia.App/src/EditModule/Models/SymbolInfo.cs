/*
 * Wraps an ISymbol together with a category and an ItemTimestamp, and caches the symbol's SVG text
 * and measured size after loading. Load fetches the content from the wrapped symbol. On the
 * current synchronization context it then stores the text, computes SvgSize and marks the item
 * loaded. GetContent returns the cached text when loaded and otherwise runs Load first. The
 * identifier and XML serialization are forwarded to the wrapped symbol, and equality compares only
 * the Item values of the timestamps.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Threading.Tasks;
using TalbeRia.App.Model;
using TalbeRia.Controls.Utils;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;

using Splat;

namespace TalbeRia.App.EditModule.Models
{
    public class SymbolInfo : ITimestampItem, ISymbol
    {
        private string svgString;
        private string category;
        private bool loaded;

        private SizeF size;

        private ItemTimestamp timestamp;

        private readonly ISymbol symbol;

        public SymbolInfo( ISymbol symbol, string category, ItemTimestamp timestamp )
        {
            this.symbol = symbol;
            this.category = category;
            this.timestamp = timestamp;
        }

        #region INotifyPropertyChanged implementation

        [SuppressMessage( "ReSharper", "OptionalParameterRefOut" )]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        string ISymbol.Identifier => symbol.Identifier;

        public bool IsLoaded => loaded;

        /// <summary>
        /// Reports a zero size until a Load has completed.
        /// </summary>
        public SizeF SvgSize => IsLoaded ? size : new SizeF();

        public string Category => category;

        public ItemTimestamp Timestamp
        {
            get => timestamp;
            set
            {
                timestamp = value;
                PropertyChanged?.Invoke( this, new System.ComponentModel.PropertyChangedEventArgs( nameof( Timestamp ) ) );
            }
        }

        public Task Load()
        {
            // With no item recorded, nothing is fetched and the item stays unloaded, so SvgSize
            // stays zero and GetContent yields null.
            if ( string.IsNullOrEmpty( timestamp.Item ) )
                return Task.CompletedTask;

            // The continuation is scheduled on the caller's synchronization context, so Load must
            // be called where one exists; FromCurrentSynchronizationContext throws otherwise. A
            // faulted fetch surfaces when c.Result is read.
            return symbol.GetContent()
                .ContinueWith( c =>
                {
                    svgString = c.Result;
                    size = SvgUtils.GetSvgSize( svgString ).FromNative();
                    loaded = true;
                }, TaskScheduler.FromCurrentSynchronizationContext() );
        }

        public bool Equals( ITimestampItem other )
        {
            return timestamp.Item == other?.Timestamp.Item;
        }

        public Task<string> GetContent()
        {
            if ( IsLoaded )
                return Task.FromResult( svgString );

            // Every call made before a load finishes starts another fetch from the wrapped symbol.
            return Load()
                .ContinueWith( c => svgString );
        }

        void ISerializable.Serialize( XmlSerializationInfo info )
        {
            ( (ISerializable)symbol ).Serialize( info );
        }

        void ISerializable.Deserialize( XmlSerializationInfo info )
        {
            ( (ISerializable)symbol ).Deserialize( info );
        }
    }
}
