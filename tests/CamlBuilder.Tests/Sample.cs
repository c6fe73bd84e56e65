using System.Linq;
using Microsoft.SharePoint.Client;
using Xunit;

using Cyrenex.Apps.CamlBuilder.Model;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cyrenex.Apps.CamlBuilder.Tests
{
    /// <summary>
    /// The sample site the SharePoint stand-in serves, read through SPHelper.
    /// </summary>
    internal static class Sample
    {
        public static readonly Connection Demo = new Connection
        {
            SiteUrl = "http://localhost/sites/demo",
            UserName = "admin",
            SharePointEnvironment = SharePointEnvironment.SharePointOnPremise
        };

        public static Field Field(string list, string internalName)
        {
            return new SPHelper(Demo).GetFields(list).Single(f => f.InternalName == internalName);
        }

        /// <summary>
        /// A query on a list of the sample site, as the tree sets it when the list is chosen.
        /// </summary>
        public static Query QueryOn(string list)
        {
            var query = new Query();
            query.SelectedList = new TreeNode { Name = list, SiteUrl = Demo.SiteUrl };
            query.ListName = list;
            query.AllFields = new SPHelper(Demo).GetFields(list);
            return query;
        }
    }
}
