/*
 * Checks that HelpProvider finds every public static HelpTopic constant, plus two more topics,
 * whatever their case, each with a heading and content, and that it returns null for an unknown
 * topic.
 */
using System.Linq;
using System.Reflection;
using TalbeRia.Infrastructure.Help;
using TalbeRia.Shared;
using Xunit;

namespace TalbeRia.Tests.Infrastructure
{
    public class HelpTests
    {
        [Fact]
        public void EveryHelpTopicIsFoundWhateverItsCaseAndAnUnknownTopicIsNot()
        {
            var topics = typeof(HelpTopic).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (string)f.GetValue(null))
                .Concat(new[] { HelpLinks.WIZARDS_VIEW, "data-source-selection" });
            foreach (var topic in topics)
            {
                // The topic is asked for in upper case, yet the content must report the original
                // spelling.
                var content = HelpProvider.Instance.GetContent(topic.ToUpperInvariant());
                Assert.Equal(topic, content.Topic);
                Assert.False(string.IsNullOrEmpty(content.Heading));
                Assert.False(string.IsNullOrEmpty(content.Content));
            }

            Assert.Null(HelpProvider.Instance.GetContent("no-such-topic"));
        }
    }
}
