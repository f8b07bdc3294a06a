/*
 * Holds a barcode entry: the name and symbology are fixed at construction, while text, type and
 * optimal size are set afterwards and start as null, null and a 0 by 0 size.
 */
using TalbeRia.Core.Diagrams;
using NounSharp;
using System;
using System.Windows;

namespace TalbeRia.App.EditModule.Models
{
    public class BarcodeInfo
    {
        private string _name;

        private string _symbology;

        private string _text;

        private string _type;

        private Size _optimalSize;

        public BarcodeInfo(string name, string symbology)
        {
            _name = name;
            _symbology = symbology;
        }

        public string Name => _name;

        public string Symbology => _symbology;

        public string Text { get => _text; set => _text = value; }
        public string Type { get => _type; set => _type = value; }
        public Size OptimalSize { get => _optimalSize; set => _optimalSize = value; }
    }
}
