/*
 * Opens a client context on the connection's site for each call and signs in with credentials
 * chosen by the connection's environment. It then reads the site's subsites, its lists, a list's
 * fields or the items a Query returns. Each public method loads one thing, runs a single
 * ExecuteQuery and disposes the context before the caller gets the result.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Net;
using System.Security;
using Microsoft.SharePoint.Client;

namespace Cyrenex.Apps.CamlBuilder.Model
{
    /// <summary>
    /// Reads the connection's site through the SharePoint client object model, signing in as the
    /// connection's environment says.
    /// </summary>
    public class SPHelper
    {
        private readonly Connection connection;

        /// <summary>
        /// Takes the Connection object that App.Connection refers to when the helper is made; a
        /// later reassignment of App.Connection does not reach this helper, though changes to that
        /// same object do.
        /// </summary>
        public SPHelper() : this(App.Connection)
        {
        }

        public SPHelper(Connection connection)
        {
            this.connection = connection;
        }

        public WebCollection GetWebs()
        {
            using (var context = this.GetContext())
            {
                var webs = context.Web.Webs;
                context.Load(webs);
                context.ExecuteQuery();
                return webs;
            }
        }

        public ListCollection GetLists()
        {
            using (var context = this.GetContext())
            {
                var lists = context.Web.Lists;
                context.Load(lists);
                context.ExecuteQuery();
                return lists;
            }
        }

        public ObservableCollection<Field> GetFields(string listName)
        {
            using (var context = this.GetContext())
            {
                var fields = context.Web.Lists.GetByTitle(listName).Fields;
                context.Load(fields);
                context.ExecuteQuery();
                // Copies the loaded fields into a new collection that views can bind to.
                return new ObservableCollection<Field>(fields);
            }
        }

        /// <summary>
        /// Runs the query on its list: one column per view field (every field of the list when
        /// none is chosen), one row per item, values as text.
        /// </summary>
        public DataTable GetItems(Query query)
        {
            using (var context = this.GetContext())
            {
                var list = context.Web.Lists.GetByTitle(query.ListName);
                var items = list.GetItems(new QueryBuilder().GetCamlQuery(query, query.ListName, context));
                var fields = query.ViewFields.Count > 0 ? query.ViewFields.ToList() : list.Fields.ToList();
                context.Load(items);
                context.ExecuteQuery();

                var table = new DataTable(query.ListName);
                foreach (var field in fields)
                {
                    // Columns are named by internal name and captioned by title; the same internal
                    // name twice throws when the second column is added.
                    table.Columns.Add(field.InternalName).Caption = field.Title;
                }

                foreach (var item in items)
                {
                    // Values follow column order; a null value becomes an empty (DBNull) cell and
                    // anything else becomes its ToString text.
                    table.Rows.Add(fields.Select(f => item[f.InternalName] == null ? null : item[f.InternalName].ToString()).ToArray());
                }

                return table;
            }
        }

        private ClientContext GetContext()
        {
            var password = new SecureString();
            // A null password signs in with an empty one.
            foreach (var c in this.connection.Password ?? string.Empty)
            {
                password.AppendChar(c);
            }

            // SharePoint Online gets SharePointOnlineCredentials and any other environment a
            // NetworkCredential with the same name and password; the cast gives both branches the
            // common ICredentials type.
            return new ClientContext(this.connection.SiteUrl)
            {
                Credentials = this.connection.SharePointEnvironment == SharePointEnvironment.SharePointOnline
                    ? (ICredentials)new SharePointOnlineCredentials(this.connection.UserName, password)
                    : new NetworkCredential(this.connection.UserName, password)
            };
        }
    }
}
