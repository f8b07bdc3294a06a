/*
 * Rebuilds list items from stored timestamps for the persistence service. The timestamp's own
 * Type, or the category name when Type is null, picks a builder from a fixed table. Barcode and
 * image entries become ImageInfo, text entries become SymbolInfo made by deserializing the stored
 * item into a new symbol, and a key with no builder gives null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using TalbeRia.App.Model;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.App.EditModule.Models;
using Prism.Regions;
using System.Windows;

namespace TalbeRia.App.EditModule
{
    public class TimestampItemFactory : ITimestampItemFactory
    {
        private readonly ISymbolFactory _symbolFactory;

        private readonly Dictionary<string, Func<ItemTimestamp, ITimestampItem>> _factories;

        public TimestampItemFactory(ISymbolFactory symbolFactory)
        {
            _symbolFactory = symbolFactory;
            _factories = new Dictionary<string, Func<ItemTimestamp, ITimestampItem>>
            {
                [LabelConsts.Barcode] = timestamp => new ImageInfo(timestamp),
                [LabelConsts.Image] = timestamp => new ImageInfo(timestamp),
                [LabelConsts.FormattedText] = BuildSymbolInfo,
                [LabelConsts.PlainText] = BuildSymbolInfo
            };
        }

        public ITimestampItem Create(ItemTimestamp timestamp, string category)
        {
            string factoryKey = timestamp.Type ?? category;

            if (!_factories.TryGetValue(factoryKey, out Func<ItemTimestamp, ITimestampItem> factory))
                return null;

            return factory(timestamp);
        }

        private SymbolInfo BuildSymbolInfo(ItemTimestamp c)
        {
            var symbol = _symbolFactory.CreateSymbol(c.Item);
            var info = SerializationHelper.CreateSerializationInfo(c.Item);
            ((ISerializable)symbol).Deserialize(info);

            // Formatted and plain text entries both come back tagged as plain text.
            return new SymbolInfo(symbol, LabelConsts.PlainText, c);
        }

    }
}
