// Stand-in for the SharePoint client object model: a list of the sample site (see
// ClientContext.cs). GetItems does the server's work on the list's items: the folder scope, the
// Where of the view XML, OrderBy, RowLimit and ViewFields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Client
{
    public class List
    {
        internal List(Web parentWeb, XElement element)
        {
            this.ParentWeb = parentWeb;
            this.Element = element;
        }

        public string Title { get { return (string)this.Element.Attribute("Title"); } }

        public Guid Id { get { return (Guid)this.Element.Attribute("Id"); } }

        public Web ParentWeb { get; private set; }

        public string DefaultViewUrl { get { return (string)this.Element.Attribute("DefaultViewUrl"); } }

        public BaseType BaseType { get { return (BaseType)Enum.Parse(typeof(BaseType), (string)this.Element.Attribute("BaseType")); } }

        public int BaseTemplate { get { return (int)this.Element.Attribute("BaseTemplate"); } }

        public FieldCollection Fields { get { return new FieldCollection(this.Element.Elements("Field").Select(e => new Field(e))); } }

        private XElement Element { get; set; }

        private string RootFolder { get { return (string)this.Element.Attribute("RootFolder"); } }

        /// <summary>
        /// In the client object model, GetItems only queues a request, and the server evaluates the
        /// CAML when ExecuteQuery runs. This stub filters, sorts and trims the sample items at
        /// once, without waiting for ExecuteQuery.
        /// </summary>
        public ListItemCollection GetItems(CamlQuery query)
        {
            var view = XElement.Parse(query.ViewXml);
            var folder = string.IsNullOrEmpty(query.FolderServerRelativeUrl) ? this.RootFolder : query.FolderServerRelativeUrl.TrimEnd('/');
            var scope = (string)view.Attribute("Scope");
            var camlQuery = view.Element("Query") ?? new XElement("Query");
            var where = camlQuery.Elements("Where").Elements().FirstOrDefault();
            var items = this.Element.Elements("Item").Where(i => this.InScope(i, scope, folder) && (where == null || this.Matches(i, where)));

            var sorts = camlQuery.Elements("OrderBy").Elements("FieldRef").Select(f => new
            {
                Name = (string)f.Attribute("Name"),
                Direction = string.Equals((string)f.Attribute("Ascending"), "FALSE", StringComparison.OrdinalIgnoreCase) ? -1 : 1
            }).ToList();
            var types = this.Fields.ToDictionary(f => f.InternalName, f => f.FieldType);
            items = items.OrderBy(i => i, Comparer<XElement>.Create((a, b) => sorts
                .Select(s => s.Direction * Compare((string)a.Attribute(s.Name), (string)b.Attribute(s.Name), types[s.Name], true))
                .FirstOrDefault(c => c != 0)));

            var rowLimit = (int?)view.Element("RowLimit");
            if (rowLimit > 0)
            {
                items = items.Take(rowLimit.Value);
            }

            var viewFields = view.Elements("ViewFields").Elements("FieldRef").Select(f => (string)f.Attribute("Name")).ToList();
            return new ListItemCollection(items.Select(i => new ListItem(i.Attributes()
                .Where(a => viewFields.Count == 0 || viewFields.Contains(a.Name.LocalName))
                .ToDictionary(a => a.Name.LocalName, a => (object)a.Value))).ToList());
        }

        /// <summary>
        /// No scope: what lies directly in the folder; FilesOnly: the files directly in it;
        /// Recursive: files in it and all its subfolders; RecursiveAll: files and folders there.
        /// </summary>
        private bool InScope(XElement item, string scope, string folder)
        {
            var directory = (string)item.Attribute("FileDirRef") ?? this.RootFolder;
            var inFolder = string.Equals(directory, folder, StringComparison.OrdinalIgnoreCase);
            var below = inFolder || directory.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase);
            var isFile = (string)item.Attribute("FSObjType") != "1";
            switch (scope)
            {
                case "FilesOnly":
                    return inFolder && isFile;
                case "Recursive":
                    return below && isFile;
                case "RecursiveAll":
                    return below;
                default:
                    return inFolder;
            }
        }

        private bool Matches(XElement item, XElement condition)
        {
            var name = condition.Name.LocalName;
            if (name == "And")
            {
                return condition.Elements().All(c => this.Matches(item, c));
            }

            if (name == "Or")
            {
                return condition.Elements().Any(c => this.Matches(item, c));
            }

            var actual = (string)item.Attribute((string)condition.Element("FieldRef").Attribute("Name"));
            if (name == "IsNull" || name == "IsNotNull")
            {
                return string.IsNullOrEmpty(actual) == (name == "IsNull");
            }

            if (string.IsNullOrEmpty(actual))
            {
                return name == "Neq";
            }

            var value = condition.Element("Value");
            var expected = value.Element("UserID") != null ? this.ParentWeb.Context.CurrentUserId : value.Value;
            var type = (string)value.Attribute("Type");
            var text = Part(actual, false);
            var comparison = Compare(actual, expected, type, string.Equals((string)value.Attribute("IncludeTimeValue"), "TRUE", StringComparison.OrdinalIgnoreCase));
            switch (name)
            {
                case "Eq": return comparison == 0;
                case "Neq": return comparison != 0;
                case "Gt": return comparison > 0;
                case "Geq": return comparison >= 0;
                case "Lt": return comparison < 0;
                case "Leq": return comparison <= 0;
                case "BeginsWith": return text.StartsWith(expected, StringComparison.OrdinalIgnoreCase);
                case "Contains": return text.IndexOf(expected, StringComparison.OrdinalIgnoreCase) >= 0;
                // Only the comparison and text operators above are evaluated here. The SharePoint
                // server also evaluates others such as In, Includes and DateRangesOverlap, which
                // this stub rejects with NotSupportedException.
                default: throw new NotSupportedException(string.Format("The sample server does not evaluate <{0}>.", name));
            }
        }

        /// <summary>
        /// Compares two values as the given CAML type; a user or lookup value "ID;#Name" compares by
        /// its ID as an Integer and by its name otherwise. No value sorts first.
        /// </summary>
        private static int Compare(string actual, string expected, string type, bool includeTime)
        {
            if (actual == null || expected == null)
            {
                return (actual == null ? 0 : 1) - (expected == null ? 0 : 1);
            }

            var byId = type == "Integer" || type == "Counter";
            string a = Part(actual, byId), b = Part(expected, byId);
            double x, y;
            DateTime d, e;
            switch (type)
            {
                case "Integer":
                case "Counter":
                case "Number":
                    if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                    {
                        return x.CompareTo(y);
                    }

                    break;
                case "DateTime":
                    var styles = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
                    if (DateTime.TryParse(a, CultureInfo.InvariantCulture, styles, out d) && DateTime.TryParse(b, CultureInfo.InvariantCulture, styles, out e))
                    {
                        return includeTime ? d.CompareTo(e) : d.Date.CompareTo(e.Date);
                    }

                    break;
                case "Boolean":
                    return (a == "1" || a.Equals("true", StringComparison.OrdinalIgnoreCase)).CompareTo(b == "1" || b.Equals("true", StringComparison.OrdinalIgnoreCase));
            }

            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static string Part(string value, bool id)
        {
            var separator = value.IndexOf(";#", StringComparison.Ordinal);
            return separator < 0 ? value : id ? value.Substring(0, separator) : value.Substring(separator + 2);
        }
    }
}
