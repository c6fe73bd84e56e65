using System.ComponentModel.DataAnnotations;

namespace Cyrenex.Apps.CamlBuilder.Model
{
    /// <summary>
    /// NONE marks tree nodes that are not a web, list or library.
    /// </summary>
    public enum NodeType
    {
        WEB = 0,
        LIST = 1,
        LIBRARY = 2,
        NONE = 3
    }
    /// <summary>
    /// Names follow SharePoint field type names; values are fixed explicitly so reordering members
    /// does not change them.
    /// </summary>
    public enum DataType
    {
        Attachments = 0,
        Boolean = 1,
        Choice = 2,
        Computed = 3,
        Counter = 4,
        DateTime = 5,
        Lookup = 6,
        LookupMulti = 7,
        MultiChoice = 8,
        Number = 9,
        Text = 10,
        User = 11,
        UserMulti = 12,
        Note = 13
    }
    /// <summary>
    /// Member names match the CAML comparison element names, such as Eq, Geq or BeginsWith, while
    /// the Display Name holds the label shown to the user. IsNull and IsNotNull take no value;
    /// Includes and NotIncludes apply to multi-value fields.
    /// </summary>
    public enum Operator
    {
        [Display(Name = "Equals")]
        Eq = 0,
        [Display(Name = "Not Equals")]
        Neq = 1,
        [Display(Name = "Greater Than")]
        Gt = 2,
        [Display(Name = "Greater than or equal to")]
        Geq = 3,
        [Display(Name = "Less Than")]
        Lt = 4,
        [Display(Name = "Less than or equal to")]
        Leq = 5,
        [Display(Name = "Is Null")]
        IsNull = 6,
        [Display(Name = "Is Not Null")]
        IsNotNull = 7,
        [Display(Name = "Begins With")]
        BeginsWith = 8,
        [Display(Name = "Contains")]
        Contains = 9,
        [Display(Name = "In")]
        In = 10,
        [Display(Name = "Includes")]
        Includes = 11,
        [Display(Name = "Not Includes")]
        NotIncludes = 12
    }
    public enum SortOrder
    {
        Ascending = 0,
        Descending = 1
    }
    /// <summary>
    /// One value per output style the tool can generate; CAML, at 0, is the default for an unset
    /// value.
    /// </summary>
    public enum OutputType
    {
        CAML = 0,
        ClientOM = 1,
        JSClientOM = 2,
        ServerOM = 3,
        WebServices = 4,
        PowerShell = 5
    }
    public enum LogMessageType
    {
        Warning = 0,
        Error = 1,
        Info = 2
    }
    public enum SharePointEnvironment
    {
        SharePointOnline = 0,
        SharePointOnPremise = 1,
    }

    /// <summary>
    /// Values follow SharePoint list template IDs, so they must not be renumbered.
    /// UnspecifiedListType, at 0, is the default when no template is known.
    /// </summary>
    public enum ListTemplateType
    {
        UnspecifiedListType = 0,
        Customlist = 100, //A list based on the Generic List base list template.
        Documentlibrary = 101, 
        Survey = 102, //A list based on the Survey base list template.
        Links = 103, //A list based on the Links List base list template.
        Announcements = 104, //A list based on the Announcements List base list template.
        Contacts = 105, //A list based on the Contacts List base list template.
        Calendar = 106, //A list based on the Calendar List base list template.
        Tasks = 107, //A list based on the Tasks List list template.
        Discussionboard = 108, //A list based on the Discussion Board base list template.
        Picturelibrary = 109, //A list based on the Picture Library base list template.
        Datasourcesforasite = 110, //A list based on the Data Sources for a Site list template.
        Sitetemplategallery = 111, //A list based on the Site Template Gallery base list template.
        UserInformation = 112, //A list based on the User Information List list template.
        WebPartgallery = 113, //A list based on the Web Part Gallery base list template.
        ListTemplategallery = 114, //A list based on the List Template Gallery base list template.
        XMLFormlibrary = 115, //A list based on the XML Form Library base list template.
        MasterPagegallery = 116, //A list based on the Master Page Gallery base list template.
        NoCodeWorkflows = 117, //A list based on the No-Code Workflow base list template.
        CustomWorkflowProcess = 118, //A list based on the Custom Workflow Process base list template.
        WikiPageLibrary = 119, //A list based on the Wiki Page Library base list template.
        Customgridforalist = 120, //A list based on the Custom Grid for a List base list template.
        Solutions = 121, //A list based on the Solutions base list template.
        /// <summary>
        /// Members are not in numeric order, for example MicroFeed 544 comes after 2100; order does
        /// not matter because every value is explicit.
        /// </summary>
        NoCodePublicWorkflow = 122, Themes = 123, DesignCatalog = 124, AppDataCatalog = 125, Dataconnectionlibrary = 130, WorkflowHistory = 140, ProjectTasks = 150, HelpLibrary = 151, AccessRequestList = 160, PromotedLinks = 170, TaskswithTimelineandHierarchy = 171, MaintenanceLogsLibrary = 175, MeetingSeries = 200, Agenda = 201, Attendees = 202, Decisions = 204, Objectives = 207, TextBox = 210, ThingsToBring = 211, WorkspacePages = 212, Sites = 300, Posts = 301, Comments = 302, Categories = 303, AccessServicesApplicationLog = 398, AccessServicesSystemObjects = 399, Facility = 402, Whereabouts = 403, CallTrack = 404, Circulation = 405, Timecard = 420, Holidays = 421, SampleKPI = 432, ReportsLibrary = 433, ReferenceLibrary = 434, IMEDictionary = 499, External = 600, MySiteDocumentLibrary = 700, Pages = 850, AssetLibrary = 851, Issuetracking = 1100, AdministratorTasks = 1200, HealthRules = 1220, HealthReports = 1221, DraftAppslibraryinDeveloperSite = 1230, TranslationManagementLibrary = 1300, LanguagesAndTranslations = 1301,
        PowerpointSlideLibrary = 2100,
        /// <summary>
        /// This ID lies between AccessServicesSystemObjects and Facility in numeric terms, despite
        /// its place in the list.
        /// </summary>
        MicroFeed = 544, //Microblog service, used by SPFeed.MicroFeedList singleton.
        ConvertedForms = 10102,
    }
    public enum SiteStatus
    {
        Created = 0,
        Updated = 1
    }
}
