/*
 * Keeps the selected list's view fields in step with check boxes. Once loaded with a MainViewModel
 * as DataContext, it replaces that with an SPFieldModel over the same Query. Each check box's
 * Checked and Unchecked events then add or remove the Field it is bound to in Query.ViewFields.
 */
namespace Cyrenex.Apps.CamlBuilder.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.SharePoint.Client;
    using ViewModel;

    /// <summary>
    /// Interaction logic for Fields.xaml: the selected list's fields, each checked into or out of
    /// Query.ViewFields.
    /// </summary>
    public partial class Fields : UserControl
    {
        public SPFieldModel Model
        {
            get { return this.DataContext as SPFieldModel; }
            set { this.DataContext = value; }
        }

        public Fields()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is MainViewModel)
            {
                // Setting Model replaces the DataContext, so on later Loaded events the test above
                // fails and no second model is made.
                this.Model = new SPFieldModel() { Query = ((MainViewModel)this.DataContext).Query };
            }
        }

        private void Field_Checked(object sender, RoutedEventArgs e)
        {
            // The check box's DataContext is the Field of its row, the same object that Unchecked
            // later removes.
            this.Model.Query.ViewFields.Add((Field)((CheckBox)sender).DataContext);
        }

        private void Field_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Model.Query.ViewFields.Remove((Field)((CheckBox)sender).DataContext);
        }
    }
}
