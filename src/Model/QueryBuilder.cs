/*
 * Turns a Query model into CAML text in two forms: a formatted fragment for display, and a
 * client-object-model CamlQuery whose ViewXml wraps the same pieces in a View element. Both paths
 * share the same helpers for view fields, ordering and where clauses, so a change to one helper
 * changes both outputs. The options helper renders folder scope as QueryOptions elements, while
 * GetCamlQuery puts the same scope choice into a View Scope attribute and the CamlQuery folder
 * property. The where helper also reads the file-and-folder options, adding an FSObjType filter to
 * the user's conditions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Text;
using Microsoft.SharePoint.Client;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;

namespace Cyrenex.Apps.CamlBuilder.Model
{
    internal class QueryBuilder
    {
        /// <summary>
        /// Constructs a Caml Query string based on the Query details
        /// </summary>
        /// <param name="qry"></param>
        /// <returns></returns>
        public string GetQuery(Query qry)
        {
            // The fragments are wrapped in a temporary CamlQuery element so Util.FormatXml gets
            // one enclosing element, and the wrapper tags are stripped afterwards. Passing true to
            // the options builder includes RowLimit in this text form. A null from GetViewFields
            // is rendered by string.Format as nothing.
            string query = string.Format("<CamlQuery>{0}{1}{2}{3}</CamlQuery>",
                                          GetViewFields(qry.ViewFields), //view fields
                                          GetOrderByString(qry.OrderBy), //Order by
                                          GetQueryOptionsString(qry.QueryOptions, true), //Query options
                                          GetWhereString(qry.WhereCondition, qry.QueryOptions)); //Where clauses


            return Util.FormatXml(query).Replace("<CamlQuery>","").Replace("</CamlQuery>","");
        }

        /// <summary>
        /// Formats the list of fields selected as necessary for Caml view fields
        /// </summary>
        /// <param name="fields">List of fields</param>
        /// <returns>Formatted string</returns>
        public string GetViewFields(ObservableCollection<Field> fields)
        {
            // Returns null rather than an empty string when there are no fields; callers place the
            // result straight into format strings, where null becomes empty.
            if (fields != null && fields.Count > 0)
            {
                string viewFields = string.Empty;
                foreach (Field field in fields)
                {
                    // Internal names are inserted as they are, with no escaping, so each field
                    // becomes one self-closing FieldRef.
                    viewFields += string.Format("<FieldRef Name='{0}' />",field.InternalName);
                }

                return string.Format("<ViewFields>{0}</ViewFields>", viewFields);
            }
            return null;
        }

        /// <summary>
        /// build the where clauses based on the conditions
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public string GetWhereString(ObservableCollection<WhereCondition> conditions, QueryOptions options)
        {
            // Returns empty only when both inputs are null; an empty collection with non-null
            // options still goes on to the folder filter.
            if (conditions == null && options == null)
                return string.Empty;
            StringBuilder whereString = new StringBuilder();

            // Placeholders are operator, field name, optional IncludeTimeValue attribute, value
            // type, value, and the operator again for the closing tag.
            string condition = @"<{0}><FieldRef Name='{1}' /><Value {2} Type='{3}'>{4}</Value></{5}>";
            if (conditions != null && conditions.Count > 0)
            {
                int i = 0;
                // The last valid condition: its ComparisonOperator joins it to the next valid one.
                WhereCondition previous = null;
                // Conditions that fail IsValid are skipped entirely: they neither raise the
                // counter nor become the previous condition, so they never break the chain of
                // joins.
                foreach (WhereCondition wc in conditions)
                {
                    if(wc.IsValid())
                    {
                        i++;
                        string includeTime = string.Empty;
                        // IsNull and IsNotNull take no Value element, so only the FieldRef is
                        // written.
                        if (wc.Operator.Equals("IsNull") || wc.Operator.Equals("IsNotNull"))
                        {
                            whereString.AppendFormat("<{0}><FieldRef Name='{1}' /></{0}>",
                                                      wc.Operator,
                                                      wc.Field.InternalName);
                        }
                        else
                        {
                            // The user's value is XML-escaped before any type-specific rewriting,
                            // so characters such as < or & cannot break the generated markup.
                            string value = SecurityElement.Escape(wc.FieldValue);
                            string type = wc.Field.FieldType;
                            
                            switch (wc.Field.FieldType)
                            {
                                case "DateTime":
                                    includeTime = "IncludeTimeValue='false'";
                                    DateTime dt;
                                    // If parsing fails, the escaped raw text is sent unchanged.
                                    // When it succeeds, the local date and time is formatted with
                                    // a literal Z suffix and is not converted to UTC.
                                    if (DateTime.TryParse(wc.FieldValue, out dt))
                                    {
                                        value = dt.ToString("yyyy-MM-ddTHH:mm:ssZ");
                                    }
                                    break;
                                case "User":
                                    // An empty User value becomes the UserID element typed as
                                    // Integer; a non-empty value keeps the field's own type.
                                    if (string.IsNullOrEmpty(value))
                                    {
                                        value = "<UserID Type='Integer' />";
                                        type = "Integer";
                                    }
                                    break;
                                case "Boolean":
                                    bool b;
                                    // Only text that parses as a boolean can give 1; empty or
                                    // unparseable input becomes 0. For example, "True" gives 1 and
                                    // "yes" gives 0.
                                    if (!string.IsNullOrEmpty(value) && bool.TryParse(value, out b))
                                    {
                                        value = b ? "1" : "0";
                                    }
                                    else
                                        value = "0";
                                    break;
                            }
                            whereString.Append(string.Format(condition, wc.Operator, wc.Field.InternalName,includeTime,type,value,wc.Operator));
                        }

                        //if there is more than one condition add the comparison operator before it
                        if (i >= 2)
                        {
                            // Each join wraps everything built so far, so the tree nests to the
                            // left, and the operator comes from the condition before the current
                            // one. Example: A (And), B (Or), C gives A, then <And>AB</And>, then
                            // <Or><And>AB</And>C</Or>. The last valid condition's operator is
                            // never used.
                            whereString.Insert(0, "<" + previous.ComparisonOperator + ">");
                            whereString.Append("</" + previous.ComparisonOperator + ">");
                        }
                        previous = wc;
                    }
                }
            }

            if (options != null)
            {
                string optionsString = string.Empty;
                // FSObjType 0 selects files and 1 selects folders. The folder check runs second,
                // so if both kinds of flag are set, 1 wins.
                if (options.FileAndFolderOptions)
                {
                    if (options.QueryOnlyFilesInAllFolders ||
                       options.QueryOnlyFilesInAllSubFolders ||
                       options.QueryOnlyFilesInRootFolder ||
                       options.QueryOnlyFilesInSubFolder)
                        optionsString = "0";

                    if (options.QueryOnlyFoldersInAllFolders ||
                        options.QueryOnlyFoldersInRootFolder ||
                        options.QueryOnlyFoldersInSubFolder ||
                        options.QueryOnlyFoldersInAllSubFolders)
                        optionsString = "1";


                    // No filter is added when the files-and-folders flag is set for all folders or
                    // the root folder, since both kinds of item are wanted there.
                    if (!string.IsNullOrEmpty(optionsString) &&
                        !(options.QueryFilesAndFoldersInAllFolders || options.QueryFilesAndFoldersInRootFolder))
                    {
                        if (string.IsNullOrEmpty(whereString.ToString()))
                        {
                            whereString.AppendFormat("<Eq><FieldRef Name='FSObjType' /><Value Type='Integer'>{0}</Value></Eq>", optionsString);
                        }
                        else
                        {
                            // The existing conditions and the new filter are combined under a
                            // single And.
                            whereString.AppendFormat("<Eq><FieldRef Name='FSObjType' /><Value Type='Integer'>{0}</Value></Eq>", optionsString);
                            
                            // Example: an existing <Eq>Title</Eq> plus a files-only option becomes
                            // <And><Eq>Title</Eq><Eq>FSObjType 0</Eq></And>.
                            whereString.Insert(0, "<And>");
                            whereString.Append("</And>");
                        }
                    }
                }
            }
            
            // Callers rely on an empty string, not an empty Where element, when nothing was
            // produced.
            if (string.IsNullOrEmpty(whereString.ToString()))
                return string.Empty;

            return string.Format("<Where>{0}</Where>", whereString.ToString());
        }

        /// <summary>
        /// Build the fields for Order By
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        public string GetOrderByString(ObservableCollection<OrderByClause> fields)
        {
            if (fields == null)
                return string.Empty;
            StringBuilder orderByString = new StringBuilder();
            
            foreach (OrderByClause obc in fields)
            {
                // Clauses with no field chosen are skipped rather than producing an empty
                // FieldRef.
                if (obc.Field != null)
                {
                    // The sort order is compared as text with the enum name, so any value other
                    // than "Ascending", including null, produces a descending FieldRef.
                    orderByString.Append(obc.SortOrder != SortOrder.Ascending.ToString() ? string.Format("<FieldRef Name='{0}' Ascending='FALSE' />",
                                                obc.Field.InternalName) 
                                              : string.Format("<FieldRef Name='{0}' />",
                                                obc.Field.InternalName));
                }
            }
            if (string.IsNullOrEmpty(orderByString.ToString()))
                return string.Empty;

            return string.Format("<OrderBy>{0}</OrderBy>", orderByString.ToString());
        }

        /// <summary>
        /// Build other options
        /// </summary>
        /// <param name="options"></param>
        /// <param name="isCOM">This flag denotes whether it is a COM calls or JSOM calls</param>
        /// <returns></returns>
        public string GetQueryOptionsString(QueryOptions options, bool isCOM)
        {
            if (options == null)
                return string.Empty;

            if (options != null)
            {
                StringBuilder optionsString = new StringBuilder();

                if (options.IncludeAttachmentUrls)
                    optionsString.Append("<IncludeAttachmentUrls>True</IncludeAttachmentUrls>");
                if (options.IncludeAttachmentVersion)
                    optionsString.Append("<IncludeAttachmentVersion>True</IncludeAttachmentVersion>");
                if (options.IncludeMandatoryColumns)
                    optionsString.Append("<IncludeMandatoryColumns>True</IncludeMandatoryColumns>");
                if (options.UtcDate)
                    optionsString.Append("<DateInUtc>True</DateInUtc>");
                if (options.RowLimit > 0)
                {
                    // RowLimit is written only for the COM form; other callers get no RowLimit
                    // from this method.
                    if(isCOM)
                        optionsString.AppendFormat("<RowLimit>{0}</RowLimit>", options.RowLimit);
                }
                if (options.ExpandUserField)
                    optionsString.Append("<ExpandUserField>True</ExpandUserField>");
                if (options.FileAndFolderOptions)
                {
                    string viewAttrib = string.Empty;
                    // Any of the all-folders flags asks for a recursive scope that includes
                    // folders.
                    if (options.QueryFilesAndFoldersInAllFolders ||
                       options.QueryFilesAndFoldersInAllSubFolders ||
                       options.QueryOnlyFilesInAllFolders ||
                       options.QueryOnlyFoldersInAllFolders)
                    {
                        viewAttrib = "<ViewAttributes Scope='RecursiveAll' />";
                    }

                    // A subfolder choice replaces the earlier scope when one of its three flags is
                    // set. With none of them set, the earlier scope is kept and only the Folder
                    // element is added.
                    if (!string.IsNullOrEmpty(options.SubFolder) && options.QueryInSubFolder)
                    {
                        if (options.QueryOnlyFilesInAllSubFolders)
                        {
                            viewAttrib = "<ViewAttributes Scope='Recursive' />";
                        }
                        else if (options.QueryFilesAndFoldersInAllSubFolders || options.QueryOnlyFoldersInAllSubFolders)
                        {
                            viewAttrib = "<ViewAttributes Scope='RecursiveAll' />";
                        }
                        else if (options.QueryOnlyFilesInSubFolder)
                        {
                            viewAttrib = "<ViewAttributes Scope='FilesOnly' />";
                        }
                        viewAttrib += string.Format("<Folder>{0}</Folder>", options.SubFolder);
                    }
                    optionsString.Append(viewAttrib);
                }

                // Returns an empty string instead of an empty QueryOptions element when no option
                // applied.
                if (string.IsNullOrEmpty(optionsString.ToString()))
                    return "";

                return string.Format("<QueryOptions>{0}</QueryOptions>", optionsString.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a CAMLQuery instance based on the details mentioned in the Query instance
        /// </summary>
        /// <param name="query"></param>
        /// <param name="listname"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public CamlQuery GetCamlQuery(Query query, string listname, ClientContext context)
        {
            StringBuilder view = new StringBuilder();
            string viewStart = "<View>";
            CamlQuery camlQuery = new CamlQuery();

            // QueryOptions is used without a null check here, so this method needs a Query whose
            // options are set.
            QueryOptions queryOptions = query.QueryOptions;

            if (queryOptions.QueryFilesAndFoldersInAllFolders || 
                queryOptions.QueryFilesAndFoldersInAllSubFolders ||
                queryOptions.QueryOnlyFilesInAllFolders ||
                queryOptions.QueryOnlyFoldersInAllFolders)
            {
                // Uses the same scope rules as GetQueryOptionsString, but as an attribute on the
                // View root, because CamlQuery carries scope in the view XML.
                viewStart = "<View Scope='RecursiveAll'>";
            }

            if (!string.IsNullOrEmpty(queryOptions.SubFolder) && queryOptions.QueryInSubFolder)
            {
                if (queryOptions.QueryOnlyFilesInAllSubFolders)
                {
                    viewStart = "<View Scope='Recursive'>";
                }
                else if (queryOptions.QueryFilesAndFoldersInAllSubFolders || queryOptions.QueryOnlyFoldersInAllSubFolders)
                {
                    viewStart = "<View Scope='RecursiveAll'>";
                }
                else if (queryOptions.QueryOnlyFilesInSubFolder)
                {
                    viewStart = "<View Scope='FilesOnly'>";
                }
                // The subfolder is given to the CamlQuery as its folder URL rather than as a
                // Folder element.
                camlQuery.FolderServerRelativeUrl = queryOptions.SubFolder;
            }

            if (queryOptions.UtcDate)
            {
                    camlQuery.DatesInUtc = true;
            }

            string whereClause = GetWhereString(query.WhereCondition, query.QueryOptions);
            string orderByClause = GetOrderByString(query.OrderBy);

            string queryString = string.Empty;
            // A Query element is written only when there is ordering or filtering, with OrderBy
            // placed before Where inside it.
            if (!string.IsNullOrEmpty(orderByClause) || !string.IsNullOrEmpty(whereClause))
            {
                queryString = string.Format("<Query>{0}{1}</Query>", orderByClause, whereClause);
                
            }

            // Order inside View is Query, ViewFields, then RowLimit. RowLimit is added here
            // directly, whether or not GetQueryOptionsString would include it.
            view.AppendFormat("{0}{1}{2}{3}</View>",
                                viewStart,
                                queryString,
                                GetViewFields(query.ViewFields) , 
                                queryOptions.RowLimit > 0 ? string.Format("<RowLimit>{0}</RowLimit>", queryOptions.RowLimit) : "");

            camlQuery.ViewXml = view.ToString();

            return camlQuery;
        }
    }
}
