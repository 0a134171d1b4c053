using Newtonsoft.Json;
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Mireno.Common
{
    /// <summary>
    /// Helpers shared by the data layers: reply deserialization, stable ids and date format.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Reads an XML reply with XmlSerializer and any other text as JSON.
        /// </summary>
        public static T Deserialize<T>(string text)
        {
            if (text.TrimStart().StartsWith("<"))
            {
                using (var reader = new StringReader(text))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            return JsonConvert.DeserializeObject<T>(text);
        }

        /// <summary>
        /// The same text always gives the same Guid (the MD5 hash of its UTF-8 bytes).
        /// </summary>
        public static Guid GetGuid(string text)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
            }
        }

        /// <summary>
        /// Rewrites a catalogue date as yyyy-MM-ddTHH:mm:ss; text that is no date is returned as it is.
        /// </summary>
        public static string DataFormatForHybrisfrmNg(string date)
        {
            DateTime parsed;
            if (DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
            {
                return parsed.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            }
            return date;
        }
    }
}
