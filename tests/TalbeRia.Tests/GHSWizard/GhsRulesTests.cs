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
        public void CasNumberIsEmptyWhileOneSegmentIsMissing()
        {
            Assert.False(new CasNumber("67-64-1").IsEmpty);
            Assert.True(new CasNumber("50", "00", null).IsEmpty);
            Assert.True(new CasNumber().IsEmpty);
        }
    }
}
