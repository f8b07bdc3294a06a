using System;
using System.IO;
using System.Linq;
using IQToolkit.Data;
using IQToolkit.Data.Common;
using IQToolkit.Data.Mapping;
using IQToolkit.Data.SQLite;
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Models;
using Xunit;

namespace TalbeRia.Tests.GHSWizard
{
    public class GhsDataTests
    {
        /// <summary>
        /// The shipped GHS.db, mapped as GhsWizardModule maps it, without the placeholder password
        /// (System.Data.SQLite takes any password as an encrypted database).
        /// </summary>
        internal static GhsDb OpenGhsDb()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "GHS.db");
            Assert.True(File.Exists(path), path);
            var connectionString = @"Provider=IQToolkit.Data.SQLite;connection string=""Data Source=" + path + @";Version=3;Synchronous=Full""";
            return new GhsDb(DbEntityProvider.From(typeof(SQLiteQueryProvider), connectionString, new AttributeMapping(typeof(GhsDb)), QueryPolicy.Default));
        }

        [Fact]
        public void EveryPlaceholderStatementIsFilledByTheStockTextsOfItsProducts()
        {
            var db = OpenGhsDb();
            var texts = db.PrecautionaryStatementTexts.ToArray()
                .Select(t => new PrecautionaryStatementText(t.Id, t.PrecautionaryStatementID, t.LanguageId, t.Text))
                .ToDictionary(t => t.PrecautionaryStatementID);

            foreach (var statement in db.PrecautionaryStatements.ToArray())
                Assert.Equal(statement.NeedsAdditionalText, texts[statement.Id].BlankSpacesCount > 0);

            var needing = db.PrecautionaryStatements.Where(p => p.NeedsAdditionalText).ToArray().Select(p => p.Id).ToArray();
            Assert.NotEmpty(needing);
            foreach (var link in db.ProductPrecautionaryStatements.ToArray().Where(l => needing.Contains(l.PrecautionaryStatementID)))
            {
                var filled = db.ProductPrecautionaryStatementTexts
                    .Where(t => t.ProductID == link.ProductID && t.PrecautionaryStatementID == link.PrecautionaryStatementID).ToArray();
                Assert.Equal(texts[link.PrecautionaryStatementID].BlankSpacesCount, filled.Length);
                Assert.Equal(Enumerable.Range(0, filled.Length), filled.Select(t => t.PlaceholderIndex).OrderBy(i => i));
            }
        }
    }
}
