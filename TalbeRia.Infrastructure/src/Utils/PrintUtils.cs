/*
 * Builds a WPF PrintTicket for a custom page size by loading a fixed Print Schema XML template,
 * overwriting its media width and height, copy count and orientation option through XPath, and
 * parsing the result. Sizes arrive in inches and are written as integers in the schema's
 * micrometre units.
 */
using TalbeRia.Infrastructure.Model;
using System;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace TalbeRia.Infrastructure.Utils
{
    public static class PrintUtils
    {
        private static readonly decimal CentimetersPerInch = 2.54m;
        /// <summary>
        /// Parsed afresh on each call, so edits to one loaded document never carry over to the next
        /// ticket; the numbers and orientation inside are overwritten before use.
        /// </summary>
        private static readonly string PrintTicketTemplate = @"<?xml version=""1.0"" encoding=""utf-16""?>
<psf:PrintTicket xmlns:psf=""http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" version=""1"">
    <psf:Feature name=""ns0000:TacPrinterMediaSize"">
        <psf:Option name=""ns0000:CustomMedia"">
            <psf:ScoredProperty name=""ns0000:MediaSizeWidth"">
                <psf:Value xsi:type=""xsd:integer"">1000</psf:Value>
            </psf:ScoredProperty>
            <psf:ScoredProperty name=""ns0000:MediaSizeHeight"">
                <psf:Value xsi:type=""xsd:integer"">3000</psf:Value>
            </psf:ScoredProperty>
        </psf:Option>
    </psf:Feature>
    <psf:Feature name=""ns0000:TacPrinterCopyCount"">
        <psf:ParameterRef name=""ns0000:TacPrinterCopyCountPD"" />

    </psf:Feature>
         <psf:Feature name=""ns0000:PageOrientation"" >
         <psf:Option name=""ns0000:Portrait"" />
</psf:Feature>
    <psf:ParameterDef name=""ns0000:TacPrinterCopyCountPD"">
        <psf:Property name=""psf:Value"">

            <psf:Value xsi:type=""xsd:integer"">2</psf:Value>
        </psf:Property>
    </psf:ParameterDef>
</psf:PrintTicket>";

        public static PrintTicket CreateCustomSizeTicket(decimal width, decimal height, int copyCount, PageOrientation orientation)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(PrintTicketTemplate);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            // XPath needs both prefixes registered, but the attribute filters compare literal
            // ns0000: names, so the template's text must keep that exact prefix.
            nsmgr.AddNamespace("ns0000", "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords");
            nsmgr.AddNamespace("psf", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
            XmlElement psfPrintTicket = doc.DocumentElement;
            XmlNode XNValueWidth = psfPrintTicket.SelectSingleNode("//psf:ScoredProperty[@name='ns0000:MediaSizeWidth']/psf:Value", nsmgr);
            XmlNode XNValueHeight = psfPrintTicket.SelectSingleNode("//psf:ScoredProperty[@name='ns0000:MediaSizeHeight']/psf:Value", nsmgr);
            // Each query takes the first match; the template holds exactly one node for each, so
            // none of these come back null.
            XmlNode XNValueTPCCP = psfPrintTicket.SelectSingleNode("//psf:ParameterDef[@name='ns0000:TacPrinterCopyCountPD']//psf:Property[@name = 'psf:Value']//psf:Value", nsmgr);
            XmlNode XNOptionOrientation = psfPrintTicket.SelectSingleNode("//psf:Feature[@name='ns0000:PageOrientation']//psf:Option", nsmgr);
            // Inches go to centimetres, rounded to 0.01 cm, then are multiplied by 10000 for
            // micrometres; the width then gains 2500. For example, width 4 gives 10.16 cm, then
            // 101600, written as 104100, and height 6 gives 15.24 cm, written as 152400. Values
            // past the Int32 range make Convert.ToInt32 throw.
            XNValueWidth.InnerText = Convert.ToInt32(Math.Round(width * CentimetersPerInch, 2) * 10000 + 2500).ToString();
            XNValueHeight.InnerText = Convert.ToInt32(Math.Round(height * CentimetersPerInch, 2) * 10000).ToString();
            XNValueTPCCP.InnerText = copyCount.ToString();
            // The enum name becomes the option's keyword, e.g. Landscape gives ns0000:Landscape.
            XNOptionOrientation.Attributes["name"].Value = "ns0000:" + orientation.ToString();
            PrintTicket ticket = null;
            using (MemoryStream stream = new MemoryStream())
            {
                // The writer is flushed and the stream rewound before PrintTicket reads it, so the
                // ticket sees the whole document from its start.
                XmlWriter wtr = XmlWriter.Create(stream);
                doc.WriteTo(wtr);
                wtr.Flush();
                stream.Position = 0;
                ticket = new PrintTicket(stream);
            }

            return ticket;
        }
    }
}
