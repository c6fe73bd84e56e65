/*
 * Binds one order-by row of the query: the field choices, the sort direction and the clause
 * itself. Add and delete requests are not handled here. They go out as messenger messages that
 * carry this row, and whichever view model owns the row list registers for them.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;

using Cyrenex.Apps.CamlBuilder.Model;
using Microsoft.SharePoint.Client;

namespace Cyrenex.Apps.CamlBuilder.ViewModel
{
    public class OrderByClauseViewModel : ViewModelBase
    {
        public List<Field> Fields { get; set; }

        public List<string> SortOrder { get; set; }

        public OrderByClause OrderBy { get; set; }

        public OrderByClauseViewModel(OrderByClause orderBy, List<Field> fields)
        {
            this.Fields = fields;

            this.OrderBy = orderBy;

            // The direction choices are fixed strings, and each row gets its own new list.
            this.SortOrder = new List<string>() { "Ascending", "Descending" };
        }

        internal void AddOrderByClause()
        {
            // Sending this row lets the receiver find the position after which the new clause
            // goes.
            MessengerInstance.Send<AddOrderByRequested>(new AddOrderByRequested() { AfterRow = this });
        }

        internal void DeleteOrderByClause()
        {
            MessengerInstance.Send<DeleteOrderByRequested>(new DeleteOrderByRequested() { OrderBy = this });
        }
    }
}
