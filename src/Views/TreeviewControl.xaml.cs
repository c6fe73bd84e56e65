/*
 * Code-behind for the SharePoint site tree: it loads child nodes when an item expands, and on
 * selection it makes the chosen list the query's target and loads its fields. On load it builds an
 * SPItemsViewModel around the main view model's shared Query.
 */
namespace Cyrenex.Apps.CamlBuilder.Views
{
    using System.Windows.Controls;
    using ViewModel;
    using Model;
    using System.Windows;
    
    /// <summary>
    /// Interaction logic for TreeviewControl.xaml
    /// </summary>
    public partial class TreeviewControl : UserControl
    {
        private SPItemsViewModel Vm
        {
            get { return this.DataContext as SPItemsViewModel; }
            set { this.DataContext = value; }
        }

        public TreeviewControl()
        {
            InitializeComponent();
        }

        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the item that actually expanded; Expanded bubbles through parent
            // items, so sender alone would not identify it.
            Vm.LoadChildren(((ItemsControl)e.OriginalSource).DataContext as TreeNode);
        }

        private void TreeviewControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is MainViewModel)
            {
                Vm = new SPItemsViewModel(((MainViewModel)this.DataContext).Query);
            }
        }

        private void treeview_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var tn = e.NewValue as TreeNode;
            // Skips the "Loading..." placeholder node so that it never becomes the selected list.
            if (tn != null && !tn.Name.Equals("Loading..."))
            {
                Vm.Query.SelectedList = tn;
                // Both flags come from one test: true only for LIBRARY nodes, false for any other
                // node type.
                Vm.Query.IsFileAndFolderOptionsVisible  = Vm.Query.QueryOptions.QueryFilesAndFoldersInAllFolders = (tn.NodeType == NodeType.LIBRARY);
                Vm.LoadFields();
            }
        }

        private void openInBrowser_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The image's tooltip text is passed to Process.Start, so whatever the tooltip holds
            // is opened by the shell.
            System.Diagnostics.Process.Start(((Image)sender).ToolTip.ToString());
        }
    }
}
