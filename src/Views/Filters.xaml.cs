/*
 * Hosts the condition rows and the sort rows. On load, it replaces the inherited MainViewModel
 * DataContext with a FiltersViewModel over the same Query. Each row's add or delete button calls
 * its own row view model, which only sends a message that the FiltersViewModel handles.
 */
namespace Cyrenex.Apps.CamlBuilder.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using ViewModel;

    /// <summary>
    /// Interaction logic for Filters.xaml: the condition rows, then the sort rows.
    /// </summary>
    public partial class Filters : UserControl
    {
        public FiltersViewModel Model
        {
            get { return this.DataContext as FiltersViewModel; }
            set { this.DataContext = value; }
        }

        public Filters()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is MainViewModel)
            {
                // Building the FiltersViewModel clears Query's conditions and sorts and registers
                // its message handlers. Because this replaces the DataContext, a later Loaded
                // event does not build another one and clear the query again.
                this.Model = new FiltersViewModel(((MainViewModel)this.DataContext).Query);
            }
        }

        /// <summary>
        /// The button's DataContext is the row it sits in, so the new row goes right after that
        /// one.
        /// </summary>
        private void AddFilter_Click(object sender, RoutedEventArgs e)
        {
            ((FilterViewModel)((Button)sender).DataContext).AddFilter();
        }

        private void DeleteFilter_Click(object sender, RoutedEventArgs e)
        {
            ((FilterViewModel)((Button)sender).DataContext).DeleteFilter();
        }

        private void AddOrderBy_Click(object sender, RoutedEventArgs e)
        {
            ((OrderByClauseViewModel)((Button)sender).DataContext).AddOrderByClause();
        }

        private void DeleteOrderBy_Click(object sender, RoutedEventArgs e)
        {
            ((OrderByClauseViewModel)((Button)sender).DataContext).DeleteOrderByClause();
        }
    }
}
