/*
 * Reads and writes the single registration record as XML in a fixed file under local application
 * data, through XmlStore.
 */
using Cyrenex.Apps.CamlBuilder.Forms;

namespace Cyrenex.Apps.CamlBuilder.Common
{
    /// <summary>
    /// The saved registration; no file means not registered.
    /// </summary>
    public static class RegistrationHub
    {
        static RegistrationHub()
        {
            FilePath = XmlStore.PathOf("CamlBuilder.Registration.xml");
        }

        public static string FilePath { get; set; }

        public static T GetRegistrationFromXml<T>() where T : class
        {
            // Null when the file is absent; T must be Registration to read back what
            // SaveRegistrationToXML writes.
            return XmlStore.Read<T>(FilePath);
        }

        public static void SaveRegistrationToXML(Registration registration)
        {
            XmlStore.Write(FilePath, registration);
        }
    }
}
