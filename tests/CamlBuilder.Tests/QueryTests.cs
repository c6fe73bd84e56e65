/*
 * Builds queries on the sample site's Projects and Documents lists and checks what they produce.
 * The checks cover the indented CAML in QueryOutput, the single-line view XML from QueryBuilder,
 * the five code texts, the rows that SPHelper returns, and how the output changes as condition
 * rows are edited. Sample.QueryOn sets the selected list and its fields the way choosing a list
 * does. Each test starts from a new Query, so no state carries between them.
 */
using System.Data;
using System.Linq;
using Xunit;

using Cyrenex.Apps.CamlBuilder.Model;

namespace Cyrenex.Apps.CamlBuilder.Tests
{
    public class QueryTests
    {
        /// <summary>
        /// Same URL as Sample.Demo.SiteUrl, which each code text places in its connection line.
        /// </summary>
        private const string Site = "http://localhost/sites/demo";

        /// <summary>
        /// Each condition's ComparisonOperator joins it to the next condition, so the last one
        /// needs none.
        /// </summary>
        private static Query ProjectsQuery()
        {
            var query = Sample.QueryOn("Projects");
            query.ViewFields.Add(Sample.Field("Projects", "Title"));
            query.ViewFields.Add(Sample.Field("Projects", "Budget"));
            query.WhereCondition.Add(new WhereCondition { Field = Sample.Field("Projects", "Title"), Operator = "Eq", FieldValue = "Website Redesign", ComparisonOperator = "And" });
            // Title And StartDate is nested inside the Or that joins Owner, so joins group from
            // the left.
            query.WhereCondition.Add(new WhereCondition { Field = Sample.Field("Projects", "StartDate"), Operator = "Geq", FieldValue = "02/01/2026", ComparisonOperator = "Or" });
            // An empty value on the Owner field is not dropped; it becomes a UserID element of
            // Type Integer.
            query.WhereCondition.Add(new WhereCondition { Field = Sample.Field("Projects", "Owner"), Operator = "Eq", FieldValue = "" });
            // Descending is written as Ascending="FALSE".
            query.OrderBy.Add(new OrderByClause { Field = Sample.Field("Projects", "Budget"), SortOrder = "Descending" });
            query.QueryOptions.RowLimit = 3;
            query.QueryOptions.ExpandUserField = true;
            return query;
        }

        [Fact]
        public void CamlHoldsViewFieldsSortOptionsAndJoinedConditions()
        {
            // Sections come in the order ViewFields, OrderBy, QueryOptions, Where, indented by two
            // spaces, with one line break before and after. The date value is turned into an ISO
            // UTC value with IncludeTimeValue false.
            Assert.Equal(string.Join("\n",
                "",
                "  <ViewFields>",
                "    <FieldRef Name=\"Title\" />",
                "    <FieldRef Name=\"Budget\" />",
                "  </ViewFields>",
                "  <OrderBy>",
                "    <FieldRef Name=\"Budget\" Ascending=\"FALSE\" />",
                "  </OrderBy>",
                "  <QueryOptions>",
                "    <RowLimit>3</RowLimit>",
                "    <ExpandUserField>True</ExpandUserField>",
                "  </QueryOptions>",
                "  <Where>",
                "    <Or>",
                "      <And>",
                "        <Eq>",
                "          <FieldRef Name=\"Title\" />",
                "          <Value Type=\"Text\">Website Redesign</Value>",
                "        </Eq>",
                "        <Geq>",
                "          <FieldRef Name=\"StartDate\" />",
                "          <Value IncludeTimeValue=\"false\" Type=\"DateTime\">2026-02-01T00:00:00Z</Value>",
                "        </Geq>",
                "      </And>",
                "      <Eq>",
                "        <FieldRef Name=\"Owner\" />",
                "        <Value Type=\"Integer\">",
                "          <UserID Type=\"Integer\" />",
                "        </Value>",
                "      </Eq>",
                "    </Or>",
                "  </Where>",
                ""), ProjectsQuery().QueryOutput);
        }

