/*
 * Describes one node of the site-and-list tree: a web, a list, a library or a loading placeholder.
 * NodeType is worked out from ListType on every read, so a node's kind follows whatever BaseType
 * is set on it. Children sit in an observable collection, so a bound tree view follows rows added
 * to or removed from it.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.SharePoint.Client;

namespace Cyrenex.Apps.CamlBuilder.Model
{
    /// <summary>
    /// A site or list in the tree. Site nodes carry BaseType.Invalid and the "Loading..."
    /// placeholder BaseType.Unused.
    /// </summary>
    public class TreeNode
    {
        public TreeNode()
        {
            // Made once here; the setter is private and nothing else in the class sets it, so
            // ChildNodes is not null after construction.
            this.ChildNodes = new ObservableCollection<TreeNode>();
        }

        public string Name { get; set; }

        public string ID { get; set; }

        public string SiteUrl { get; set; }

        public string Url { get; set; }

        public BaseType ListType { get; set; }

        public int ListTemplateID { get; set; }

        public string ListTemplate
        {
            // An ID with no ListTemplateType member is named by its digits, so 12345 gives
            // "12345".
            get { return ((ListTemplateType)this.ListTemplateID).ToString(); }
        }

        public ObservableCollection<TreeNode> ChildNodes { get; private set; }

        public NodeType NodeType
        {
            get
            {
                switch (this.ListType)
                {
                    case BaseType.Invalid:
                        return NodeType.WEB;
                    case BaseType.Unused:
                        return NodeType.NONE;
                    case BaseType.DocumentLibrary:
                        return NodeType.LIBRARY;
                    // Any other BaseType, GenericList included, counts as a plain list.
                    default:
                        return NodeType.LIST;
                }
            }
        }
    }
}
