/*
 * Loads an XML template file from disk and wraps its path, parsed document and a format version
 * byte in an immutable object. Callers go through TryOpenFile, which reads the file, checks the
 * root element's name and picks the version from it. The constructor is private, so every instance
 * has a recognized root.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace TalbeRia.Infrastructure
{
    public class TemplateFileInfo
    {
        public const byte TacFileVersion = (byte)1;
        public const byte BrarelioFileVersion = (byte)2;

        private readonly string _filename;
        private readonly byte _version;
        private readonly XDocument _document;

        public static readonly string[] AllowedExtensions = new string[]
        {
            Extensions.XmlTacEncryptedFile,
            Extensions.XmlTacFile
        };

        #region Ctor

        private TemplateFileInfo(string filename, byte version, XDocument document)
        {
            _filename = filename;
            _version = version;
            _document = document;
        }

        #endregion

        #region Public Properties

        public string FullName { get { return _filename; } }

        public byte Version { get { return _version; } }

        public XDocument Document { get { return _document; } }


        #endregion

        /// <summary>
        /// Opens the file
        /// </summary>
        public static bool TryOpenFile(string fileName, out TemplateFileInfo fileInfo)
        {
            return TryOpenFile(new FileInfo(fileName), out fileInfo);
        }

        /// <summary>
        /// Opens the file
        /// </summary>
        public static bool TryOpenFile(FileInfo file, out TemplateFileInfo fileInfo)
        {
            // Set first so every false return leaves the out value null.
            fileInfo = null;
            try
            {
                // Read-only access with shared reads leaves other readers unblocked, and the using
                // block closes the stream on every path.
                using (var fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true))
                {
                    var fullXml = XDocument.Load(fs);

                    // Only the local name is compared, so a namespace on the root does not change
                    // the match.
                    var rootName = fullXml.Root.Name.LocalName;
                    // Matching ignores case. A root named as the backward-compatibility template
                    // gets version 2 (Brarelio), and a Document root gets version 1 (Tac).
                    if (StringComparer.InvariantCultureIgnoreCase.Equals(rootName, TIE.TemplateRootNames.BackwardCompatibility))
                    {
                        fileInfo = new TemplateFileInfo(file.FullName, BrarelioFileVersion, fullXml);
                        return true;
                    }
                    else if (StringComparer.InvariantCultureIgnoreCase.Equals(rootName, TIE.TemplateRootNames.Document))
                    {
                        fileInfo = new TemplateFileInfo(file.FullName, TacFileVersion, fullXml);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached for an unrecognized root and for any exception swallowed above, such as a
            // missing file or malformed XML.
            return false;
        }
    }
}
