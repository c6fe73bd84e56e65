// Stand-in for the SharePoint client object model (Microsoft.SharePoint.Client) together with the
// SharePoint server it talks to, neither of which can be had here. Only the members the program
// calls. It serves the sample site in SampleSite.xml: the web is chosen by the path of the site
// URL, so http://localhost/sites/demo reads the root web. Sign-in is not rebuilt: credentials are
// taken and not checked; the user name only tells which sample user is the current user.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Client
{
    public class ClientContext : IDisposable
    {
        private static XDocument sites;
        private readonly Uri url;

        public ClientContext(string webFullUrl)
        {
            this.url = new Uri(webFullUrl);
            var path = Uri.UnescapeDataString(this.url.AbsolutePath).TrimEnd('/');
            this.Web = new Web(this, Sites.Descendants("Web").FirstOrDefault(w => string.Equals((string)w.Attribute("Url"), path, StringComparison.OrdinalIgnoreCase)));
        }

        public ICredentials Credentials { get; set; }

        public Web Web { get; private set; }

        internal static XDocument Sites
        {
            get { return sites ?? (sites = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleSite.xml"))); }
        }

        /// <summary>
        /// The sample user whose login is the credentials' user name: what a UserID value stands for.
        /// </summary>
        internal string CurrentUserId
        {
            get
            {
                var credential = this.Credentials == null ? null : this.Credentials.GetCredential(this.url, "Basic");
                var user = Sites.Root.Elements("User").FirstOrDefault(u => credential != null && string.Equals((string)u.Attribute("Login"), credential.UserName, StringComparison.OrdinalIgnoreCase));
                return user == null ? "-1" : (string)user.Attribute("Id");
            }
        }

        public void Load<T>(T clientObject)
        {
        }

        /// <summary>
        /// Where the server would answer: a URL that names no web of the sample fails here.
        /// </summary>
        public void ExecuteQuery()
        {
            if (this.Web.Element == null)
            {
                throw new WebException(string.Format("The remote server returned an error: (404) Not Found. No site at {0}", this.url));
            }
        }

        public void Dispose()
        {
        }
    }

    public class SharePointOnlineCredentials : ICredentials
    {
        private readonly NetworkCredential credential;

        public SharePointOnlineCredentials(string username, SecureString password)
        {
            this.credential = new NetworkCredential(username, password);
        }

        public NetworkCredential GetCredential(Uri uri, string authType)
        {
            return this.credential;
        }
    }

    public class CamlQuery
    {
        public string ViewXml { get; set; }

        public string FolderServerRelativeUrl { get; set; }

        public bool DatesInUtc { get; set; }
    }

    public enum BaseType
    {
        Invalid = -1,
        GenericList = 0,
        DocumentLibrary = 1,
        Unused = 2
    }
}
