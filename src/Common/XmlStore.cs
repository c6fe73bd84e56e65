using System;
using System.IO;
using System.Xml.Serialization;

namespace Cyrenex.Apps.CamlBuilder.Common
{
    /// <summary>
    /// Keeps an object as an XML file in the user's local application data, in the folder the
    /// log files go to.
    /// </summary>
    internal static class XmlStore
    {
        public static string PathOf(string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Cyrenex", fileName);
        }

        /// <summary>
        /// The object in the file, or null when there is no file.
        /// </summary>
        public static T Read<T>(string path) where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }

            using (var stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public static void Write<T>(string path, T value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }
        }
    }
}
