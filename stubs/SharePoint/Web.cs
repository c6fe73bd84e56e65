// Stand-in for the SharePoint client object model: webs, lists, fields and items of the sample
// site (see ClientContext.cs), read from SampleSite.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Client
{
    public class Web
    {
        internal Web(ClientContext context, XElement element)
        {
            this.Context = context;
            this.Element = element;
        }

        public string Title { get { return (string)this.Element.Attribute("Title"); } }

        public Guid Id { get { return (Guid)this.Element.Attribute("Id"); } }

        public string ServerRelativeUrl { get { return (string)this.Element.Attribute("Url"); } }

        public WebCollection Webs { get { return new WebCollection(this.Children("Web").Select(e => new Web(this.Context, e))); } }

        public ListCollection Lists { get { return new ListCollection(this.Children("List").Select(e => new List(this, e))); } }

        internal ClientContext Context { get; private set; }

        internal XElement Element { get; private set; }

        private IEnumerable<XElement> Children(string name)
        {
            return this.Element == null ? Enumerable.Empty<XElement>() : this.Element.Elements(name);
        }
    }

    public class WebCollection : List<Web>
    {
        internal WebCollection(IEnumerable<Web> webs) : base(webs)
        {
        }
    }

    public class ListCollection : List<List>
    {
        internal ListCollection(IEnumerable<List> lists) : base(lists)
        {
        }

        /// <summary>
        /// In the client object model, GetByTitle returns a list object straight away and an
        /// unknown title fails only when ExecuteQuery runs; this stub throws ArgumentException
        /// here.
        /// </summary>
        public List GetByTitle(string title)
        {
            var list = this.FirstOrDefault(l => string.Equals(l.Title, title, StringComparison.OrdinalIgnoreCase));
            if (list == null)
            {
                throw new ArgumentException(string.Format("List '{0}' does not exist at this site.", title));
            }

            return list;
        }
    }

    public class Field
    {
        internal Field(XElement element)
        {
            this.Title = (string)element.Attribute("Title");
            this.InternalName = (string)element.Attribute("InternalName");
            this.FieldType = (string)element.Attribute("FieldType");
        }

        public string Title { get; private set; }

        public string InternalName { get; private set; }

        public string FieldType { get; private set; }
    }

    public class FieldCollection : List<Field>
    {
        internal FieldCollection(IEnumerable<Field> fields) : base(fields)
        {
        }
    }

    public class ListItem
    {
        internal ListItem(Dictionary<string, object> fieldValues)
        {
            this.FieldValues = fieldValues;
        }

        public Dictionary<string, object> FieldValues { get; private set; }

        public object this[string fieldName]
        {
            get
            {
                object value;
                this.FieldValues.TryGetValue(fieldName, out value);
                return value;
            }
        }
    }

    public class ListItemCollection : List<ListItem>
    {
        internal ListItemCollection(IEnumerable<ListItem> items) : base(items)
        {
        }
    }
}
