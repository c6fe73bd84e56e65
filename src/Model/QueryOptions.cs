/*
 * Holds every option of the query as a notifying property, so each change raises PropertyChanged,
 * which Query follows to rebuild its outputs. The flags are independent booleans: setting one
 * folder choice leaves the others as they are. ClearPropertyValues resets all of them through
 * their own setters by reflection.
 */
using System.Reflection;
using GalaSoft.MvvmLight;

namespace Cyrenex.Apps.CamlBuilder.Model
{
    /// <summary>
    /// The query options and the folder choices QueryBuilder reads. One folder choice is set at a
    /// time; the SubFolder ones apply with QueryInSubFolder and a SubFolder path.
    /// </summary>
    public class QueryOptions : ObservableObject
    {
        /// <summary>
        /// All flags start false, SubFolder null and RowLimit 0, the same values
        /// ClearPropertyValues sets back.
        /// </summary>
        private bool includeAttachmentUrls;
        private bool includeAttachmentVersion;
        private bool includeMandatoryColumns;
        private bool utcDate;
        private bool expandUserField;
        private bool fileAndFolderOptions;
        private bool queryFilesAndFoldersInRootFolder;
        private bool queryFilesAndFoldersInAllFolders;
        private bool queryFilesAndFoldersInSubFolder;
        private bool queryFilesAndFoldersInAllSubFolders;
        private bool queryOnlyFilesInRootFolder;
        private bool queryOnlyFilesInAllFolders;
        private bool queryOnlyFilesInSubFolder;
        private bool queryOnlyFilesInAllSubFolders;
        private bool queryOnlyFoldersInRootFolder;
        private bool queryOnlyFoldersInAllFolders;
        private bool queryOnlyFoldersInSubFolder;
        private bool queryOnlyFoldersInAllSubFolders;
        private bool queryInSubFolder;
        /// <summary>
        /// Free text, null until set; nothing here checks it against the flags.
        /// </summary>
        private string subFolder;
        /// <summary>
        /// Query writes a RowLimit only when this is above zero, so 0 or a negative value adds no
        /// row limit to the code texts.
        /// </summary>
        private int rowLimit;

        /// <summary>
        /// Set raises PropertyChanged only when the value actually changes, so assigning the same
        /// value again does not rebuild the query.
        /// </summary>
        public bool IncludeAttachmentUrls
        {
            get { return this.includeAttachmentUrls; }
            set { this.Set(ref this.includeAttachmentUrls, value); }
        }

        public bool IncludeAttachmentVersion
        {
            get { return this.includeAttachmentVersion; }
            set { this.Set(ref this.includeAttachmentVersion, value); }
        }

        public bool IncludeMandatoryColumns
        {
            get { return this.includeMandatoryColumns; }
            set { this.Set(ref this.includeMandatoryColumns, value); }
        }

        public bool UtcDate
        {
            get { return this.utcDate; }
            set { this.Set(ref this.utcDate, value); }
        }

        public bool ExpandUserField
        {
            get { return this.expandUserField; }
            set { this.Set(ref this.expandUserField, value); }
        }

        /// <summary>
        /// Set independently of the folder choices below; none of them reads or changes it.
        /// </summary>
        public bool FileAndFolderOptions
        {
            get { return this.fileAndFolderOptions; }
            set { this.Set(ref this.fileAndFolderOptions, value); }
        }

        /// <summary>
        /// Twelve folder choices follow (files and folders, only files, only folders, each in the
        /// root folder, all folders, a subfolder or all subfolders); each setter touches only its
        /// own field.
        /// </summary>
        public bool QueryFilesAndFoldersInRootFolder
        {
            get { return this.queryFilesAndFoldersInRootFolder; }
            set { this.Set(ref this.queryFilesAndFoldersInRootFolder, value); }
        }

        public bool QueryFilesAndFoldersInAllFolders
        {
            get { return this.queryFilesAndFoldersInAllFolders; }
            set { this.Set(ref this.queryFilesAndFoldersInAllFolders, value); }
        }

        public bool QueryFilesAndFoldersInSubFolder
        {
            get { return this.queryFilesAndFoldersInSubFolder; }
            set { this.Set(ref this.queryFilesAndFoldersInSubFolder, value); }
        }

        public bool QueryFilesAndFoldersInAllSubFolders
        {
            get { return this.queryFilesAndFoldersInAllSubFolders; }
            set { this.Set(ref this.queryFilesAndFoldersInAllSubFolders, value); }
        }

        public bool QueryOnlyFilesInRootFolder
        {
            get { return this.queryOnlyFilesInRootFolder; }
            set { this.Set(ref this.queryOnlyFilesInRootFolder, value); }
        }

        public bool QueryOnlyFilesInAllFolders
        {
            get { return this.queryOnlyFilesInAllFolders; }
            set { this.Set(ref this.queryOnlyFilesInAllFolders, value); }
        }

        public bool QueryOnlyFilesInSubFolder
        {
            get { return this.queryOnlyFilesInSubFolder; }
            set { this.Set(ref this.queryOnlyFilesInSubFolder, value); }
        }

        public bool QueryOnlyFilesInAllSubFolders
        {
            get { return this.queryOnlyFilesInAllSubFolders; }
            set { this.Set(ref this.queryOnlyFilesInAllSubFolders, value); }
        }

        public bool QueryOnlyFoldersInRootFolder
        {
            get { return this.queryOnlyFoldersInRootFolder; }
            set { this.Set(ref this.queryOnlyFoldersInRootFolder, value); }
        }

        public bool QueryOnlyFoldersInAllFolders
        {
            get { return this.queryOnlyFoldersInAllFolders; }
            set { this.Set(ref this.queryOnlyFoldersInAllFolders, value); }
        }

        public bool QueryOnlyFoldersInSubFolder
        {
            get { return this.queryOnlyFoldersInSubFolder; }
            set { this.Set(ref this.queryOnlyFoldersInSubFolder, value); }
        }

        public bool QueryOnlyFoldersInAllSubFolders
        {
            get { return this.queryOnlyFoldersInAllSubFolders; }
            set { this.Set(ref this.queryOnlyFoldersInAllSubFolders, value); }
        }

        public bool QueryInSubFolder
        {
            get { return this.queryInSubFolder; }
            set { this.Set(ref this.queryInSubFolder, value); }
        }

        public string SubFolder
        {
            get { return this.subFolder; }
            set { this.Set(ref this.subFolder, value); }
        }

        public int RowLimit
        {
            get { return this.rowLimit; }
            set { this.Set(ref this.rowLimit, value); }
        }

        /// <summary>
        /// Back to no options: every value to its default.
        /// </summary>
        public void ClearPropertyValues()
        {
            // Reflects over the public properties of the runtime type, so a property added here or
            // in a subclass is reset too without changing this loop.
            foreach (PropertyInfo property in this.GetType().GetProperties())
            {
                // Strings become null and value types take their default from
                // Activator.CreateInstance: false for the flags, 0 for RowLimit. Each assignment
                // goes through the setter, so each changed value raises its own PropertyChanged
                // and Query rebuilds once per change. A property of another reference type would
                // get a new instance from its parameterless constructor, or this would throw if it
                // has none.
                property.SetValue(this, property.PropertyType == typeof(string) ? null : System.Activator.CreateInstance(property.PropertyType));
            }
        }
    }
}
