using System;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;

using Cyrenex.Apps.CamlBuilder.Model;

namespace Cyrenex.Apps.CamlBuilder.ViewModel
{
    /// <summary>
    /// The condition and sort rows behind the Filters view. Query.WhereCondition and Query.OrderBy
    /// hold the rows' conditions and clauses in the rows' order.
    /// </summary>
    public class FiltersViewModel : ViewModelBase
    {
        private ObservableCollection<FilterViewModel> filters;
        private ObservableCollection<OrderByClauseViewModel> orderByClauses;

        public FiltersViewModel(Query query)
        {
            this.Query = query;
            this.Start();

            MessengerInstance.Register<AddFilterRequested>(this, m => Insert(this.Filters, this.Query.WhereCondition, m.AfterRow, this.NewFilter, f => f.WhereCondition));
            MessengerInstance.Register<DeleteFilterRequested>(this, m => Remove(this.Filters, this.Query.WhereCondition, m.Filter, this.NewFilter, f => f.WhereCondition));
            MessengerInstance.Register<AddOrderByRequested>(this, m => Insert(this.OrderByClauses, this.Query.OrderBy, m.AfterRow, this.NewOrderBy, o => o.OrderBy));
            MessengerInstance.Register<DeleteOrderByRequested>(this, m => Remove(this.OrderByClauses, this.Query.OrderBy, m.OrderBy, this.NewOrderBy, o => o.OrderBy));

            // A new list, or a cleared query, starts again from one empty row of each over the
            // list's fields.
            MessengerInstance.Register<ListChanged>(this, m => this.Start());
            MessengerInstance.Register<ResetQuery>(this, m => this.Start());
        }

        public Query Query { get; private set; }

        public ObservableCollection<FilterViewModel> Filters
        {
            get { return this.filters; }
            set { this.Set(ref this.filters, value); }
        }

        public ObservableCollection<OrderByClauseViewModel> OrderByClauses
        {
            get { return this.orderByClauses; }
            set { this.Set(ref this.orderByClauses, value); }
        }

        private void Start()
        {
            this.Query.WhereCondition.Clear();
            this.Query.OrderBy.Clear();
            this.Filters = new ObservableCollection<FilterViewModel>();
            this.OrderByClauses = new ObservableCollection<OrderByClauseViewModel>();
            Insert(this.Filters, this.Query.WhereCondition, null, this.NewFilter, f => f.WhereCondition);
            Insert(this.OrderByClauses, this.Query.OrderBy, null, this.NewOrderBy, o => o.OrderBy);
        }

        private FilterViewModel NewFilter()
        {
            return new FilterViewModel(new WhereCondition(), this.Query.AllFields.ToList());
        }

        private OrderByClauseViewModel NewOrderBy()
        {
            return new OrderByClauseViewModel(new OrderByClause(), this.Query.AllFields.ToList());
        }

        /// <summary>
        /// Puts a new row right after afterRow (first when there is none), and its part at the same
        /// place of the query's collection.
        /// </summary>
        private static void Insert<TRow, TPart>(ObservableCollection<TRow> rows, ObservableCollection<TPart> parts, TRow afterRow, Func<TRow> newRow, Func<TRow, TPart> part)
            where TRow : class
        {
            var index = afterRow == null ? 0 : rows.IndexOf(afterRow) + 1;
            var row = newRow();
            rows.Insert(index, row);
            parts.Insert(index, part(row));
        }

        /// <summary>
        /// Takes the row out; the last row is followed by a new empty one, so there is always a
        /// row to add from.
        /// </summary>
        private static void Remove<TRow, TPart>(ObservableCollection<TRow> rows, ObservableCollection<TPart> parts, TRow row, Func<TRow> newRow, Func<TRow, TPart> part)
            where TRow : class
        {
            var index = rows.IndexOf(row);
            rows.RemoveAt(index);
            parts.RemoveAt(index);
            if (rows.Count == 0)
            {
                Insert(rows, parts, null, newRow, part);
            }
        }
    }
}
