/*
 * Recreates the text copies ("text" + table name) of configuration tables in an Access database
 * reached over OLE DB. First the names of the tables that already exist are read. Then a DROP (for
 * an existing table) and a CREATE command are built for each table from the schema's text-table
 * fields, and all the commands are run in one call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Reflection;
using AOLUtils;

namespace AOLX86Utils
{
    public static class ADOUtils
    {
        // Drops every existing text table of the config tables and creates it anew from the schema.
        public static string RebuildTextTables(string sMDBPathName, string sPw)
        {
            string[] arrConfigTables;
            AOLSystemHelper.GetConfigTables(out arrConfigTables);
            return RebuildTextTablesFor(sMDBPathName, sPw, arrConfigTables);
        }

        // The same for the plant-data tables alone.
        public static string RebuildTextTablesForPlantData(string sMDBPathName, string sPw)
        {
            string[] arrConfigTables;
            AOLSystemHelper.GetConfigTables(out arrConfigTables);
            return RebuildTextTablesFor(sMDBPathName, sPw, arrConfigTables.Where(sTable => AOLSystemHelper.dicAOLTableInfo[sTable.ToUpper()].IsPlantData).ToArray());
        }

        private static string RebuildTextTablesFor(string sMDBPathName, string sPw, string[] arrTables)
        {
            string sErr = "";
            // The comparison ignores case, so "TEXTTAGS" in the database counts as an existing
            // textTags.
            HashSet<string> setExisting = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            List<string> lstCommand = new List<string>();

            try
            {
                // This connection serves only to read the table list; ExecuteCommands is given the
                // path and opens its own connection.
                using (OleDbConnection xConn = new OleDbConnection(DBUtils.GetConnectionString(sPw, sMDBPathName)))
                {
                    xConn.Open();
                    // The restriction keeps user tables of type "TABLE", leaving out views and
                    // system tables.
                    DataTable xTables = xConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                    foreach (DataRow row in xTables.Rows)
                    {
                        setExisting.Add(row["TABLE_NAME"].ToString());
                    }
                }

                foreach (string sTable in arrTables)
                {
                    string[] arrDType, arrFld;
                    sErr = AOLSystemHelper.GetTextTableFlds(sTable, out arrDType, out arrFld);
                    if (sErr.Length > 0)
                    {
                        // When any table's fields can't be got, no command is run at all.
                        goto DoneWithSub;
                    }
                    // A table is dropped only if it exists, since a DROP of a missing table would
                    // fail the batch.
                    if (setExisting.Contains("text" + sTable))
                    {
                        lstCommand.Add("DROP TABLE [text" + sTable + "]");
                    }
                    // Fields and types are paired by index. For example, TID Long and TagName Text
                    // give "CREATE TABLE [textTags] ([TID] Long, [TagName] Text)".
                    lstCommand.Add("CREATE TABLE [text" + sTable + "] (" + string.Join(", ", arrFld.Select((sFld, idx) => "[" + sFld + "] " + arrDType[idx])) + ")");
                }

                sErr = DBUtils.ExecuteCommands(sPw, sMDBPathName, lstCommand.ToArray());
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }

        DoneWithSub:
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sErr;
        }
    }
}
