using GalaSoft.MvvmLight;
using Microsoft.SharePoint.Client;

namespace Cyrenex.Apps.CamlBuilder.Model
{
    /// <summary>
    /// One filter row. Operator holds the Operator enum member's name, which is the CAML element
    /// name; ComparisonOperator ("And" or "Or") joins this row to the next one.
    /// </summary>
    public class WhereCondition : ObservableObject
    {
        private Field field;
        private string op;
        private string fieldValue;
        private string comparisonOperator = "And";

        public Field Field
        {
            get { return this.field; }
            set { this.Set(ref this.field, value); }
        }

        public string Operator
        {
            get { return this.op; }
            set { this.Set(ref this.op, value); }
        }

        public string FieldValue
        {
            get { return this.fieldValue; }
            set { this.Set(ref this.fieldValue, value); }
        }

        public string ComparisonOperator
        {
            get { return this.comparisonOperator; }
            set { this.Set(ref this.comparisonOperator, value); }
        }

        /// <summary>
        /// A field and an operator are needed, and a value unless the operator takes none or the
        /// field's type fills its own (the current user for User, "0" for Boolean).
        /// </summary>
        public bool IsValid()
        {
            if (this.Field == null || string.IsNullOrEmpty(this.Operator))
            {
                return false;
            }

            return this.Operator == "IsNull" || this.Operator == "IsNotNull" ||
                   this.Field.FieldType == "User" || this.Field.FieldType == "Boolean" ||
                   !string.IsNullOrEmpty(this.FieldValue);
        }
    }
}
