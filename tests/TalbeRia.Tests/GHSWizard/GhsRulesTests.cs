using System.Linq;
using TalbeRia.GHSWizard;
using TalbeRia.GHSWizard.Models;
using Xunit;

namespace TalbeRia.Tests.GHSWizard
{
    public class GhsRulesTests
    {
        [Fact]
        public void TokenizerKeepsDelimitersAsTokensAndSkipsEmptyText()
        {
            var tokens = new StringTokenizer("a, , b, ", ", ").GetTokens().ToArray();
            Assert.Equal(new[] { "a", ", ", ", ", "b", ", " }, tokens.Select(t => t.Text));
            Assert.Equal(new[] { false, true, true, false, true }, tokens.Select(t => t.IsDelimiter));

            Assert.Empty(new StringTokenizer("", ", ").GetTokens());
            Assert.Equal("no delimiter", new StringTokenizer("no delimiter", "[&]").GetTokens().Single().Text);
        }

        [Fact]
        public void CasNumberSplitsIntoSegmentsAndIsEmptyWhileOneIsMissing()
        {
            var cas = new CasNumber("67-64-1");
            Assert.Equal(new[] { "67", "64", "1" }, new[] { cas.Segment1, cas.Segment2, cas.Segment3 });
            Assert.False(cas.IsEmpty);
            Assert.Equal("67-64-1", cas.ToString());

            var partial = new CasNumber("50", "00", null);
            Assert.True(partial.IsEmpty);
            Assert.Equal("50-00", partial.ToString());
            Assert.True(new CasNumber().IsEmpty);
            Assert.Equal("", new CasNumber(string.Empty).ToString());
        }
    }
}
