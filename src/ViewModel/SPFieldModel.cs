/*
 * Keeps a bindable copy of the selected list's fields. On ListChanged it first empties the query's
 * view fields and resets its options, then copies Query.AllFields into a new collection. On
 * ResetQuery it only rebuilds that copy. In both cases a fresh collection is assigned, not the old
 * one cleared, so the AllFields setter raises the change notice.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using Microsoft.SharePoint.Client;

using Cyrenex.Apps.CamlBuilder.Model;

namespace Cyrenex.Apps.CamlBuilder.ViewModel
{
    public class SPFieldModel : ViewModelBase
    {
        ObservableCollection<Field> allFields;
        private Query query;

        public SPFieldModel()
        {
            MessengerInstance.Register<ListChanged>(this, n => 
            {
                // View fields and options from the previous list would not apply to the new one,
                // so they are dropped before the field list is refreshed.
                this.Query.ViewFields.Clear();
                this.Query.QueryOptions.ClearPropertyValues();

                this.AllFields = new ObservableCollection<Field>();

                foreach (var fld in this.Query.AllFields)
                {
                    this.AllFields.Add(fld);
                }
            });

            // Here the query's view fields and options are left alone; only the available-field
            // list is rebuilt from Query.AllFields.
            MessengerInstance.Register<ResetQuery>(this, n =>
            {
                this.AllFields = new ObservableCollection<Field>();

                foreach (var fld in this.Query.AllFields)
                {
                    this.AllFields.Add(fld);
                }
            });
        }

        public ObservableCollection<Field> AllFields
        {
            get
            {
                return this.allFields;
            }
            set
            {
                this.allFields = value;
                RaisePropertyChanged("AllFields");
            }
        }

        public Query Query
        {
            get
            {
                return this.query;
            }
            set
            {
                // Assigning the same instance again raises no notification.
                if (value != this.query)
                {
                    this.query = value;

                    RaisePropertyChanged("Query");
                }
            }
        }
    }
}
