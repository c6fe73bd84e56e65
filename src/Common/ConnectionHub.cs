/*
 * Stores the saved connections as one XML list in a fixed file under local application data,
 * through XmlStore.
 */
using System.Collections.Generic;
using System.Linq;

namespace Cyrenex.Apps.CamlBuilder.Common
{
    /// <summary>
    /// The site manager's saved connections.
    /// </summary>
    public static class ConnectionHub
    {
        static ConnectionHub()
        {
            FilePath = XmlStore.PathOf("CamlBuilder.Connections.xml");
        }

        public static string FilePath { get; set; }

        public static List<T> GetConnectionsFromXml<T>()
        {
            // A missing file reads as an empty list, never null.
            return XmlStore.Read<List<T>>(FilePath) ?? new List<T>();
        }

        public static void SaveConnectionsToXml<T>(IEnumerable<T> connections)
        {
            // Writes a list snapshot that replaces the whole file.
            XmlStore.Write(FilePath, connections.ToList());
        }
    }
}
