using System.Configuration;
using System.Net;
using Newtonsoft.Json;

namespace Cyrenex.Apps.CamlBuilder.Common
{
    /// <summary>
    /// Sends the licence request to the licence service named in App.config (LicenseServiceUrl).
    /// </summary>
    public class LicensingService
    {
        /// <summary>
        /// Posts the details as JSON. True when the service accepts them, false when it answers
        /// with a refusal; a service that cannot be reached throws.
        /// </summary>
        public bool PostRegistrationRequest(LicenseDetails details)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                try
                {
                    client.UploadString(ConfigurationManager.AppSettings["LicenseServiceUrl"], JsonConvert.SerializeObject(details));
                    return true;
                }
                catch (WebException e) when (e.Response is HttpWebResponse)
                {
                    return false;
                }
            }
        }
    }
}