        [Fact]
        public void CodeTextsRunTheQueryOnTheSelectedListInTheirOwnForm()
        {
            var query = ProjectsQuery();
            // ViewXml is single-line CAML with single quotes; several code texts embed it
            // unchanged.
            var viewXml = new QueryBuilder().GetCamlQuery(query, "Projects", null).ViewXml;
            // Takes the inner XML of the Query element, from OrderBy up to the closing Query tag,
            // which holds both OrderBy and Where.
            var where = viewXml.Substring(viewXml.IndexOf("<OrderBy>"), viewXml.IndexOf("</Query>") - viewXml.IndexOf("<OrderBy>"));
            const string fieldRefs = "<FieldRef Name='Title' /><FieldRef Name='Budget' />";

            // C# texts use verbatim @"" strings; the JavaScript and PowerShell texts use plain
            // double-quoted ones.
            Assert.Contains("new ClientContext(@\"" + Site + "\")", query.ClientOMCodeSyntax);
            Assert.Contains("Lists.GetByTitle(@\"Projects\")", query.ClientOMCodeSyntax);
            Assert.Contains("query.ViewXml = @\"" + viewXml + "\";", query.ClientOMCodeSyntax);

            Assert.Contains("new SP.ClientContext(\"" + Site + "\")", query.JSClientOMCodeSyntax);
            Assert.Contains("getByTitle(\"Projects\")", query.JSClientOMCodeSyntax);
            Assert.Contains("query.set_viewXml(\"" + viewXml + "\");", query.JSClientOMCodeSyntax);

            Assert.Contains("new SPSite(@\"" + Site + "\")", query.ServerOMCodeSyntax);
            Assert.Contains("web.Lists[@\"Projects\"]", query.ServerOMCodeSyntax);
            // The server object model text splits the view into Query, ViewFields and RowLimit
            // properties, not one view XML.
            Assert.Contains("query.Query = @\"" + where + "\";", query.ServerOMCodeSyntax);
            Assert.Contains("query.ViewFields = @\"" + fieldRefs + "\";", query.ServerOMCodeSyntax);
            Assert.Contains("query.RowLimit = 3;", query.ServerOMCodeSyntax);

            // The service URL is the site plus /_vti_bin/Lists.asmx. The row limit goes as the
            // string "3", and query options carry only ExpandUserField.
            Assert.Contains("service.Url = @\"" + Site + "/_vti_bin/Lists.asmx\";", query.WebServiceCodeSyntax);
            Assert.Contains("query.InnerXml = @\"" + where + "\";", query.WebServiceCodeSyntax);
            Assert.Contains("queryOptions.InnerXml = @\"<ExpandUserField>True</ExpandUserField>\";", query.WebServiceCodeSyntax);
            Assert.Contains("GetListItems(@\"Projects\", null, query, viewFields, @\"3\", queryOptions, null);", query.WebServiceCodeSyntax);

            Assert.Contains("Get-SPWeb \"" + Site + "\"", query.PowerShellCodeSyntax);
            Assert.Contains("$web.Lists[\"Projects\"]", query.PowerShellCodeSyntax);
            Assert.Contains("$query.Query = \"" + where + "\"", query.PowerShellCodeSyntax);
            Assert.Contains("$query.RowLimit = 3", query.PowerShellCodeSyntax);
        }

