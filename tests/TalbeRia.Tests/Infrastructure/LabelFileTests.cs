/*
 * Checks that TemplateFileInfo.TryOpenFile tells a saved label and an older label by their XML
 * root, refuses any other root, broken XML and a missing file, and accepts the ".label" extension
 * in any case. Also writes a database symbol into an XML element and reads it back through the
 * same SymbolFactory.
 */
using System;
using System.IO;
using System.Xml.Linq;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Model;
using Xunit;

namespace TalbeRia.Tests.Infrastructure
{
    public class LabelFileTests
    {
        [Fact]
        public void ALabelFileIsKnownByItsRootAndAnythingElseIsRefused()
        {
            // A fresh temporary folder holds the test files and is deleted in the finally block
            // even when an assert fails.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                // The root the label writer (XmlSerializationContext) gives a saved label.
                var saved = Path.Combine(folder, "saved" + TalbeRia.Infrastructure.Extensions.XmlTacEncryptedFile);
                // Only the root element of a new serialization context is saved, with the
                // encrypted label extension.
                new XDocument(new XmlSerializationContext(null, null).Root).Save(saved);
                var old = Path.Combine(folder, "old" + TalbeRia.Infrastructure.Extensions.XmlTacFile);
                File.WriteAllText(old, "<Document />");
                var other = Path.Combine(folder, "other.label");
                File.WriteAllText(other, "<Something />");
                var broken = Path.Combine(folder, "broken.label");
                // The root is never closed, so the file is not well-formed XML.
                File.WriteAllText(broken, "<StudioGraph>");

                Assert.True(TemplateFileInfo.TryOpenFile(saved, out var info));
                Assert.Equal(TemplateFileInfo.BrarelioFileVersion, info.Version);
                Assert.True(TemplateFileInfo.TryOpenFile(old, out info));
                Assert.Equal(TemplateFileInfo.TacFileVersion, info.Version);
                // Each refused file yields false and leaves info null.
                foreach (var refused in new[] { other, broken, Path.Combine(folder, "missing.label") })
                {
                    Assert.False(TemplateFileInfo.TryOpenFile(refused, out info));
                    Assert.Null(info);
                }

                Assert.Contains(".LABEL", TemplateFileInfo.AllowedExtensions, StringComparer.InvariantCultureIgnoreCase);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ADatabaseSymbolIsReadBackFromWhatItWrites()
        {
            var factory = new SymbolFactory(null);
            var element = new XElement("Symbol");
            // The symbol's id 7 goes into the element and is read back by a second
            // XmlSerializationInfo sharing the same factory.
            new XmlSerializationInfo(null, factory, element).AddContent(DatabaseSymbolInfo.FromDatabase(7, "GHS02", "GHS", "<svg/>"));

            var symbol = new XmlSerializationInfo(null, factory, element).GetSymbol();

            Assert.Equal(7, Assert.IsType<DatabaseSymbolInfo>(symbol).Id);
            // The identifier of a database symbol is "@" followed by its id.
            Assert.Equal("@7", symbol.Identifier);
            // This factory cannot build a symbol from a name alone and throws
            // NotSupportedException.
            Assert.Throws<NotSupportedException>(() => factory.CreateSymbol("GHS02"));
        }
    }
}
