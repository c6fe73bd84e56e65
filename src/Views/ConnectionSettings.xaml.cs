/*
 * Edits the saved connections. Picking one in the list box copies its values into the form. Add,
 * Save and Delete each build the new set of connections from Model.Connections and the form, then
 * pass it to Save, which writes it through ConnectionHub and broadcasts it as ConnectionsChanged.
 * The control keeps no list of its own and reads Model.Connections every time, so its DataContext
 * must be a MainViewModel.
 */
namespace Cyrenex.Apps.CamlBuilder.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using GalaSoft.MvvmLight.Messaging;
    using Common;
    using Model;
    using ViewModel;

    /// <summary>
    /// Interaction logic for ConnectionSettings.xaml, the Site Manager: adds, changes and deletes
    /// the inherited MainViewModel's saved connections.
    /// </summary>
    public partial class ConnectionSettings : UserControl
    {
        public ConnectionSettings()
        {
            InitializeComponent();
            this.ddlEnvironment.ItemsSource = Enum.GetValues(typeof(SharePointEnvironment));
            // Preselects the first environment so that Fill, which unboxes SelectedItem into the
            // enum, has a value even before any connection is picked.
            this.ddlEnvironment.SelectedIndex = 0;
        }

        private MainViewModel Model
        {
            get { return this.DataContext as MainViewModel; }
        }

        private Connection Selected
        {
            get { return this.lbConnections.SelectedItem as Connection; }
        }

        private void lbConnections_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection leaves the form holding the last values shown.
            if (this.Selected != null)
            {
                this.tbSiteUrl.Text = this.Selected.SiteUrl;
                this.tbUserName.Text = this.Selected.UserName;
                this.pbPassword.Password = this.Selected.Password;
                this.ddlEnvironment.SelectedItem = this.Selected.SharePointEnvironment;
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Appends a new Connection built from the form; it is not compared with the ones
            // already saved, so pressing Add twice saves two equal entries.
            this.Save(this.Model.Connections.Concat(new[] { this.Fill(new Connection()) }));
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (this.Selected != null)
            {
                // The selected Connection object is changed in place, so the unchanged collection
                // already holds the new values when it is saved.
                this.Fill(this.Selected);
                this.Save(this.Model.Connections);
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The selection is read once before the filter runs. With nothing selected, each
            // connection is compared with null and is kept.
            var selected = this.Selected;
            this.Save(this.Model.Connections.Where(c => c != selected));
        }

        private Connection Fill(Connection connection)
        {
            connection.SiteUrl = this.tbSiteUrl.Text;
            connection.UserName = this.tbUserName.Text;
            connection.Password = this.pbPassword.Password;
            connection.SharePointEnvironment = (SharePointEnvironment)this.ddlEnvironment.SelectedItem;
            return connection;
        }

        /// <summary>
        /// Saves the connections and sends them to the main window's site box.
        /// </summary>
        private void Save(IEnumerable<Connection> connections)
        {
            var saved = connections.ToObservableCollection();
            // The same collection that is written is the one broadcast, so the main window gets
            // exactly what was saved.
            ConnectionHub.SaveConnectionsToXml(saved);
            Messenger.Default.Send(new ConnectionsChanged() { Connections = saved });
        }
    }
}
