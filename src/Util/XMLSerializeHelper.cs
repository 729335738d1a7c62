/*
 * Converts objects to XML with XmlSerializer and back, working with in-memory UTF-8 strings or
 * writing straight to a file.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Diagnostics;

namespace Updater.Util
{
    public static class XMLSerializeHelper
    {
        /// <summary>
        /// 反序列化 XML
        /// </summary>
        public static T XmlDeserializeFromString<T>(string content)
            where T : class
        {
            // Null or empty input returns null, the same result as a parse failure below.
            if (string.IsNullOrEmpty(content)) return null;
            using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(content)))
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(T));
                    return (T)xs.Deserialize(ms);
                }
                catch (Exception ex)
                {
                    // Any deserialization error is only traced and turned into null, so callers
                    // cannot tell bad XML from empty input.
                    Trace.WriteLine("XML序列化失败" + ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 序列化成XML
        /// </summary>
        public static void XmlSerilizeToFile(object objectToSerialize, string fileName)
        {
            FileStream fs = null;
            // The parent directory of the target file is created first, so a path into a folder
            // that does not exist yet still works.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            // FileMode.Create overwrites any existing file.
            fs = new FileStream(fileName, FileMode.Create);

            using (fs)
            {
                XmlSerializer xs = new XmlSerializer(objectToSerialize.GetType());
                xs.Serialize(fs, objectToSerialize);
                fs.Close();
            }
        }
        /// <summary>
        /// 序列化成XML
        /// </summary>
        public static string XmlSerilize(object objectToSerialize)
        {
            byte[] sByte;
            using (MemoryStream ms = new MemoryStream())
            {
                XmlSerializer xs = new XmlSerializer(objectToSerialize.GetType());
                xs.Serialize(ms, objectToSerialize);
                sByte = ms.ToArray();
                // The serializer's bytes are decoded as UTF-8, matching the encoding
                // XmlDeserializeFromString uses to read strings back.
                return System.Text.Encoding.UTF8.GetString(sByte);
            }
        }
    }
}
