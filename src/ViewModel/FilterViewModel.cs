using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using GalaSoft.MvvmLight;

using Cyrenex.Apps.CamlBuilder.Model;
using Microsoft.SharePoint.Client;

namespace Cyrenex.Apps.CamlBuilder.ViewModel
{
    /// <summary>
    /// One condition row. Like OrderByClauseViewModel, it only requests adding or deleting a row
    /// over the messenger.
    /// </summary>
    public class FilterViewModel : ViewModelBase
    {
        public List<Field> Fields { get; set; }

        /// <summary>
        /// The Operator members by name (what the condition keeps) with their Display names.
        /// </summary>
        public List<KeyValuePair<string, string>> Operators { get; set; }

        public List<string> ComparisonOperators { get; set; }

        public WhereCondition WhereCondition { get; set; }

        public FilterViewModel(WhereCondition whereCondition, List<Field> fields)
        {
            this.Fields = fields;

            this.WhereCondition = whereCondition;

            this.Operators = Enum.GetNames(typeof(Operator))
                .Select(n => new KeyValuePair<string, string>(n, ((DisplayAttribute)typeof(Operator).GetField(n).GetCustomAttributes(typeof(DisplayAttribute), false)[0]).Name))
                .ToList();

            this.ComparisonOperators = new List<string>() { "And", "Or" };
        }

        internal void AddFilter()
        {
            MessengerInstance.Send<AddFilterRequested>(new AddFilterRequested() { AfterRow = this });
        }

        internal void DeleteFilter()
        {
            MessengerInstance.Send<DeleteFilterRequested>(new DeleteFilterRequested() { Filter = this });
        }
    }
}
