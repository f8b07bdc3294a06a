/*
 * Checks rules of the GHS wizard's models and helpers that need no label: how the tokenizer splits
 * text into delimiter and text tokens, when a CAS number counts as empty, that a pictogram shared
 * by two hazard categories of a product is listed once, and how a precautionary statement fills
 * its blanks from a localization provider. Only the pictogram test opens the shipped GHS database
 * through GhsWizardTestContainer; the other tests build their models in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalbeRia.GHSWizard;
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Models;
using Xunit;

namespace TalbeRia.Tests.GHSWizard
{
    public class GhsRulesTests
    {
        [Fact]
        public void TokenizerKeepsDelimitersAsTokensAndSkipsEmptyText()
        {
            // Traced for "a, , b, ": the delimiter ", " follows "a", the empty text between two
            // delimiters gives no token, then "b" and the last ", " follow, and the empty end is
            // dropped, so five tokens result.
            var tokens = new StringTokenizer("a, , b, ", ", ").GetTokens().ToArray();
            Assert.Equal(new[] { "a", ", ", ", ", "b", ", " }, tokens.Select(t => t.Text));
            Assert.Equal(new[] { false, true, true, false, true }, tokens.Select(t => t.IsDelimiter));

            // Empty input yields no tokens at all, and a text without the delimiter comes back
            // whole as a single token.
            Assert.Empty(new StringTokenizer("", ", ").GetTokens());
            Assert.Equal("no delimiter", new StringTokenizer("no delimiter", "[&]").GetTokens().Single().Text);
        }

        [Fact]
        public void CasNumberIsEmptyWhileOneSegmentIsMissing()
        {
            Assert.False(new CasNumber("67-64-1").IsEmpty);
            // A null third segment is enough to make the number empty, and so is the parameterless
            // constructor.
            Assert.True(new CasNumber("50", "00", null).IsEmpty);
            Assert.True(new CasNumber().IsEmpty);
        }

        [Fact]
        public void APictogramOfAHealthAndAPhysicalCategoryIsShownOnce()
        {
            using (var ghs = new GhsWizardTestContainer())
            {
                // Category 5 of the shipped database must carry exactly one pictogram, or Single
                // throws.
                var skinCorrosion = ghs.Repository.GetHazardCategories().Result.Single(c => c.ID == 5);
                // An in-memory physical category with id 99 is given the very same pictogram
                // object.
                var corrosiveToMetals = new HazardCategory(99) { HazardClass = new HazardClass(99, "Met. Corr."), HazardStatement = new HazardStatement(99, "H290") };
                corrosiveToMetals.Pictograms.Add(skinCorrosion.Pictograms.Single());
                var product = Product.CreateNew();
                product.HazardCategories.AddRange(new[] { skinCorrosion, corrosiveToMetals });
                // Although both categories carry it, the product lists GHS05 only once.
                Assert.Equal(new[] { "GHS05" }, product.Pictograms.Select(p => p.Symbol.Name));
            }
        }

        /// <summary>
        /// English texts of a statement with two blanks, of which the product fills the first.
        /// </summary>
        private sealed class TwoBlankTexts : IGhsLocalizationProvider
        {
            /// <summary>
            /// English text has two "&lt;!&gt;" blanks; any other language returns a faulted task
            /// holding a KeyNotFoundException.
            /// </summary>
            public Task<PrecautionaryStatementText> GetLocalizedContent(Language language, PrecautionaryStatement statement) => language.Code == "EN"
                ? Task.FromResult(new PrecautionaryStatementText(1, statement.PrecautionaryStatementID, language.Id, "Store in <!>. Store at <!>."))
                : Task.FromException<PrecautionaryStatementText>(new KeyNotFoundException());

            /// <summary>
            /// One additional text, "a dry place", is supplied for the statement's product.
            /// </summary>
            public Task<IEnumerable<AdditionalPrecautionaryStatementText>> GetLocalizedContent(Language language, ProductPrecautionaryStatement statement) =>
                Task.FromResult<IEnumerable<AdditionalPrecautionaryStatementText>>(new[] { new AdditionalPrecautionaryStatementText(statement.PrecautionaryStatement.PrecautionaryStatementID, null, statement.Product.ID, "a dry place", 0) });

            /// <summary>
            /// The remaining kinds of text throw, so the test fails if the statement asks for any
            /// of them.
            /// </summary>
            public Task<HazardStatementText> GetLocalizedContent(Language language, HazardStatement hazardStatement) => throw new NotSupportedException();
            public Task<HazardClassText> GetLocalizedContent(Language language, HazardClass hazardClass) => throw new NotSupportedException();
            public Task<HazardCategoryText> GetLocalizedContent(Language language, HazardCategory hazardCategory) => throw new NotSupportedException();
            public Task<SignalWordText> GetLocalizedContent(Language language, SignalWord signalWord) => throw new NotSupportedException();
        }

        [Fact]
        public void AStatementKeepsTheBlanksItHasNoTextForAndFailsWhenItsTextCannotBeLoaded()
        {
            var texts = new TwoBlankTexts();
            // Both the product statement and its PrecautionaryStatement are given the provider.
            var statement = new ProductPrecautionaryStatement(Product.CreateNew(), new PrecautionaryStatement(1, "P402+P403", true) { LocalizationProvider = texts }) { LocalizationProvider = texts };
            statement.SetCurrentLanguage(new Language(1, "EN", "English")).Wait();
            // The first blank takes the additional text; the second has none and stays "<!>",
            // which is why NeedsAdditionalText holds.
            Assert.Equal("Store in a dry place. Store at <!>.", statement.FullPrecautionaryStatementText);
            Assert.True(statement.NeedsAdditionalText);

            // Wait wraps the provider's fault in an AggregateException, and GetBaseException
            // unwraps it to the KeyNotFoundException.
            var error = Assert.Throws<AggregateException>(() => statement.SetCurrentLanguage(new Language(2, "DE", "Deutsch")).Wait());
            Assert.IsType<KeyNotFoundException>(error.GetBaseException());
        }
    }
}
