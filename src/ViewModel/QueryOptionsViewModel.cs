/*
 * Exposes the shared query to the query-options view, together with a flag telling whether the
 * selected list is external. The flag is recomputed on every ListChanged message. Change notices
 * go through this class's own PropertyChanged event, not through the base class mechanism.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using GalaSoft.MvvmLight;

using Cyrenex.Apps.CamlBuilder.Model;
using Microsoft.SharePoint.Client;

namespace Cyrenex.Apps.CamlBuilder.ViewModel
{
    public class QueryOptionsViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private Query query;
        private bool isExternalList;

        public QueryOptionsViewModel()
        {
            // Case-sensitive substring test on the template name; it needs Query.SelectedList to
            // be set when the message is sent.
            MessengerInstance.Register<ListChanged>(this, l => { this.IsExternalList = this.Query.SelectedList.ListTemplate.Contains("External"); });
        }

        public Query Query
        {
            get { return query; }
            set 
            { 
                query = value;

                NotifyPropertyChanged("Query");
            }
        }

        public bool IsExternalList
        {
            get { return this.isExternalList; }
            set 
            { 
                this.isExternalList = value; 
                
                NotifyPropertyChanged("IsExternalList");
            }
        }

        /// <summary>
        /// Hides the base event; because the class lists INotifyPropertyChanged again, interface
        /// subscribers are bound to this event, so NotifyPropertyChanged must raise it.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
