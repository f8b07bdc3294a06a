/*
 * Extension helpers for ADO.NET: one adds a typed, named parameter to a command, and the rest read
 * a column of the current row from a DbDataReader. The nullable getters return the caller's
 * default when the column is DBNull and the typed value otherwise. GetImage reads the column
 * through GetBlob into a memory stream and decodes it with Splat into a platform image.
 */
using System;
using System.Data;
using System.Data.Common;
using TalbeRia.Shared;
using System.Windows.Media;
using System.IO;
using System.Drawing;
using TalbeRia.Controls;
using Splat;

namespace TalbeRia.Infrastructure.Utils
{
    public static class DbUtils
    {
        /// <summary>
        /// Returns the added parameter so the caller can set its Value; the name is used exactly as
        /// given, with no prefix added.
        /// </summary>
        public static DbParameter AddParameter(this DbCommand command, string name, DbType type)
        {
            DbParameter param = command.CreateParameter();
            param.DbType = type;
            param.ParameterName = name;
            command.Parameters.Add(param);
            return param;
        }

        public static ImageSource GetImage(this DbDataReader reader, int ordinal)
        {
            ImageSource image = null;
            // GetBlob yields null for DBNull, and a using block on null skips disposal; otherwise
            // the stream is disposed once decoding ends.
            using (Stream blob = reader.GetBlob(ordinal))
            {
                if (blob != null)
                {
                    var getTask = BitmapLoader.Current.Load(blob, null, null);
                    // Blocks until decoding finishes, so a failed load surfaces here as an
                    // AggregateException from Wait.
                    getTask.Wait();
                    IBitmap bitmap = getTask.Result;
                    image = bitmap?.ToNative();
                }
            }
            return image;
        }

        public static MemoryStream GetBlob(this DbDataReader reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal))
            {
                return null;
            }
            // The writer is left undisposed because disposing a BinaryWriter would also close ms,
            // which the caller receives and owns.
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            const int Length = 100;
            Byte[] buffer = new Byte[Length];
            long bytesRead;
            uint streamIndex = 0;
            // A chunk shorter than 100 bytes ends the loop. For example, a 250-byte blob is read
            // as 100 bytes at offset 0, 100 at 100, then 50 at 200, while a 200-byte blob ends
            // with a 0-byte read that writes nothing.
            bytesRead = reader.GetBytes(ordinal, streamIndex, buffer, 0, Length);
            // read the bytes from a coloumn of the result set
            while (bytesRead == Length)
            {
                bw.Write(buffer);
                streamIndex += Length;
                bytesRead = reader.GetBytes(ordinal, streamIndex, buffer, 0, Length);
                // read the next segment of the image blob
            }
            // for the last segment the length is less than 100
            if (bytesRead > 0)
            {
                bw.Write(buffer, 0, (int)bytesRead);
            }
            bw.Flush();
            // Rewinds so the caller reads from the first byte.
            ms.Position = 0;
            return ms;
        }

        public static System.Windows.Media.Color? GetColorOrDefault(this DbDataReader reader, int ordinal, System.Windows.Media.Color? defaultValue = null)
        {
            // The column holds a 32-bit ARGB integer; for example, -65536 (0xFFFF0000) gives alpha
            // 255, red 255, green 0, blue 0, which is then converted to a WPF color.
            return reader.IsDBNull(ordinal) ? defaultValue : System.Drawing.Color.FromArgb(reader.GetInt32(ordinal)).ToNative();
        }

        public static double? GetDoubleOrDefault(this DbDataReader reader, int ordinal, double? defaultValue = null)
        {
            return reader.IsDBNull(ordinal) ? defaultValue : reader.GetDouble(ordinal);
        }

        public static float? GetFloatOrDefault(this DbDataReader reader, int ordinal, float? defaultValue = null)
        {
            return reader.IsDBNull(ordinal) ? defaultValue : reader.GetFloat(ordinal);
        }

        public static int? GetInt32OrDefault(this DbDataReader reader, int ordinal, int? defaultValue = null)
        {
            return reader.IsDBNull(ordinal) ? defaultValue : reader.GetInt32(ordinal);
        }

        public static decimal? GetDecimalOrDefault(this DbDataReader reader, int ordinal, decimal? defaultValue = null)
        {
            return reader.IsDBNull(ordinal) ? defaultValue : reader.GetDecimal(ordinal);
        }

        public static string GetStringOrDefault(this DbDataReader reader, int ordinal, string defaultValue = null)
        {
            return reader.IsDBNull(ordinal) ? defaultValue : reader.GetString(ordinal);
        }
    }
}