        [Fact]
        public void GetItemsRunsTheQueryOnTheListForTheSignedInUser()
        {
            // Columns follow the ViewFields order. Two rows come back though RowLimit is 3, so the
            // conditions bound the result; they are sorted by Budget, largest first.
            var table = new SPHelper(Sample.Demo).GetItems(ProjectsQuery());

            Assert.Equal(new[] { "Title", "Budget" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "Website Redesign|12000", "Legacy Cleanup|4500" }, table.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        [Fact]
        public void FolderOptionsSetTheScopeTheFolderAndTheItemType()
        {
            const string reports = "/sites/demo/Shared Documents/Reports";
            var query = Sample.QueryOn("Documents");
            // The folder flags are set along with FileAndFolderOptions, as they are again after
            // the reset below.
            query.QueryOptions.FileAndFolderOptions = true;
            query.QueryOptions.QueryOnlyFilesInSubFolder = true;
            query.QueryOptions.QueryInSubFolder = true;
            query.QueryOptions.SubFolder = reports;
            query.WhereCondition.Add(new WhereCondition { Field = Sample.Field("Documents", "FileLeafRef"), Operator = "BeginsWith", FieldValue = "Q" });

            var caml = new QueryBuilder().GetCamlQuery(query, "Documents", null);
            // Files only in a subfolder give Scope='FilesOnly' and an added And with FSObjType Eq
            // 0. The FileLeafRef value takes Type 'File', and the folder is kept out of ViewXml.
            Assert.Equal("<View Scope='FilesOnly'><Query><Where><And><BeginsWith><FieldRef Name='FileLeafRef' /><Value  Type='File'>Q</Value></BeginsWith>" +
                         "<Eq><FieldRef Name='FSObjType' /><Value Type='Integer'>0</Value></Eq></And></Where></Query></View>", caml.ViewXml);
            Assert.Equal(reports, caml.FolderServerRelativeUrl);
            // The web service text carries the scope as ViewAttributes and the folder in a Folder
            // element.
            Assert.Contains("<ViewAttributes Scope='FilesOnly' /><Folder>" + reports + "</Folder>", query.WebServiceCodeSyntax);
            // Of the entries under Reports, only Q1.docx both is a file and begins with Q.
            Assert.Equal(new[] { "Q1.docx" }, Names(query));

            query.WhereCondition.Clear();
            query.QueryOptions.QueryOnlyFilesInSubFolder = false;
            // Folders only in the subfolder, with no conditions left, returns just Archive.
            query.QueryOptions.QueryOnlyFoldersInSubFolder = true;
            Assert.Equal(new[] { "Archive" }, Names(query));
            query.QueryOptions.QueryOnlyFoldersInSubFolder = false;
            query.QueryOptions.QueryOnlyFoldersInAllSubFolders = true;
            // Folders in all subfolders from the library root gives both folders, with scope
            // RecursiveAll.
            query.QueryOptions.SubFolder = "/sites/demo/Shared Documents";
            Assert.Equal(new[] { "Reports", "Archive" }, Names(query));
            Assert.Contains("<ViewAttributes Scope='RecursiveAll' />", query.WebServiceCodeSyntax);

            // ClearPropertyValues resets every option, so the flags that follow are the only ones
            // set.
            query.QueryOptions.ClearPropertyValues();
            query.QueryOptions.FileAndFolderOptions = true;
            query.QueryOptions.QueryFilesAndFoldersInAllFolders = true;
            // Files and folders in all folders gives a RecursiveAll view with no Query element;
            // all six entries come back in the list's order.
            Assert.Equal("<View Scope='RecursiveAll'></View>", new QueryBuilder().GetCamlQuery(query, "Documents", null).ViewXml);
            Assert.Equal(new[] { "Reports", "Plan.docx", "Budget.xlsx", "Q1.docx", "Archive", "Q4-2025.docx" }, Names(query));
        }

        private static string[] Names(Query query)
        {
            // Reads the FileLeafRef column of each row returned for the query.
            return new SPHelper(Sample.Demo).GetItems(query).Rows.Cast<DataRow>().Select(r => (string)r["FileLeafRef"]).ToArray();
        }

        [Fact]
        public void OutputFollowsEditedRowsAndLeavesInvalidRowsOut()
        {
            // A row with no field or operator is left out; when every row is left out, QueryOutput
            // is an empty string rather than an empty Where.
            var query = Sample.QueryOn("Projects");
            var empty = new WhereCondition { ComparisonOperator = "And" };
            var status = new WhereCondition { ComparisonOperator = "Or" };
            query.WhereCondition.Add(empty);
            query.WhereCondition.Add(status);
            Assert.Equal(string.Empty, query.QueryOutput);

            status.Field = Sample.Field("Projects", "Status");
            status.Operator = "IsNull";
            // IsNull needs no value, so the row counts. The single remaining condition gets no
            // join element, though its ComparisonOperator is Or.
            Assert.Equal("\n  <Where>\n    <IsNull>\n      <FieldRef Name=\"Status\" />\n    </IsNull>\n  </Where>\n", query.QueryOutput);

            status.Operator = "Eq";
            // Eq with no value on a Choice field makes the row invalid again, unlike the empty
            // user value above.
            Assert.Equal(string.Empty, query.QueryOutput);

            status.FieldValue = "Completed";
            // An Eq with no value on a Boolean field is kept and written as 0; the status row's Or
            // now joins it.
            query.WhereCondition.Add(new WhereCondition { Field = Sample.Field("Projects", "Active"), Operator = "Eq" });
            Assert.Contains("<Or>\n      <Eq>\n        <FieldRef Name=\"Status\" />\n        <Value Type=\"Choice\">Completed</Value>", query.QueryOutput);
            Assert.Contains("<Value Type=\"Boolean\">0</Value>", query.QueryOutput);

            status.FieldValue = "R&D {draft}";
            // The ampersand is escaped as &amp; and the braces stay as they are.
            Assert.Contains("<Value Type=\"Choice\">R&amp;D {draft}</Value>", query.QueryOutput);
        }
    }
}
