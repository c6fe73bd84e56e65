namespace Cyrenex.Apps.CamlBuilder.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ListInfo.xaml: the selected list and its fields, read from the
    /// inherited MainViewModel's Query.
    /// </summary>
    public partial class ListInfo : UserControl
    {
        public ListInfo()
        {
            InitializeComponent();
        }
    }
}
