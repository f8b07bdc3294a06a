/*
 * Checks the data shipped with the GHS wizard. In GHS.db, precautionary statements flagged as
 * needing extra text must have blanks, and each product must fill every blank once. Against the
 * TalbeRiaLibrary.v2.db catalogue, pictograms, supply templates and template field links must line
 * up. Both databases are opened through IQToolkit's SQLite provider with attribute mapping, and
 * their tables are mostly materialized with ToArray before filtering.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using IQToolkit.Data;
using IQToolkit.Data.Common;
using IQToolkit.Data.Mapping;
using IQToolkit.Data.SQLite;
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Models;
using TalbeRia.GHSWizard.Services;
using TalbeRia.Infrastructure.DataAccess;
using Xunit;

namespace TalbeRia.Tests.GHSWizard
{
    public class GhsDataTests
    {
        /// <summary>
        /// The shipped GHS.db, mapped as GhsWizardModule maps it.
        /// </summary>
        internal static GhsDb OpenGhsDb()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "GHS.db");
            // The path is the failure message, so a missing database file is named in the result.
            Assert.True(File.Exists(path), path);
            var connectionString = @"Provider=IQToolkit.Data.SQLite;connection string=""Data Source=" + path + @";Version=3;Synchronous=Full""";
            return new GhsDb(DbEntityProvider.From(typeof(SQLiteQueryProvider), connectionString, new AttributeMapping(typeof(GhsDb)), QueryPolicy.Default));
        }

        [Fact]
        public void EveryPlaceholderStatementIsFilledByTheStockTextsOfItsProducts()
        {
            var db = OpenGhsDb();
            // ToDictionary keyed by statement ID throws on a duplicate, so each statement must
            // have exactly one text row.
            var texts = db.PrecautionaryStatementTexts.ToArray()
                .Select(t => new PrecautionaryStatementText(t.Id, t.PrecautionaryStatementID, t.LanguageId, t.Text))
                .ToDictionary(t => t.PrecautionaryStatementID);

            // A statement's flag must agree with whether its text has blanks, and a statement with
            // no text throws from the dictionary lookup.
            foreach (var statement in db.PrecautionaryStatements.ToArray())
                Assert.Equal(statement.NeedsAdditionalText, texts[statement.Id].BlankSpacesCount > 0);

            var needing = db.PrecautionaryStatements.Where(p => p.NeedsAdditionalText).ToArray().Select(p => p.Id).ToArray();
            Assert.NotEmpty(needing);
            foreach (var link in db.ProductPrecautionaryStatements.ToArray().Where(l => needing.Contains(l.PrecautionaryStatementID)))
            {
                var filled = db.ProductPrecautionaryStatementTexts
                    .Where(t => t.ProductID == link.ProductID && t.PrecautionaryStatementID == link.PrecautionaryStatementID).ToArray();
                // For example, a statement text with two blanks needs two product texts with
                // placeholder indexes 0 and 1, with no gaps or repeats.
                Assert.Equal(texts[link.PrecautionaryStatementID].BlankSpacesCount, filled.Length);
                Assert.Equal(Enumerable.Range(0, filled.Length), filled.Select(t => t.PlaceholderIndex).OrderBy(i => i));
            }
        }

        [Fact]
        public void GhsSuppliesPictogramsAndTemplateMatchTheCatalogue()
        {
            var db = OpenGhsDb();
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TalbeRiaLibrary", "Application", "TalbeRiaLibrary.v2.db");
            var catalogue = new TalbeRiaDb(DbEntityProvider.From(typeof(SQLiteQueryProvider), "Data Source=" + path + ";", new AttributeMapping(typeof(TalbeRiaDb)), QueryPolicy.Default));
            var symbols = catalogue.Symbols.ToArray().ToDictionary(s => s.Id, s => s.Name);
            Assert.All(db.Pictograms.ToArray(), p => Assert.Matches("^GHS0[1-9]$", symbols[p.SymbolId]));

            var options = catalogue.SupplyOptions.ToArray().ToDictionary(o => o.Id, o => o.Name);
            var orientations = catalogue.SupplyOrientations.ToArray().Select(o => o.Id).ToArray();
            var templates = db.GhsTemplates.ToArray().ToDictionary(t => t.Id, t => XDocument.Parse(t.Template).Root);
            foreach (var row in db.GhsSupplyTemplates.ToArray())
            {
                // Single requires each SKU in the template table to match exactly one supply.
                var supply = catalogue.Supply.Where(s => s.SKU == row.SupplySKU).ToArray().Single();
                Assert.Contains(row.SupplyOrientationId, orientations);
                // The slots of the supply (its option names the die-cut diamonds) have centres.
                var diamonds = Regex.Match(options[supply.OptionID.Value], " ([0-9]*) Raute(n)*$");
                var slots = diamonds.Success ? int.Parse(diamonds.Groups[1].Value) : row.TemplateDiamondCount.Value;
                var centres = new[] { row.Pictogram1Center, row.Pictogram2Center, row.Pictogram3Center, row.Pictogram4Center, row.Pictogram5Center };
                Assert.True(centres.Take(slots).All(c => c != null) && row.PictogramSize > 0, row.SupplySKU);

                var template = templates[row.TemplateId];
                // The template root's Ribbon attribute must name a ribbon in the catalogue.
                Assert.NotNull(catalogue.Ribbon.GetById(template.Attribute("Ribbon").Value));
                // Field links are attribute values starting with %, taken from every element below
                // the root, and each LabelLinker field must appear among them.
                var linked = template.Descendants().SelectMany(e => e.Attributes()).Select(a => a.Value).Where(v => v.StartsWith("%")).ToArray();
                Assert.All(new[] { LabelLinker.NameFieldId, LabelLinker.ProductIdFieldId, LabelLinker.SignalWordFieldId, LabelLinker.CASNumberFieldId,
                    LabelLinker.HazardStatementsFieldId, LabelLinker.PrecautionaryStatementsFieldId, LabelLinker.SupplierNameFieldId,
                    LabelLinker.SupplierPhoneFieldId, LabelLinker.SupplierAddressFieldId }, id => Assert.Contains("%" + id, linked));
            }
        }
    }
}
