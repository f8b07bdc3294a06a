/*
 * A plain data holder pairing a help topic with its heading and content text.
 */
namespace TalbeRia.Infrastructure.Model
{
    public class HelpContent
    {
        public string Topic { get; set; }

        public string Heading { get; set; }

        public string Content { get; set; }
    }
}
