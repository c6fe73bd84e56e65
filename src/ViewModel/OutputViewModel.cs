/*
 * Holds query results for display. LoadResults runs SPHelper.GetItems on a background task, then
 * hands the resulting DataView to the UI thread. Assigning Data cascades into RowCount, which sets
 * IsValidData, and into the NoDataFound text, so the bound views update together. A ListChanged
 * message clears both the output text and the results. Query must therefore be assigned before
 * that message arrives or before LoadResults is called.
 */
using System;
using System.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Threading;
using System.Threading.Tasks;

using Cyrenex.Apps.CamlBuilder.Model;

namespace Cyrenex.Apps.CamlBuilder.ViewModel
{
    public class OutputViewModel : ViewModelBase
    {
        private DataView data;
        private int rowCount;
        private bool isValidData;
        private string noDataFound = "";

        public OutputViewModel()
        {
            // Switching lists discards the previous results; the handler dereferences Query, so it
            // must already be set.
            MessengerInstance.Register<ListChanged>(this, l => 
            {
                Query.QueryOutput = string.Empty;
                this.Data = null;
            });
        }
        
        public Query Query { get; set; }

        public DataView Data
        {
            get { return data; }
            set 
            {
                data = value;

                // For example, a table with 0 rows gives RowCount 0, IsValidData false and the "No
                // results found!" text, while 5 rows give IsValidData true and an empty text.
                if (data != null)
                {
                    RowCount = data.Table.Rows.Count;

                    if (rowCount == 0)
                    {
                        NoDataFound = "No results found!";
                    }
                    else
                    {
                        NoDataFound = string.Empty;
                    }
                }
                else
	            {
                    // Clearing results also clears the message, so neither a count nor "no
                    // results" is shown.
                    RowCount = 0;

                    NoDataFound = string.Empty;
	            }
                
                RaisePropertyChanged("Data"); 
            }
        }

        public int RowCount
        {
            get { return rowCount; }
            set 
            { 
                rowCount = value;

                IsValidData = (rowCount > 0);

                RaisePropertyChanged("RowCount"); 
            }
        }

        public bool IsValidData
        {
            get { return isValidData; }
            set 
            { 
                isValidData = value;

                RaisePropertyChanged("IsValidData"); 
            }
        }

        public string NoDataFound
        {
            get { return noDataFound; }
            set 
            { 
                noDataFound = value;

                RaisePropertyChanged("NoDataFound"); 
            }
        }

        public void LoadResults()
        {
            // Marks the shared query busy until the continuation below finishes.
            Query.IsInProgress = true;

            Task.Factory.StartNew<DataTable>(() =>
            {
                return new SPHelper().GetItems(Query);
            }).ContinueWith(t1 =>
            {
                // The continuation runs on a pool thread, so a successful result is marshalled to
                // the UI dispatcher before Data is set.
                if (t1.Exception == null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => 
                    { 
                        this.Data = t1.Result.DefaultView; 
                    }));

                    // This can run before the dispatched assignment above has executed.
                    Query.IsInProgress = false;
                }
                else
                {
                    // On failure the results are cleared, an error text replaces the no-data
                    // message, and the exception is logged.
                    this.Data = null;
                    this.NoDataFound = "Problem in loading results!";

                    Query.IsInProgress = false;

                    Logger.Instance.Log(LogMessageType.Error, t1.Exception);
                }
            });
        }
    }
}
