/*
 * Code-behind for the main window, which keeps a MainViewModel as its DataContext and switches
 * panel visibility in response to clicks. The view model is created in Window_Loaded, and every
 * handler that goes through Model depends on that having run. The connect button hands the
 * selected Connection to App, asks the model to connect and then reveals the tree and splitter.
 * Registration and clear buttons forward to view-model methods. Several MouseUp handlers open
 * fixed web addresses, and Cancel ends the process.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Elysium.Controls;
using Cyrenex.Apps.CamlBuilder.Model;
using Cyrenex.Apps.CamlBuilder.ViewModel;
using System.Diagnostics;

using Window = Elysium.Controls.Window;

namespace Cyrenex.Apps.CamlBuilder
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Model reads DataContext through an `as` cast, so it returns null when DataContext is
        /// unset or is not a MainViewModel; any handler that dereferences it before Window_Loaded
        /// would throw.
        /// </summary>
        public MainViewModel Model
        {
            get { return DataContext as MainViewModel; }
            set { DataContext = value; }
        }
        public MainWindow()
        {
            InitializeComponent();
            // Hidden rather than Collapsed keeps the tree and splitter's layout space reserved;
            // they become Visible only in btnConnect_Click.
            treeview.Visibility = splitter.Visibility = Visibility.Hidden;
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            // The connections panel is closed on every connect click, even when no connection is
            // selected below.
            if (connectionsControl.Visibility != Visibility.Hidden)
                connectionsControl.Visibility = Visibility.Hidden;

            // SelectionBoxItem is the item shown in the closed combo box; the cast gives null when
            // nothing is selected or the item is not a Connection, and then nothing further
            // happens.
            var selectedConn = ddlSite.SelectionBoxItem as Connection;
            if (selectedConn != null)
            {
                // The connection is stored on App before TriggerConnect is called, and the tree is
                // shown once that call returns.
                App.AssignConnection(selectedConn);
                Model.TriggerConnect();
                treeview.Visibility = splitter.Visibility = Visibility.Visible;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Each load replaces DataContext with a fresh view model holding an empty Query, which
            // is the object Model returns from then on.
            DataContext = new MainViewModel { Query = new Query() };

        }

        private void facebook_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // This and the other MouseUp link handlers pass one fixed address to Process.Start and
            // do nothing else.
            Process.Start("https://www.facebook.com/groups/000000000000000/");
        }

        private void twitter_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://twitter.com/vendor_example");
        }

        private void logo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/");
        }

        private void btnSiteMgr_Click(object sender, RoutedEventArgs e)
        {
            // Visible becomes Hidden; any other state, Hidden or Collapsed, becomes Visible.
            connectionsControl.Visibility = connectionsControl.Visibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // The query and the output grid are cleared separately, the grid through its own
            // ClearGrid method.
            Model.Query.ClearAll();
            outputControl.ClearGrid();
        }

        private void closeAdd_MouseUp(object sender, RoutedEventArgs e)
        {
            // Collapsed removes the panel from layout entirely, unlike the Hidden state used for
            // other panels here.
            AddViewer.Visibility = Visibility.Collapsed;
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Clear button shows only on the first tab (index 0); any other index, including
            // -1 for no selection, hides it.
            btnClear.Visibility = tabControl.SelectedIndex == 0 ? Visibility.Visible : Visibility.Hidden;
        }

        private void QueryOptions_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanding the query options scrolls the query builder's scroll view to its end.
            qbScrollView.ScrollToEnd();
        }

        private void EmpOnboarding_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/employee-onboarding/");
        }

        private void ExlImporter_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/excel-importer/");
        }

        private void IdeaBoard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/idea-board/");
        }

        private void OrgChart_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/organization-chart/");
        }

        private void ProjectTracker_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/project-tracker/");
        }

        private void SecurityMgr_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/security-manager/");
        }

        private void EmpDir_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/sharepoint-employee-directory/");
        }

        private void Cyrenex_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/");
        }

        private void Timesheet_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/sharepoint-timesheet/");
        }

        private void ADMgr_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/sharepoint-ad-manager/");
        }

        private void Intranet_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/sharepoint-intranet-portal-with-web-parts/");
        }

        private void Migrator_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/sharepoint-migrator/");
        }

        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            // The registration buttons from here down each forward one call to the view model
            // without checks.
            this.Model.SaveRegistration();
        }

        private void btnVerify_Click(object sender, RoutedEventArgs e)
        {
            this.Model.Verify();
        }

        private void btnResend_Click(object sender, RoutedEventArgs e)
        {
            this.Model.ResendVerificationCode();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.Model.BackToRegistrationForm();
        }

        private void btnClearForm_Click(object sender, RoutedEventArgs e)
        {
            this.Model.ClearFormBindings();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Environment.Exit(0) ends the whole process with exit code 0 at once, rather than
            // closing this window through the usual close path.
            Environment.Exit(0);
        }
    }
}
