/*
 * Wraps Jet OLE DB access to Access files. It covers reading a query into a DataTable, running
 * commands in order, making a change and confirming a count, replacing text in one field row by
 * row, listing each table's columns, and writing tables or TagVals out as text. Each database
 * method opens its own connection from GetConnectionString and closes it through using, so calls
 * share no connection. The methods that can fail catch the failure and return it as a message
 * ending in the routine name, and an empty string means success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace AOLUtils
{
    // Access databases through the Jet 4.0 OLE DB provider (Windows, x86).
    public static class DBUtils
    {
        public static string GetConnectionString(string sPw, string sMDBPathName)
        {
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + sMDBPathName + ";Jet OLEDB:Database Password=" + sPw;
        }

        public static string GetCliRS(string sPw, string sMDBPathName, string sSQL, out DataTable rs)
        {
            string sErr = "";
            // rs is a new table even when the query fails, so callers get an empty table rather
            // than null. Fill opens and closes the connection by itself.
            rs = new DataTable();
            try
            {
                using (OleDbDataAdapter xAdapter = new OleDbDataAdapter(sSQL, GetConnectionString(sPw, sMDBPathName)))
                {
                    xAdapter.Fill(rs);
                }
            }
            catch (Exception ex)
            {
                // The SQL goes into the message, so the message shows which query failed.
                sErr = ex.Message + "\r\n" + sSQL + "\r\n" + ex.StackTrace;
            }
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sErr;
        }

        // Runs the commands in order on one connection; the first failure stops them.
        public static string ExecuteCommands(string sPw, string sMDBPathName, string[] arrCommand)
        {
            string sErr = "";
            string sCommand = "";
            try
            {
                // All commands share one connection and no transaction, so commands that ran
                // before a failure stay applied.
                using (OleDbConnection xConn = new OleDbConnection(GetConnectionString(sPw, sMDBPathName)))
                {
                    xConn.Open();
                    foreach (string sCmd in arrCommand)
                    {
                        // sCommand is held outside the loop so the catch can name the failing
                        // command. A failure at Open leaves sCommand empty.
                        sCommand = sCmd;
                        using (OleDbCommand xCmd = new OleDbCommand(sCmd, xConn))
                        {
                            xCmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                sErr = string.Format(AOLLocalization.Properties.Resources.CommandFailed, sCommand) + "\r\n" + ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sErr;
        }

        // Runs sSQL, then the count query; any count but iExpected is an error.
        public static string ChangeAndConfirm(string sPw, string sMDBPathName, string sSQL, string sCountSQL, int iExpected)
        {
            string sErr = "";
            DataTable rs = null;
            try
            {
                // Each step opens its own connection, so the change is finished before the count
                // query reads it.
                sErr = ExecuteCommands(sPw, sMDBPathName, new[] { sSQL });
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }
                sErr = GetCliRS(sPw, sMDBPathName, sCountSQL, out rs);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }
                // The count is read from the first column of the first row. A count query that
                // returns no row throws here, and the catch reports it. For example, finding 3
                // rows when 0 are expected gives the message with 3, 0 and the count SQL.
                int iCount = Convert.ToInt32(rs.Rows[0][0]);
                if (iCount != iExpected)
                {
                    sErr = string.Format(AOLLocalization.Properties.Resources.CountIsNotAsExpected, iCount, iExpected, sCountSQL);
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }

        DoneWithSub:
            if (rs != null)
            {
                rs.Dispose();
            }
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sErr;
        }

        // Replaces sFind in sField of every row; each row is written back by sIDField, since Jet over
        // OLE DB has no Replace().
        public static string RepalceForAField(string sPw, string sMDBPathName, string sTable, string sField, string sIDField, string sFind, string sReplace)
        {
            string sErr = "";
            DataTable rs = null;
            try
            {
                // ID and field are read for all rows first, and the updates then work from that
                // snapshot over a second connection.
                sErr = GetCliRS(sPw, sMDBPathName, "SELECT [" + sIDField + "], [" + sField + "] FROM [" + sTable + "]", out rs);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                using (OleDbConnection xConn = new OleDbConnection(GetConnectionString(sPw, sMDBPathName)))
                {
                    xConn.Open();
                    foreach (DataRow row in rs.Rows)
                    {
                        // NULL values and values without sFind are skipped, so only rows that
                        // change are written. Contains and Replace are case-sensitive. For
                        // example, finding "C:\Old" and replacing it with "D:\New" turns
                        // "C:\Old\a.dat" into "D:\New\a.dat".
                        if (row[sField] == DBNull.Value || !row[sField].ToString().Contains(sFind))
                        {
                            continue;
                        }
                        // OLE DB parameters are matched by position, so they must be added in the
                        // order of the ? marks: the value first, then the ID. An ID shared by
                        // several rows updates all of them.
                        using (OleDbCommand xCmd = new OleDbCommand("UPDATE [" + sTable + "] SET [" + sField + "] = ? WHERE [" + sIDField + "] = ?", xConn))
                        {
                            xCmd.Parameters.AddWithValue("@Value", row[sField].ToString().Replace(sFind, sReplace));
                            xCmd.Parameters.AddWithValue("@ID", row[sIDField]);
                            xCmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }

        DoneWithSub:
            if (rs != null)
            {
                rs.Dispose();
            }
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sErr;
        }

        // The columns that each table has in this database, in the order of the out parameters. A
        // table that doesn't exist for the version, or in the file, gives an empty array.
        public static string GetAvailableFieldsForTables(float fVersion, string sPw, string sMDBPathName, out string[] arrFieldSetup, out string[] arrFieldModels,
            out string[] arrFieldTags, out string[] arrFieldVariables, out string[] arrFieldUnitsTypes, out string[] arrFieldUnits, out string[] arrFieldDCRuns,
            out string[] arrFieldResultSets, out string[] arrFieldRunSequences, out string[] arrFieldSnapshots, out string[] arrFieldModelRunInputs,
            out string[] arrFieldCaseScripts, out string[] arrFieldReadSupScripts, out string[] arrFieldJournals, out string[] arrFieldXFiles)
        {
            string sErr = "";
            // This array fixes the index of each out parameter below. A table added here must also
            // be added to the assignments at the same position.
            string[] arrTables = { "Setup", "Models", "Tags", "Variables", "UnitsTypes", "Units", "DCRuns", "ResultSets", "RunSequences", "Snapshots",
                "ModelRunInputs", "CaseScripts", "ReadSupScripts", "Journals", "XFiles" };
            string[][] arrFields = new string[arrTables.Length][];
            for (int idx = 0; idx < arrTables.Length; idx++)
            {
                // Every slot starts as an empty array, so no out parameter is null, even after a
                // failure or for a skipped table.
                arrFields[idx] = new string[0];
            }

            try
            {
                using (OleDbConnection xConn = new OleDbConnection(GetConnectionString(sPw, sMDBPathName)))
                {
                    xConn.Open();
                    for (int idx = 0; idx < arrTables.Length; idx++)
                    {
                        // Plant-data tables are not looked up for versions up to 35.5, and they
                        // keep their empty array.
                        if (!AOLSystemHelper.TableExistsForGivenVersion(fVersion, arrTables[idx]))
                        {
                            continue;
                        }
                        // The restrictions are catalog, schema, table and column, and only the
                        // table is set. A table missing from the file returns no rows and stays
                        // empty. Sorting by ORDINAL_POSITION returns the columns in table order.
                        DataTable xColumns = xConn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, arrTables[idx], null });
                        arrFields[idx] = xColumns.Rows.Cast<DataRow>().OrderBy(row => Convert.ToInt64(row["ORDINAL_POSITION"]))
                            .Select(row => row["COLUMN_NAME"].ToString()).ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }

            // The out parameters are assigned after the try, so they are set even on error. Tables
            // read before a failure keep their columns, and the tables after it stay empty.
            arrFieldSetup = arrFields[0];
            arrFieldModels = arrFields[1];
            arrFieldTags = arrFields[2];
            arrFieldVariables = arrFields[3];
            arrFieldUnitsTypes = arrFields[4];
            arrFieldUnits = arrFields[5];
            arrFieldDCRuns = arrFields[6];
            arrFieldResultSets = arrFields[7];
            arrFieldRunSequences = arrFields[8];
            arrFieldSnapshots = arrFields[9];
            arrFieldModelRunInputs = arrFields[10];
            arrFieldCaseScripts = arrFields[11];
            arrFieldReadSupScripts = arrFields[12];
            arrFieldJournals = arrFields[13];
            arrFieldXFiles = arrFields[14];
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sErr;
        }

        // An empty or NULL ScrResetBaseSpec in textCaseScripts becomes 'No'; the count query then
        // confirms that none is left.
        public static string FixScrResetBaseSpecInDB(string sPw, string sMDBPathName)
        {
            // One WHERE clause serves both the update and the count, so the count checks exactly
            // the rows the update targeted. The expected count of 0 means none of them are left.
            string sWhere = " WHERE ScrResetBaseSpec='' OR ScrResetBaseSpec IS NULL";
            return ChangeAndConfirm(sPw, sMDBPathName, "UPDATE textCaseScripts SET ScrResetBaseSpec='No'" + sWhere,
                "SELECT COUNT(*) As MyCount FROM textCaseScripts" + sWhere, 0);
        }

        // Adds the schema section to sWorkDir\schema.ini and runs the SELECT ... INTO with sWorkDir in
        // place of PPPPP, so that the Jet text driver writes sWorkDir\<Table>.txt.
        public static string Table2TxtFile(string sPw, string sMDBPathName, string sTable, string sSchema, string sSQL, string sWorkDir)
        {
            string sErr = "";
            try
            {
                // schema.ini is appended to, not rewritten, so sections from earlier calls in the
                // same folder stay. Encoding.Default writes it in the system's ANSI code page.
                Directory.CreateDirectory(sWorkDir);
                File.AppendAllText(Path.Combine(sWorkDir, "schema.ini"), sSchema + "\r\n", Encoding.Default);
                // Every PPPPP in sSQL is replaced by sWorkDir, and the result runs as a single
                // command.
                sErr = ExecuteCommands(sPw, sMDBPathName, new[] { sSQL.Replace("PPPPP", sWorkDir) });
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sErr;
        }

        // The TagVals table of the run-time database (no password) as semicolon-delimited text with a
        // header line, saved as sDir\TagVals.txt.
        public static string TagValsTable2File(string sRunTimeDBPathName, string sDir, out string sText)
        {
            string sErr = "";
            DataTable rs = null;
            sText = "";
            try
            {
                // No password is passed when opening the run-time database.
                sErr = GetCliRS("", sRunTimeDBPathName, "SELECT * FROM TagVals", out rs);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                List<string> lstLines = new List<string>();
                // The header line is the column names joined by ';', in the table's column order.
                lstLines.Add(string.Join(AOLConstants.StringSemicolon, rs.Columns.Cast<DataColumn>().Select(col => col.ColumnName)));
                foreach (DataRow row in rs.Rows)
                {
                    // Values are formatted with the invariant culture, so 1.5 is written as "1.5"
                    // on any machine locale. NULL becomes an empty field.
                    lstLines.Add(string.Join(AOLConstants.StringSemicolon, row.ItemArray.Select(val => Convert.ToString(val, CultureInfo.InvariantCulture))));
                }
                // The lines are joined by Environment.NewLine with no newline after the last one.
                // sText is set before the write, so it is returned even if the write fails.
                sText = string.Join(Environment.NewLine, lstLines);
                sErr = FileFolderUtils.PutFileContent(Path.Combine(sDir, "TagVals.txt"), sText);
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }

        DoneWithSub:
            if (rs != null)
            {
                rs.Dispose();
            }
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sErr;
        }
    }
}
