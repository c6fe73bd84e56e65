/*
 * Builds the tree of SharePoint webs and lists and loads the fields of the selected list. On
 * ConnectedToSP the root is cleared and refilled. Each web node gets a single "Loading..."
 * placeholder child; expanding it calls LoadChildren, which replaces the placeholder with that
 * web's subwebs and lists. Fetches run on background tasks and results are added through the UI
 * dispatcher. App.Connection.SiteUrl is pointed at the relevant site before each SPHelper call,
 * and Query.IsInProgress is raised during each load.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using Microsoft.SharePoint.Client;

using Cyrenex.Apps.CamlBuilder.Model;

namespace Cyrenex.Apps.CamlBuilder.ViewModel
{
    public class SPItemsViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private Query query;

        public SPItemsViewModel(Query query)
        {
            this.SPItems = new ObservableCollection<TreeNode>();
            this.Query = query;

            // The null node leaves App.Connection.SiteUrl unchanged, so the root is loaded from
            // whatever site the connection already points at.
            MessengerInstance.Register<ConnectedToSP>(this, c => 
            { 
                this.SPItems.Clear(); 
                this.LoadWebAndLists(SPItems, null); 
            });
        }

        #region Properties

        public Query Query
        {
            get
            {
                return query;
            }
            set
            {
                query = value;

                NotifyPropertyChanged("Query");
            }
        }

        public ObservableCollection<TreeNode> SPItems { get; set; }

        #endregion

        public void LoadFields()
        {
            var node = this.Query.SelectedList;

            // SiteUrl is switched even for web nodes, which are then skipped below.
            App.Connection.SiteUrl = node.SiteUrl;

            if (node.NodeType != NodeType.WEB) // Fields can exist for List
            {
                Query.IsInProgress = true;

                Task.Factory.StartNew<ObservableCollection<Field>>(() =>
                {
                    // The list name is captured from the node now, so a later change of selection
                    // does not affect this fetch.
                    return new SPHelper().GetFields(node.Name);
                }).ContinueWith( t1 => 
                {
                    if (t1.Exception == null)
                    {
                        // SetFields runs on the UI thread, so the ListChanged handlers it triggers
                        // also rebuild their bound collections there.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => 
                        {
                            SetFields(t1.Result, node); 
                        }));

                        Query.IsInProgress = false;
                    }
                    else
                    {
                        Query.IsInProgress = false;

                        Logger.Instance.Log(LogMessageType.Error, t1.Exception);
                    }
                });
            }
        }

        private void SetFields(ObservableCollection<Field> fields, TreeNode node)
        {
            // Both values must be set before ListChanged is sent, because SPFieldModel's handler
            // copies Query.AllFields when it receives the message.
            this.Query.ListName = node.Name;
            this.Query.AllFields = fields;

            MessengerInstance.Send<ListChanged>(new ListChanged());
        }

        private void AddToTreeNodes(ListCollection lists, ObservableCollection<TreeNode> toCollection)
        {
            TreeNode treeNode;
            foreach (List list in lists)
            {
                treeNode = new TreeNode();
                treeNode.Name = list.Title;
                treeNode.ID = list.Id.ToString();
                treeNode.SiteUrl = string.Format("{0}{1}", App.Connection.RootSiteUrl, list.ParentWeb.ServerRelativeUrl);
                treeNode.Url = string.Format("{0}{1}", App.Connection.RootSiteUrl, list.DefaultViewUrl);
                treeNode.ListType = list.BaseType;
                treeNode.ListTemplateID = list.BaseTemplate;

                toCollection.Add(treeNode);
            }

            // Lists are added after webs, so for an expanded web the placeholder stays at index 0
            // until real children exist; at the root there is no placeholder and the test is
            // false.
            if (toCollection[0].Name.Equals("Loading..."))
            {
                toCollection.RemoveAt(0);
            }
        }

        private void AddToTreeNodes(WebCollection webs, ObservableCollection<TreeNode> toCollection)
        {
            TreeNode treeNode;
            foreach (Web web in webs)
            {
                treeNode = new TreeNode();
                treeNode.Name = web.Title;
                treeNode.ID = web.Id.ToString();
                treeNode.Url = treeNode.SiteUrl = string.Format("{0}{1}", App.Connection.RootSiteUrl, web.ServerRelativeUrl);
                treeNode.ListType = BaseType.Invalid;
                // The placeholder lets the tree show the node as expandable; LoadChildren
                // recognises it by name and count.
                treeNode.ChildNodes.Add(new TreeNode() { Name = "Loading...", ListType = BaseType.Unused });

                toCollection.Add(treeNode);
            }
        }

        internal void LoadChildren(TreeNode node)
        {
            // Only a node still holding just its placeholder is loaded, so expanding it again does
            // not fetch twice.
            if (node != null && node.ChildNodes.Count == 1 && node.ChildNodes[0].Name == "Loading...")
            {
                try
                {
                    if (node.NodeType == NodeType.WEB)
                    {
                        this.LoadWebAndLists(node.ChildNodes, node);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Log(LogMessageType.Error, ex);
                }
            }
        }

        internal void LoadWebAndLists(ObservableCollection<TreeNode> nodes, TreeNode node)
        {
            Query.IsInProgress = true;

            if (node != null)
            {
                // Moves the connection to the node's site before the helper is used, so its webs
                // and lists are the ones returned.
                if (App.Connection.SiteUrl != node.SiteUrl)
                {
                    App.Connection.SiteUrl = node.SiteUrl;
                }
            }

            // One helper serves both fetches.
            var helper = new SPHelper();

            Task.Factory.StartNew<WebCollection>(() =>
            {
                return helper.GetWebs();
            }).ContinueWith(t1 =>
            {
                if (t1.Exception == null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        AddToTreeNodes(t1.Result, nodes);
                    }));

                    // Lists are requested only after webs succeed. The webs' dispatcher call is
                    // queued first, so webs come before lists in the tree.
                    Task.Factory.StartNew<ListCollection>(() =>
                    {
                        return helper.GetLists();
                    }).ContinueWith(t2 =>
                    {
                        if (t2.Exception == null)
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() => 
                            {
                                AddToTreeNodes(t2.Result, nodes);
                            }));
                        }
                        else
                        {
                            Logger.Instance.Log(LogMessageType.Error, t2.Exception);
                        }

                        // Cleared whether the list fetch succeeded or not. If the web fetch
                        // failed, the else branch clears it instead.
                        Query.IsInProgress = false;
                    });
                }
                else
                {
                    Logger.Instance.Log(LogMessageType.Error, t1.Exception);
                    Query.IsInProgress = false;
                }
            });
        }

        /// <summary>
        /// Hides the base event for the same reason as in QueryOptionsViewModel: the class re-lists
        /// INotifyPropertyChanged, so bindings subscribe to this event.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
