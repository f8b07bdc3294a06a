/*
 * Wraps a string in a readable in-memory stream, written with StreamWriter's default UTF-8
 * encoding.
 */
using System.IO;

namespace TalbeRia.Controls.Utils
{
    public static class IOUtils
    {
        public static Stream ReadString(string content)
        {
            MemoryStream memoryStream = new MemoryStream();
            StreamWriter streamWriter = new StreamWriter(memoryStream);
            streamWriter.Write(content);
            streamWriter.Flush();
            // Rewinds so consumers read from the first byte.
            memoryStream.Position = 0L;
            return memoryStream;
        }
    }
}
