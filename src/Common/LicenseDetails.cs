/*
 * Gives the licence request's JSON shape: Json.NET writes each property under its own name, so
 * renaming a property changes the key the service receives.
 */
namespace Cyrenex.Apps.CamlBuilder.Common
{
    /// <summary>
    /// The licence request's JSON body, hence the lower-case names.
    /// </summary>
    public class LicenseDetails
    {
        public string name { get; set; }

        public string businessEmail { get; set; }

        public string companyName { get; set; }

        public string phoneNumber { get; set; }

        public string country { get; set; }

        public string registrationDate { get; set; }

        public string productGuid { get; set; }

        /// <summary>
        /// Serialized as a nested JSON object under the key additionalParameters.
        /// </summary>
        public additionalParameters additionalParameters { get; set; }
    }

    public class additionalParameters
    {
        public string iPAddress { get; set; }

        public string machineId { get; set; }

        public string macId { get; set; }

        public string domain { get; set; }

        /// <summary>
        /// Unlike its neighbours this name is capitalised, so its JSON key is MachineName.
        /// </summary>
        public string MachineName { get; set; }
    }
}
