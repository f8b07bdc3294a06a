/*
 * Describes one available update (product, version, source address, file name and type) and
 * whether it has been fetched to a local file. Instances are built from parsed feed data and later
 * marked downloaded through SetDownloaded. They round-trip through serialization via GetObjectData
 * and the protected constructor, which use the same six keys. Identity rests on the source address
 * alone, so equality and hashing ignore product, version and download state.
 */
using System;
using System.Runtime.Serialization;

namespace TalbeRia.Infrastructure.Updates
{
    [Serializable]
    public class Update : ISerializable
    {
        private bool _isDownloaded;
        private string _downloadedFile;
        private string _product;
        private Version _version;
        private Uri _address;
        private string _filename;
        private UpdateType _updateType;

        private Update()
        {
        }

        public Update(string product, Version version, Uri address, string filename, UpdateType updateType)
        {
            this.Product = product;
            this.Version = version;
            this.Address = address;
            this.Filename = filename;
            this.UpdateType = updateType;
        }

        /// <summary>
        /// Rebuilds an update from serialized data. Version is read back from its string form, and
        /// IsDownloaded is not stored but derived: it is true only when a non-empty downloaded file
        /// path was saved.
        /// </summary>
        protected Update(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            this.Product = info.GetString("product");
            this.Version = new Version(info.GetString("version"));
            this.Address = (Uri)info.GetValue("address", typeof(Uri));
            this.Filename = info.GetString("filename");
            this.DownloadedFile = info.GetString("downloadedFile");
            this.UpdateType = (UpdateType)info.GetValue("updateType", typeof(UpdateType));
            this.IsDownloaded = !String.IsNullOrEmpty(this.DownloadedFile);
        }

        public bool IsDownloaded
        {
            get { return this._isDownloaded; }
            private set { this._isDownloaded = value; }
        }

        public string DownloadedFile
        {
            get { return this._downloadedFile; }
            private set { this._downloadedFile = value; }
        }

        public string Product
        {
            get { return this._product; }
            private set { this._product = value; }
        }

        public Version Version
        {
            get { return this._version; }
            private set { this._version = value; }
        }

        public Uri Address
        {
            get { return this._address; }
            private set { this._address = value; }
        }

        public string Filename
        {
            get { return this._filename; }
            private set { this._filename = value; }
        }

        public UpdateType UpdateType
        {
            get { return this._updateType; }
            private set { this._updateType = value; }
        }

        public override bool Equals(object obj)
        {
            // Two updates are equal only when this one has an address equal to the other's; a null
            // address, a null argument or a non-Update argument gives false.
            return this.Address?.Equals((obj as Update)?.Address) ?? false;
        }

        public override int GetHashCode()
        {
            return this.Address.GetHashCode();
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("product", this.Product);
            // Version is stored as text, so 1.2.0 becomes "1.2.0", which the new Version(string)
            // parse turns back into the same version on load.
            info.AddValue("version", this.Version.ToString());
            info.AddValue("address", this.Address, typeof(Uri));
            info.AddValue("filename", this.Filename);
            info.AddValue("downloadedFile", this.DownloadedFile);
            info.AddValue("updateType", this.UpdateType, typeof(UpdateType));
        }

        /// <summary>
        /// WebUpdateChannel calls this only with the path of a download that finished.
        /// </summary>
        public void SetDownloaded(string localFile)
        {
            this.IsDownloaded = true;
            this.DownloadedFile = localFile;
        }

        public override string ToString()
        {
            // Produces text like "[type] Name 1.2.0", with the enum name in brackets.
            return String.Format("[{0}] {1} {2}", this.UpdateType, this.Product, this.Version);
        }
    }
}
