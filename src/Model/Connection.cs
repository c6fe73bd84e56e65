using System;

namespace Cyrenex.Apps.CamlBuilder.Model
{
    /// <summary>
    /// A saved site connection and the sign-in it uses.
    /// </summary>
    public class Connection
    {
        public string SiteUrl { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public SharePointEnvironment SharePointEnvironment { get; set; }

        /// <summary>
        /// The scheme and host of SiteUrl, which server-relative URLs are joined to.
        /// </summary>
        public string RootSiteUrl
        {
            get { return new Uri(this.SiteUrl).GetLeftPart(UriPartial.Authority); }
        }

        public void ShallowCopy(Connection con)
        {
            this.SiteUrl = con.SiteUrl;
            this.UserName = con.UserName;
            this.Password = con.Password;
            this.SharePointEnvironment = con.SharePointEnvironment;
        }
    }
}
