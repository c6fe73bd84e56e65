/*
 * Checks how the view models keep the shared Query and their own lists in step. ClearAll on the
 * query, and ListChanged messages through the MVVM Light messenger, reset fields, output and
 * options. Filter and sort rows are added and removed and must mirror the query's lists in order.
 * Each model must be built after its Query is set and before the message is sent, because only
 * registered models react.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

using Cyrenex.Apps.CamlBuilder.Model;
using Cyrenex.Apps.CamlBuilder.ViewModel;

namespace Cyrenex.Apps.CamlBuilder.Tests
{
    public class ViewModelTests
    {
        public ViewModelTests()
        {
            // Clears the registrations left by earlier tests, so only this test's models receive
            // ListChanged.
            Messenger.Reset();
        }

        [Fact]
        public void ClearAllEmptiesTheQueryAndResetsTheFieldList()
        {
            var query = Sample.QueryOn("Projects");
            var fields = new SPFieldModel { Query = query };
            query.ViewFields.Add(query.AllFields[1]);
            query.WhereCondition.Add(new WhereCondition { Field = query.AllFields[1], Operator = "IsNotNull" });
            query.OrderBy.Add(new OrderByClause { Field = query.AllFields[1] });
            query.QueryOptions.RowLimit = 10;

            // ClearAll empties the three lists, sets RowLimit back to 0 and blanks all six
            // outputs, while the field model keeps the query's fields.
            query.ClearAll();

            Assert.Empty(query.ViewFields);
            Assert.Empty(query.WhereCondition);
            Assert.Empty(query.OrderBy);
            Assert.Equal(0, query.QueryOptions.RowLimit);
            Assert.All(new[] { query.QueryOutput, query.ClientOMCodeSyntax, query.JSClientOMCodeSyntax, query.ServerOMCodeSyntax, query.WebServiceCodeSyntax, query.PowerShellCodeSyntax }, Assert.Empty);
            Assert.Equal(query.AllFields, fields.AllFields);
        }

        [Fact]
        public void ListChangedReachesTheFieldOutputAndOptionModels()
        {
            var query = Sample.QueryOn("Projects");
            // Template 600 makes options report an external list; template 100 later clears that
            // flag.
            query.SelectedList.ListTemplateID = 600;
            query.ViewFields.Add(query.AllFields[1]);
            query.QueryOptions.ExpandUserField = true;
            var fields = new SPFieldModel { Query = query };
            var output = new OutputViewModel { Query = query, Data = new DataTable().DefaultView };
            var options = new QueryOptionsViewModel { Query = query };

            // ListChanged clears the view fields and ExpandUserField, empties QueryOutput and sets
            // the output's Data to null.
            Messenger.Default.Send(new ListChanged());

            Assert.Empty(query.ViewFields);
            Assert.False(query.QueryOptions.ExpandUserField);
            Assert.Equal(query.AllFields, fields.AllFields);
            Assert.Equal(string.Empty, query.QueryOutput);
            Assert.Null(output.Data);
            Assert.True(options.IsExternalList);

            query.SelectedList.ListTemplateID = 100;
            Messenger.Default.Send(new ListChanged());
            Assert.False(options.IsExternalList);
        }

        [Fact]
        public void RowsKeepTheQuerysConditionsAndSortInTheirOrder()
        {
            var query = Sample.QueryOn("Projects");
            // The model starts with one filter row and one sort row.
            var model = new FiltersViewModel(query);
            var first = model.Filters[0];
            Assert.Contains(new KeyValuePair<string, string>("Geq", "Greater than or equal to"), first.Operators);

            first.AddFilter();
            var last = model.Filters[1];
            // AddFilter inserts right after the row it is called on, so a second add from the
            // first row pushes the earlier new row to index 2.
            first.AddFilter();
            Assert.Same(last, model.Filters[2]);
            // After each add and delete, the rows' conditions match query.WhereCondition in the
            // same order.
            Assert.Equal(model.Filters.Select(f => f.WhereCondition), query.WhereCondition);
            model.Filters[1].DeleteFilter();
            Assert.Equal(new[] { first, last }, model.Filters);
            Assert.Equal(model.Filters.Select(f => f.WhereCondition), query.WhereCondition);

            var sort = model.OrderByClauses[0];
            sort.AddOrderByClause();
            sort.AddOrderByClause();
            model.OrderByClauses[2].DeleteOrderByClause();
            Assert.Equal(2, model.OrderByClauses.Count);
            Assert.Equal(model.OrderByClauses.Select(o => o.OrderBy), query.OrderBy);

            query.AllFields = new SPHelper(Sample.Demo).GetFields("Documents");
            // With a new field list, ListChanged collapses the filters to one row using those
            // fields, and the query's lists are rebuilt to match.
            Messenger.Default.Send(new ListChanged());
            Assert.Equal(query.AllFields, Assert.Single(model.Filters).Fields);
            Assert.Equal(query.WhereCondition, model.Filters.Select(f => f.WhereCondition));
            Assert.Equal(query.OrderBy, model.OrderByClauses.Select(o => o.OrderBy));

            // Deleting the only sort row replaces it with a new one, and the query's OrderBy holds
            // that row's clause.
            model.OrderByClauses[0].DeleteOrderByClause();
            Assert.NotSame(sort, Assert.Single(model.OrderByClauses));
            Assert.Same(model.OrderByClauses[0].OrderBy, Assert.Single(query.OrderBy));
        }
    }
}
