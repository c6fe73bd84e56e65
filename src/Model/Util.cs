using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Cyrenex.Apps.CamlBuilder.Model
{
    public static class Util
    {
        private const string TdcPassphrase = "Cyrenex.Apps.CamlBuilder";

        /// <summary>
        /// Indents the XML, one element a line with "\n" line breaks. Text that is not XML (a
        /// value holding "&lt;", say) is given back as it is.
        /// </summary>
        public static string FormatXml(string xml)
        {
            try
            {
                var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true, NewLineChars = "\n" };
                var text = new StringBuilder();
                using (var writer = XmlWriter.Create(text, settings))
                {
                    XElement.Parse(xml).Save(writer);
                }

                return text.ToString();
            }
            catch (XmlException)
            {
                return xml;
            }
        }

        /// <summary>
        /// Writes the text to a file of that name in the temporary folder and opens it with the
        /// default program.
        /// </summary>
        public static void OpenFile(string text, string extension, string name)
        {
            var path = Path.Combine(Path.GetTempPath(), name + "." + extension);
            File.WriteAllText(path, text);
            Process.Start(path);
        }

        /// <summary>
        /// Triple DES encryption of the text, as Base64.
        /// </summary>
        public static string EncryptTDC(string text)
        {
            using (var tdes = CreateTdc())
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(tdes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// Reverses EncryptTDC. Nothing, or text it did not make, gives an empty string.
        /// </summary>
        public static string DecryptTDC(string text)
        {
            try
            {
                using (var tdes = CreateTdc())
                {
                    var bytes = Convert.FromBase64String(text ?? string.Empty);
                    return Encoding.UTF8.GetString(tdes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
            {
                return string.Empty;
            }
        }

        private static TripleDES CreateTdc()
        {
            var tdes = TripleDES.Create();
            using (var md5 = MD5.Create())
            {
                tdes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(TdcPassphrase));
            }

            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;
            return tdes;
        }
    }
}
