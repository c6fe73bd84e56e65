/*
 * Message types passed between view models through the MVVM Light messenger, so senders and
 * receivers never hold references to each other. The empty classes are bare signals. The others
 * carry the row or collection the receiver should act on.
 */
using System.Collections.ObjectModel;

using Cyrenex.Apps.CamlBuilder.ViewModel;
using Cyrenex.Apps.CamlBuilder.Model;

namespace Cyrenex.Apps.CamlBuilder.ViewModel
{
    public class ListChanged
    {

    }

    public class ConnectionsChanged
    {
        public ObservableCollection<Connection> Connections { get; set; }
    }

    public class ConnectedToSP
    {

    }

    /// <summary>
    /// Reset Query object
    /// </summary>
    public class ResetQuery
    {

    }

    public class AddFilterRequested
    {
        public FilterViewModel AfterRow { get; set; }
    }

    public class DeleteFilterRequested
    {
        public FilterViewModel Filter { get; set; }
    }
    
    public class AddOrderByRequested
    {
        /// <summary>
        /// OrderByClauseViewModel.AddOrderByClause sets this to the requesting row itself.
        /// </summary>
        public OrderByClauseViewModel AfterRow { get; set; } 
    }

    public class DeleteOrderByRequested
    {
        /// <summary>
        /// Set by OrderByClauseViewModel.DeleteOrderByClause to the row asking to be removed.
        /// </summary>
        public OrderByClauseViewModel OrderBy { get; set; }
    }
}
