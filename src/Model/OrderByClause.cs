/*
 * One sort row whose field and direction raise change notifications, which Query follows to
 * rebuild its output.
 */
using GalaSoft.MvvmLight;
using Microsoft.SharePoint.Client;

namespace Cyrenex.Apps.CamlBuilder.Model
{
    /// <summary>
    /// One sort row: a field and "Ascending" or "Descending".
    /// </summary>
    public class OrderByClause : ObservableObject
    {
        private Field field;
        /// <summary>
        /// New rows start ascending; the value is free text and is not checked against the two
        /// directions.
        /// </summary>
        private string sortOrder = "Ascending";

        public Field Field
        {
            get { return this.field; }
            set { this.Set(ref this.field, value); }
        }

        public string SortOrder
        {
            get { return this.sortOrder; }
            set { this.Set(ref this.sortOrder, value); }
        }
    }
}
