/*
 * Holds everything that describes one CAML query and keeps its outputs current. The view field,
 * condition and sort collections are wired through Watch, and each row and the options object
 * through Hook and the QueryOptions setter, so any collection change or row property change
 * reaches Refresh. Refresh asks the shared QueryBuilder for the CAML and, when a list name is set,
 * turns the same pieces into client C#, JavaScript, server object model, web service and
 * PowerShell text, each with its own string quoting. ClearAll empties the inputs and then blanks
 * every output.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SharePoint.Client;

using Cyrenex.Apps.CamlBuilder.ViewModel;

namespace Cyrenex.Apps.CamlBuilder.Model
{
    /// <summary>
    /// The query being built. The CAML output and the five code texts are made again whenever the
    /// view fields, the conditions, the sort or the options change, down to a single row's value.
    /// </summary>
    public class Query : ObservableObject
    {
        /// <summary>
        /// The one builder Refresh uses for the CAML and for each fragment of the code texts.
        /// </summary>
        private readonly QueryBuilder builder = new QueryBuilder();
        private ObservableCollection<Field> viewFields;
        private ObservableCollection<Field> allFields;
        private ObservableCollection<WhereCondition> whereCondition;
        private ObservableCollection<OrderByClause> orderBy;
        private QueryOptions queryOptions;
        private TreeNode selectedList;
        private string listName;
        private string queryOutput;
        private string clientOMCodeSyntax;
        private string jsClientOMCodeSyntax;
        private string serverOMCodeSyntax;
        private string webServiceCodeSyntax;
        private string powerShellCodeSyntax;
        private bool isInProgress;
        private bool isFileAndFolderOptionsVisible;

        public Query()
        {
            // Four of these setters end in Refresh, so QueryOutput is rebuilt four times here;
            // with ListName still null the code texts stay null.
            this.QueryOptions = new QueryOptions();
            this.AllFields = new ObservableCollection<Field>();
            this.ViewFields = new ObservableCollection<Field>();
            this.WhereCondition = new ObservableCollection<WhereCondition>();
            this.OrderBy = new ObservableCollection<OrderByClause>();
        }

        public ObservableCollection<Field> ViewFields
        {
            get { return this.viewFields; }
            set { this.Watch(ref this.viewFields, value); }
        }

        /// <summary>
        /// Plain Set: the full field list is not watched, so changing it never rebuilds the output.
        /// </summary>
        public ObservableCollection<Field> AllFields
        {
            get { return this.allFields; }
            set { this.Set(ref this.allFields, value); }
        }

        public ObservableCollection<WhereCondition> WhereCondition
        {
            get { return this.whereCondition; }
            set { this.Watch(ref this.whereCondition, value); }
        }

        public ObservableCollection<OrderByClause> OrderBy
        {
            get { return this.orderBy; }
            set { this.Watch(ref this.orderBy, value); }
        }

        public QueryOptions QueryOptions
        {
            get { return this.queryOptions; }
            set
            {
                // Detaches the old options first so a replaced object no longer triggers Refresh;
                // a null value throws at the += below.
                if (this.queryOptions != null)
                {
                    this.queryOptions.PropertyChanged -= this.PartChanged;
                }

                this.Set(ref this.queryOptions, value);
                this.queryOptions.PropertyChanged += this.PartChanged;
                this.Refresh();
            }
        }

        public TreeNode SelectedList
        {
            get { return this.selectedList; }
            // Refresh runs on every assignment, even one that repeats the current value.
            set { this.Set(ref this.selectedList, value); this.Refresh(); }
        }

        public string ListName
        {
            get { return this.listName; }
            set { this.Set(ref this.listName, value); this.Refresh(); }
        }

        public string QueryOutput
        {
            get { return this.queryOutput; }
            set { this.Set(ref this.queryOutput, value); }
        }

        public string ClientOMCodeSyntax
        {
            get { return this.clientOMCodeSyntax; }
            set { this.Set(ref this.clientOMCodeSyntax, value); }
        }

        public string JSClientOMCodeSyntax
        {
            get { return this.jsClientOMCodeSyntax; }
            set { this.Set(ref this.jsClientOMCodeSyntax, value); }
        }

        public string ServerOMCodeSyntax
        {
            get { return this.serverOMCodeSyntax; }
            set { this.Set(ref this.serverOMCodeSyntax, value); }
        }

        public string WebServiceCodeSyntax
        {
            get { return this.webServiceCodeSyntax; }
            set { this.Set(ref this.webServiceCodeSyntax, value); }
        }

        public string PowerShellCodeSyntax
        {
            get { return this.powerShellCodeSyntax; }
            set { this.Set(ref this.powerShellCodeSyntax, value); }
        }

        /// <summary>
        /// IsInProgress and IsFileAndFolderOptionsVisible only notify; neither takes part in
        /// Refresh.
        /// </summary>
        public bool IsInProgress
        {
            get { return this.isInProgress; }
            set { this.Set(ref this.isInProgress, value); }
        }

        public bool IsFileAndFolderOptionsVisible
        {
            get { return this.isFileAndFolderOptionsVisible; }
            set { this.Set(ref this.isFileAndFolderOptionsVisible, value); }
        }

        /// <summary>
        /// Empties the view fields, conditions, sort, options and outputs, and tells the views
        /// (ResetQuery) to start again.
        /// </summary>
        public void ClearAll()
        {
            // Each Clear and each option reset triggers its own Refresh, so the outputs are
            // rebuilt several times on the way down.
            this.ViewFields.Clear();
            this.WhereCondition.Clear();
            this.OrderBy.Clear();
            this.QueryOptions.ClearPropertyValues();

            // Sent after the inputs are empty, so any receiver that reads this query finds it
            // already cleared.
            Messenger.Default.Send(new ResetQuery());

            // Blanked last, overwriting what those Refresh calls just built; ListName and
            // SelectedList are kept, so the next change rebuilds code for the same list.
            this.QueryOutput = this.ClientOMCodeSyntax = this.JSClientOMCodeSyntax = this.ServerOMCodeSyntax =
                this.WebServiceCodeSyntax = this.PowerShellCodeSyntax = string.Empty;
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property, e.g. "OrderBy", so Set
        /// raises the right notification although the field is passed by ref.
        /// </summary>
        private void Watch<T>(ref ObservableCollection<T> field, ObservableCollection<T> value, [CallerMemberName] string propertyName = null)
        {
            if (field != null)
            {
                // Stops listening to the replaced collection so its later changes do not rebuild
                // this query.
                field.CollectionChanged -= this.CollectionChanged;
            }

            this.Set(propertyName, ref field, value);
            field.CollectionChanged += this.CollectionChanged;
            // Rows already in the new collection are followed too, not just those added later.
            this.Hook(field, true);
            this.Refresh();
        }

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // OldItems or NewItems is null for actions that carry none (a Reset from Clear has no
            // OldItems), and Hook treats null as empty. A Move lists the row in both, so it is
            // unhooked, hooked again and stays followed once.
            this.Hook(e.OldItems, false);
            this.Hook(e.NewItems, true);
            this.Refresh();
        }

        /// <summary>
        /// Follows the rows' own changes (a condition's field, operator, value or And/Or).
        /// </summary>
        private void Hook(System.Collections.IEnumerable items, bool follow)
        {
            // OfType skips rows that do not raise PropertyChanged.
            foreach (var item in (items ?? new object[0]).OfType<INotifyPropertyChanged>())
            {
                // Removing first keeps each row at one subscription however often it is hooked; -=
                // of a handler never added does nothing.
                item.PropertyChanged -= this.PartChanged;
                if (follow)
                {
                    item.PropertyChanged += this.PartChanged;
                }
            }
        }

        /// <summary>
        /// Any property of any followed row or of the options rebuilds everything; the property
        /// name is not looked at.
        /// </summary>
        private void PartChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Makes the CAML and, once a list is chosen, the code that runs it on that list of its site.
        /// </summary>
        private void Refresh()
        {
            // The CAML preview is rebuilt even without a list; the code texts need a list name and
            // otherwise keep their last values.
            this.QueryOutput = this.builder.GetQuery(this);
            if (string.IsNullOrEmpty(this.ListName))
            {
                return;
            }

            // With no selected list node the code texts carry an empty site URL.
            var site = this.SelectedList == null ? string.Empty : this.SelectedList.SiteUrl;
            // Built with a null context; its ViewXml, FolderServerRelativeUrl and DatesInUtc feed
            // every code text below.
            var caml = this.builder.GetCamlQuery(this, this.ListName, null);
            var folder = caml.FolderServerRelativeUrl;
            // Matches only a ViewXml opening with a lone Scope attribute: "<View
            // Scope='RecursiveAll'>" gives RecursiveAll, while a plain <View> or any other opening
            // leaves an empty group value, so no scope line is written.
            var scope = Regex.Match(caml.ViewXml, "^<View Scope='(\\w+)'>").Groups[1].Value;
            // Sort then filter, joined as the inner XML of a Query element for the SPQuery and web
            // service texts.
            var query = this.builder.GetOrderByString(this.OrderBy) + this.builder.GetWhereString(this.WhereCondition, this.QueryOptions);
            // Only the children of the element GetViewFields returns, without its outer tags.
            var fields = Inner(this.builder.GetViewFields(this.ViewFields));
            var rowLimit = this.QueryOptions.RowLimit;
            // C# verbatim literal with quotes doubled: a="b" becomes @"a=""b""".
            Func<string, string> cs = s => "@\"" + s.Replace("\"", "\"\"") + "\"";
            // JavaScript literal in which only double quotes get a backslash.
            Func<string, string> js = s => "\"" + s.Replace("\"", "\\\"") + "\"";
            // PowerShell double-quoted string: backticks are doubled first so the backticks added
            // before quotes and dollar signs are not doubled in turn; a"$b becomes "a`"`$b".
            Func<string, string> ps = s => "\"" + s.Replace("`", "``").Replace("\"", "`\"").Replace("$", "`$") + "\"";

            // Null entries, such as the folder line when there is no folder, are dropped by Lines.
            this.ClientOMCodeSyntax = Lines(
                "using (ClientContext context = new ClientContext(" + cs(site) + "))",
                "{",
                "    List list = context.Web.Lists.GetByTitle(" + cs(this.ListName) + ");",
                "    CamlQuery query = new CamlQuery();",
                "    query.ViewXml = " + cs(caml.ViewXml) + ";",
                folder == null ? null : "    query.FolderServerRelativeUrl = " + cs(folder) + ";",
                caml.DatesInUtc ? "    query.DatesInUtc = true;" : null,
                "    ListItemCollection items = list.GetItems(query);",
                "    context.Load(items);",
                "    context.ExecuteQuery();",
                "}");

            // Same steps in the JavaScript object model, with a success callback that only gets
            // the enumerator and a failure callback that shows the message.
            this.JSClientOMCodeSyntax = Lines(
                "var context = new SP.ClientContext(" + js(site) + ");",
                "var list = context.get_web().get_lists().getByTitle(" + js(this.ListName) + ");",
                "var query = new SP.CamlQuery();",
                "query.set_viewXml(" + js(caml.ViewXml) + ");",
                folder == null ? null : "query.set_folderServerRelativeUrl(" + js(folder) + ");",
                caml.DatesInUtc ? "query.set_datesInUtc(true);" : null,
                "var items = list.getItems(query);",
                "context.load(items);",
                "context.executeQueryAsync(function () {",
                "    var enumerator = items.getEnumerator();",
                "}, function (sender, args) {",
                "    alert(args.get_message());",
                "});");

            // Shared by the server and PowerShell texts: format takes the SPQuery property as {0}
            // and its value as {1}, quote is the language's literal, web names the web variable
            // and yes its true literal. With a row limit of 100 the server format gives "
            // query.RowLimit = 100;", unquoted; parts that are empty or unset come out null and
            // are dropped.
            Func<string, Func<string, string>, string, string, IEnumerable<string>> spQuery = (format, quote, web, yes) => new[]
            {
                query == string.Empty ? null : string.Format(format, "Query", quote(query)),
                fields == string.Empty ? null : string.Format(format, "ViewFields", quote(fields)),
                rowLimit > 0 ? string.Format(format, "RowLimit", rowLimit) : null,
                scope == string.Empty ? null : string.Format(format, "ViewAttributes", quote("Scope='" + scope + "'")),
                folder == null ? null : string.Format(format, "Folder", web + ".GetFolder(" + quote(folder) + ")"),
                caml.DatesInUtc ? string.Format(format, "DatesInUtc", yes) : null
            };

            // Lines takes a string array, so the concatenated sequence is turned into one with
            // ToArray.
            this.ServerOMCodeSyntax = Lines(new[]
            {
                "using (SPSite site = new SPSite(" + cs(site) + "))",
                "using (SPWeb web = site.OpenWeb())",
                "{",
                "    SPList list = web.Lists[" + cs(this.ListName) + "];",
                "    SPQuery query = new SPQuery();"
            }.Concat(spQuery("    query.{0} = {1};", cs, "web", "true")).Concat(new[]
            {
                "    SPListItemCollection items = list.GetItems(query);",
                "}"
            }).ToArray());

            // The service URL is the site plus /_vti_bin/Lists.asmx, so an empty site yields just
            // that path; the row limit goes in as a quoted string, or null when it is not above
            // zero.
            this.WebServiceCodeSyntax = Lines(
                "Lists.Lists service = new Lists.Lists();",
                "service.Url = " + cs(site + "/_vti_bin/Lists.asmx") + ";",
                "service.Credentials = System.Net.CredentialCache.DefaultCredentials;",
                "XmlDocument doc = new XmlDocument();",
                "XmlElement query = doc.CreateElement(\"Query\");",
                "query.InnerXml = " + cs(query) + ";",
                "XmlElement viewFields = doc.CreateElement(\"ViewFields\");",
                "viewFields.InnerXml = " + cs(fields) + ";",
                "XmlElement queryOptions = doc.CreateElement(\"QueryOptions\");",
                "queryOptions.InnerXml = " + cs(Inner(this.builder.GetQueryOptionsString(this.QueryOptions, false))) + ";",
                "XmlNode items = service.GetListItems(" + cs(this.ListName) + ", null, query, viewFields, " + (rowLimit > 0 ? cs(rowLimit.ToString()) : "null") + ", queryOptions, null);");

            // The same parts as the server text, with PowerShell quoting, $web and $true.
            this.PowerShellCodeSyntax = Lines(new[]
            {
                "$web = Get-SPWeb " + ps(site),
                "$list = $web.Lists[" + ps(this.ListName) + "]",
                "$query = New-Object Microsoft.SharePoint.SPQuery"
            }.Concat(spQuery("$query.{0} = {1}", ps, "$web", "$true")).Concat(new[]
            {
                "$items = $list.GetItems($query)",
                "$web.Dispose()"
            }).ToArray());
        }

        private static string Inner(string element)
        {
            // Removes a leading tag without attributes and a trailing closing tag:
            // "<ViewFields><FieldRef Name='Title' /></ViewFields>" gives "<FieldRef Name='Title'
            // />". Null gives an empty string, which the checks in Refresh skip.
            return element == null ? string.Empty : Regex.Replace(element, "^<\\w+>|</\\w+>$", string.Empty);
        }

        private static string Lines(params string[] lines)
        {
            // Joins with a line feed only and drops nulls, which is how optional lines are left
            // out.
            return string.Join("\n", lines.Where(l => l != null));
        }
    }
}
