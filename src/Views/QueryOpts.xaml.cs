/*
 * Code-behind for the query options panel: it toggles the row limit and root-folder controls and
 * keeps the matching QueryOptions values in step with them. On load it replaces an inherited
 * MainViewModel context with a QueryOptionsViewModel that shares the main Query. The preview-input
 * and paste handlers both use IsTextAllowed, so digits are the only printable input a bound box
 * will take.
 */
namespace Cyrenex.Apps.CamlBuilder.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using ViewModel;
    using System.Windows.Input;
    using FluentValidation.Results;
    using Model;

    /// <summary>
    /// Interaction logic for QueryOpts.xaml
    /// </summary>
    public partial class QueryOpts : UserControl
    {
        public QueryOptionsViewModel Model
        {
            get { return this.DataContext as QueryOptionsViewModel; }
            set { this.DataContext = value; }
        }

        public QueryOpts()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is MainViewModel)
            {
                this.Model = new QueryOptionsViewModel() { Query = ((MainViewModel)this.DataContext).Query };
            }
        }

        private void cbRowLimit_Checked(object sender, RoutedEventArgs e)
        {
            // Reads the current IsChecked state rather than assuming it was just checked, so the
            // same handler also hides the box and resets the limit when the box is cleared.
            if ((bool)this.cbRowLimit.IsChecked)
            {
                this.tbRowLimit.Visibility = Visibility.Visible;
            }
            else
            {
                this.tbRowLimit.Visibility = Visibility.Hidden;
                // Unchecking resets RowLimit to 0 so no stale limit stays in the query.
                Model.Query.QueryOptions.RowLimit = 0;
            }
        }

        private void cbFileAndFolderOptions_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)this.cbFileAndFolderOptions.IsChecked)
            {
                this.spRootFile.Visibility = Visibility.Visible;
                // The checkbox state is copied straight into QueryFilesAndFoldersInRootFolder.
                Model.Query.QueryOptions.QueryFilesAndFoldersInRootFolder = true;
            }
            else
            {
                this.spRootFile.Visibility = Visibility.Hidden;
                Model.Query.QueryOptions.QueryFilesAndFoldersInRootFolder = false;
            }
        }

        private void PreviewTextInputHandler(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled drops the keystroke, e.g. typing "a" is blocked while "7" goes
            // through.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private bool IsTextAllowed(string text)
        {
            // Control characters pass, so they are not blocked; an empty string also passes
            // because TrueForAll is true for an empty array.
            return Array.TrueForAll(text.ToCharArray(), c => { return (char.IsDigit(c) || char.IsControl(c)); });
        }

        //Use the DataObject.Pasting Handler 
        private void PastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Pastes with no string data at all are cancelled, and string pastes are cancelled if
            // any character fails the digit check, e.g. "12a".
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!IsTextAllowed(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

    }
}
