/*
 * Code-behind for the output panel: it runs and refreshes the query, exports the results grid as
 * CSV, exports the generated query and code samples as text, and shows one sample text box at a
 * time. On load it swaps an inherited MainViewModel data context for an OutputViewModel that
 * shares the main view model's Query object. Until that swap, Model returns null, so every handler
 * that reaches Model.Query needs Loaded to have run first. Every export hands Util.OpenFile the
 * content, an extension and a base file name.
 */
namespace Cyrenex.Apps.CamlBuilder.Views
{
    using Model;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using ViewModel;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for Output.xaml
    /// </summary>
    public partial class Output : UserControl
    {
        /// <summary>
        /// Typed view of DataContext; the as-cast yields null while the context is still some other
        /// type, such as the inherited MainViewModel.
        /// </summary>
        public OutputViewModel Model
        {
            get { return this.DataContext as OutputViewModel; }
            set { this.DataContext = value; }
        }

        public Output()
        {
            InitializeComponent();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // The grid's own CSV copy is used as the exporter, so the user's clipboard contents
            // are replaced as a side effect of exporting.
            this.dgResults.SelectAllCells();
            // IncludeHeader makes the first CSV line the column headers.
            this.dgResults.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;
            ApplicationCommands.Copy.Execute(null, this.dgResults);
            this.dgResults.UnselectAllCells();
            // Reads back the comma-separated format that the DataGrid copy placed alongside plain
            // text.
            var res = (String)Clipboard.GetData(DataFormats.CommaSeparatedValue);
            // The file name is built from the selected list, e.g. a list named Tasks gives
            // "Results-Tasks".
            Util.OpenFile(res, "csv", "Results-" + Model.Query.SelectedList.Name);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is MainViewModel)
            {
                // Query is shared by reference with MainViewModel, so options set in other panels
                // are visible here.
                this.Model = new OutputViewModel() { Query = ((MainViewModel)this.DataContext).Query };
            }
        }

        private void btnExecute_Click(object sender, RoutedEventArgs e)
        {
            // Switching to the results tab before loading means the user sees the grid that
            // LoadResults fills.
            this.tabResults.IsSelected = true;
            this.Model.LoadResults();
        }

        /// <summary>
        /// Joins the CAML and all five code samples into one text file, in the order CAML, Client
        /// OM, JS Client OM, Server OM, Web Services, PowerShell.
        /// </summary>
        private void btnExportAll_Click(object sender, RoutedEventArgs e)
        {
            // Generated samples and the header use "\n" line breaks; replacing with "\r\n" at the end
            // gives Windows line endings in the exported file.
            Util.OpenFile(String.Format("//CAML Query \n{0} \n {1} {2} \n {3} \n {4} \n {5}",
                Model.Query.QueryOutput,
                Model.Query.ClientOMCodeSyntax,
                Model.Query.JSClientOMCodeSyntax,
                Model.Query.ServerOMCodeSyntax,
                Model.Query.WebServiceCodeSyntax,
                Model.Query.PowerShellCodeSyntax).Replace("\n", "\r\n"),
          "txt",
          "CAML Query Syntax");
        }

        private void btnExportOne_Click(object sender, RoutedEventArgs e)
        {
            var _text = String.Empty;
            var _fileName = String.Empty;
            if (lbMode.SelectedItem != null)
            {
                // The cases match the literal Content text of the ListBoxItems, so renaming an
                // item in the XAML means changing its case here too.
                switch ((lbMode.SelectedItem as ListBoxItem).Content.ToString())
                {
                    case "CAML":
                        // Only the CAML export gets the "//CAML Query" header line; the code
                        // samples are written as they stand.
                        _text = "//CAML Query \n" + Model.Query.QueryOutput;
                        _fileName = "CAML Query Syntax";
                        break;
                    case "Server OM":
                        _text = Model.Query.ServerOMCodeSyntax;
                        _fileName = "Server OM Query Syntax";
                        break;
                    case "Client OM":
                        _text = Model.Query.ClientOMCodeSyntax;
                        _fileName = "CLient OM Query Syntax";
                        break;
                    case "JS Client OM":
                        _text = Model.Query.JSClientOMCodeSyntax;
                        _fileName = "JS Client OM Query Syntax";
                        break;
                    case "Web Services":
                        _text = Model.Query.WebServiceCodeSyntax;
                        _fileName = "Web Services Query Syntax";
                        break;
                    case "Powershell":
                        _text = Model.Query.PowerShellCodeSyntax;
                        _fileName = "Powershell Query Syntax";
                        break;
                    default:
                        // An unmatched item leaves text and file name empty, and OpenFile is still
                        // called with them.
                        break;
                }
            }
            else
            {
                // With nothing selected the export falls back to the CAML query.
                _text = "//CAML Query \n" + Model.Query.QueryOutput;
                _fileName = "CAML Query Syntax";
            }
            Util.OpenFile(_text.Replace("\n", "\r\n"), "txt", _fileName);
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.Model.LoadResults();
        }

        private void lbMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // All six boxes are hidden first so that exactly one is visible after the switch;
            // Hidden keeps their layout space, unlike Collapsed.
            this.tbQuery.Visibility = this.tbClientOM.Visibility = this.tbServerOM.Visibility =
                this.tbWebService.Visibility = this.tbJSClientOM.Visibility = this.tbPowerShell.Visibility = Visibility.Hidden;
            var selection = (ListBoxItem)this.lbMode.SelectedItem;
            switch (selection.Content.ToString())
            {
                case "CAML":
                    this.tbQuery.Visibility = Visibility.Visible;
                    break;
                case "Server OM":
                    this.tbServerOM.Visibility = Visibility.Visible;
                    break;
                case "Client OM":
                    this.tbClientOM.Visibility = Visibility.Visible;
                    break;
                case "JS Client OM":
                    this.tbJSClientOM.Visibility = Visibility.Visible;
                    break;
                case "Web Services":
                    this.tbWebService.Visibility = Visibility.Visible;
                    break;
                case "Powershell":
                    this.tbPowerShell.Visibility = Visibility.Visible;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Clears the Grid
        /// </summary>
        public void ClearGrid()
        {
            Model.Data = null;
        }

    }
}
