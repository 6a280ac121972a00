/*
 * Loads the table and field schema from the embedded Schema.txt into shared static collections. It
 * then answers questions from them: the config tables in order, each table's key, the text-driver
 * types of its fields, and which tables a database version holds. It also builds the SQL that
 * copies each config table's non-numeric fields into its text<Table> counterpart, in two passes:
 * config tables and plant-data tables. InitializeSchema must run first, since the other methods
 * only read what it filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace AOLUtils
{
    public static class AOLSystemHelper
    {
        // Upper-case table name to its info.
        public static Dictionary<string, AOLTableInfo> dicAOLTableInfo = new Dictionary<string, AOLTableInfo>();
        // Upper-case table name to its upper-case foreign keys. The decimal step skips them, so it does
        // not overwrite the names that the foreign-key step wrote before it.
        public static Dictionary<string, Dictionary<string, string>> m_dicExcludedFieldsForToTextTableDuringExport = new Dictionary<string, Dictionary<string, string>>();
        // The config tables in the schema's order.
        private static List<string> m_lstConfigTables = new List<string>();
        // Upper-case names of the fields that only the text tables have.
        internal static Dictionary<string, string> m_dicTextTableOnlyFields = new Dictionary<string, string>();

        public static string InitializeSchema()
        {
            string sErr = "";
            string[] arrLines;
            AOLTableInfo xTable = null;

            try
            {
                // All four collections are cleared first, so a second call rebuilds the schema
                // rather than appending to it.
                dicAOLTableInfo.Clear();
                m_dicExcludedFieldsForToTextTableDuringExport.Clear();
                m_lstConfigTables.Clear();
                m_dicTextTableOnlyFields.Clear();

                using (Stream xStream = typeof(AOLSystemHelper).Assembly.GetManifestResourceStream("AOLUtils.Schema.txt"))
                using (StreamReader xReader = new StreamReader(xStream))
                {
                    // Blank lines are dropped here. A line of spaces alone still splits into no
                    // parts and throws at arrPart[0], which the catch reports.
                    arrLines = xReader.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                }

                foreach (string sLine in arrLines)
                {
                    if (sLine.StartsWith("#"))
                    {
                        continue;
                    }
                    string[] arrPart = sLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // A table line is "Table <name> <key>" followed by optional flags. Contains
                    // matches whole parts only, so "PlantData" has to stand as its own word. Any
                    // other line is "<field> <type> [FKey] [TextOnly]" and belongs to the last
                    // table read.
                    if (arrPart[0] == "Table")
                    {
                        xTable = new AOLTableInfo();
                        xTable.TableName = arrPart[1];
                        xTable.KeyField = arrPart[2];
                        xTable.IsPlantData = arrPart.Contains("PlantData");
                        // A repeated table name replaces the entry in the dictionary but is added
                        // to the ordered list a second time.
                        dicAOLTableInfo[xTable.TableName.ToUpper()] = xTable;
                        m_lstConfigTables.Add(xTable.TableName);
                        continue;
                    }

                    // A field line that comes before any Table line leaves xTable null and throws
                    // at the Add below. The load stops there, keeping the tables already read.
                    AOLFieldInfo xField = new AOLFieldInfo();
                    xField.FieldName = arrPart[0];
                    // The type word must match a DataTypeEnum name exactly, because Enum.Parse
                    // here is case-sensitive. For example, "eDTDOUBLE" gives 2, and an unknown
                    // word throws.
                    xField.DataTypeID = (short)(DataTypeEnum)Enum.Parse(typeof(DataTypeEnum), arrPart[1]);
                    xField.IsFKey = arrPart.Contains("FKey");
                    xField.IsTextTableOnly = arrPart.Contains("TextOnly");
                    xTable.lstFieldNames.Add(xField.FieldName);
                    xTable.dicAOLFieldInfo[xField.FieldName.ToUpper()] = xField;

                    if (xField.IsFKey)
                    {
                        string sTableKey = xTable.TableName.ToUpper();
                        // The inner dictionary is created at a table's first foreign key, so a
                        // table with no foreign key has no entry at all.
                        if (!m_dicExcludedFieldsForToTextTableDuringExport.ContainsKey(sTableKey))
                        {
                            m_dicExcludedFieldsForToTextTableDuringExport[sTableKey] = new Dictionary<string, string>();
                        }
                        m_dicExcludedFieldsForToTextTableDuringExport[sTableKey][xField.FieldName.ToUpper()] = xField.FieldName;
                    }
                    if (xField.IsTextTableOnly)
                    {
                        // This map is keyed by field name alone, across every table. The command
                        // builder instead checks each table's own IsTextTableOnly flag.
                        m_dicTextTableOnlyFields[xField.FieldName.ToUpper()] = xField.FieldName;
                    }
                }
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

        public static string GetConfigTables(out string[] arrConfigTables)
        {
            // ToArray returns a copy, so callers cannot reorder the shared list. Before
            // InitializeSchema the array is empty.
            arrConfigTables = m_lstConfigTables.ToArray();
            return "";
        }

        public static bool TableExistsForGivenVersion(float fVersion, string sTable)
        {
            AOLTableInfo xTable;
            // Only plant-data tables depend on the version. They exist when the version is above
            // 35.5, so 35.5 gives false and 36 gives true. Unknown tables and all other tables
            // count as present.
            if (dicAOLTableInfo.TryGetValue(sTable.ToUpper(), out xTable) && xTable.IsPlantData)
            {
                return fVersion > 35.5;
            }
            return true;
        }

        // The fields of text<Table> with their Jet text-driver types. Foreign keys hold names and a
        // binary field holds a file name, so both are Text there.
        public static string GetTextTableFlds(string sTable, out string[] arrDType, out string[] arrFld)
        {
            string sErr = "";
            AOLTableInfo xTable;
            arrDType = null;
            arrFld = null;

            try
            {
                if (!dicAOLTableInfo.TryGetValue(sTable.ToUpper(), out xTable))
                {
                    sErr = string.Format(AOLLocalization.Properties.Resources.UnknownTableNameEncountered, sTable);
                    // The jump skips the loop, so both out arrays stay null on this path.
                    goto DoneWithSub;
                }

                arrFld = xTable.lstFieldNames.ToArray();
                arrDType = new string[arrFld.Length];
                for (int idx = 0; idx < arrFld.Length; idx++)
                {
                    AOLFieldInfo xField = xTable.dicAOLFieldInfo[arrFld[idx].ToUpper()];
                    // A foreign key becomes Text whatever its stored type. For example, an eDTINT
                    // foreign key gives "Text", not "Long". eDTTEXT and eDTBINARY fields reach the
                    // default and are Text as well.
                    switch (xField.IsFKey ? DataTypeEnum.eDTTEXT : (DataTypeEnum)xField.DataTypeID)
                    {
                        case DataTypeEnum.eDTINT:
                            arrDType[idx] = "Long";
                            break;
                        case DataTypeEnum.eDTDOUBLE:
                            arrDType[idx] = "Double";
                            break;
                        case DataTypeEnum.eDTMEMO:
                            arrDType[idx] = "Memo";
                            break;
                        case DataTypeEnum.eDTBOOL:
                            arrDType[idx] = "Bit";
                            break;
                        default:
                            arrDType[idx] = "Text";
                            break;
                    }
                }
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

        public static string ExportImportOrder(string sTable, bool bExport, out string sOrder)
        {
            string sErr = "";
            AOLTableInfo xTable;
            sOrder = "";

            if (!dicAOLTableInfo.TryGetValue(sTable.ToUpper(), out xTable))
            {
                sErr = string.Format(AOLLocalization.Properties.Resources.UnknownTableNameEncountered, sTable);
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            else
            {
                // bExport does not change the result. The order is always the key field, which is
                // "" for a table without one.
                sOrder = xTable.KeyField;
            }
            return sErr;
        }

        // Drops the fields that the schema's Setup lacks.
        public static string RemoveObsoleteFieldsInSetup(ref string[] arrFld)
        {
            if (arrFld != null)
            {
                // With no Setup table loaded this line throws, because this method has no try
                // block.
                Dictionary<string, AOLFieldInfo> dicSetup = dicAOLTableInfo["SETUP"].dicAOLFieldInfo;
                // Field order is kept and matching ignores case. For example, {"Name", "OldFlag"}
                // becomes {"Name"} when Setup has no OldFlag field.
                arrFld = arrFld.Where(sFld => dicSetup.ContainsKey(sFld.ToUpper())).ToArray();
            }
            return "";
        }

        // Commands that empty each text table of the config tables but the plant-data ones and copy
        // into it the key and every field that is neither a number, a foreign key nor binary. The
        // later steps fill in the others.
        public static string CommandsForTransferNonDecimalDataToTextTables(bool bIsForImport, int iProjectID, ProjectExportTypeEnum iExportType, IAOLConfig xTheConfig, IAOLDCom xTheDCom,
            string[] arrFieldSetup, string[] arrFieldModels, string[] arrFieldTags, string[] arrFieldVariables, string[] arrFieldUnitsTypes, string[] arrFieldUnits,
            string[] arrFieldCaseScripts, string[] arrFieldReadSupScripts, string[] arrFieldJournals, string[] arrFieldXFiles, out string[] arrCommand)
        {
            Dictionary<string, string[]> dicGiven = new Dictionary<string, string[]>();
            // Each upper-case table name maps to the caller's column list. A null list makes that
            // table fall back to the schema's fields.
            dicGiven["SETUP"] = arrFieldSetup;
            dicGiven["MODELS"] = arrFieldModels;
            dicGiven["TAGS"] = arrFieldTags;
            dicGiven["VARIABLES"] = arrFieldVariables;
            dicGiven["UNITSTYPES"] = arrFieldUnitsTypes;
            dicGiven["UNITS"] = arrFieldUnits;
            dicGiven["CASESCRIPTS"] = arrFieldCaseScripts;
            dicGiven["READSUPSCRIPTS"] = arrFieldReadSupScripts;
            dicGiven["JOURNALS"] = arrFieldJournals;
            dicGiven["XFILES"] = arrFieldXFiles;
            return CommandsForNonDecimalData(false, dicGiven, out arrCommand);
        }

        // The same for the plant-data tables. The ID maps, config object, DCom and paths serve an
        // import and carry nothing here.
        public static string CommandsForTransferPlantDataNonDecimalDataToTextTables(ProjectExportTypeEnum iExportType, string[] arrFieldDCRuns, string[] arrFieldResultSets,
            string[] arrFieldRunSequences, string[] arrFieldSnapshots, string[] arrFieldModelRunInputs,
            Dictionary<string, string> dicModelIDName, Dictionary<string, string> dicDCRunIDName, Dictionary<string, string> dicRunSequenceIDName,
            Dictionary<string, string> dicSnapshotIDName, Dictionary<string, string> dicResultSetIDName, Dictionary<string, string> dicModelRunInputIDName,
            out string[] arrCommand, IAOLConfig xTheConfig, IAOLDCom xTheDCom, string sPw, string sConfigMDBPathName, string sWorkDir)
        {
            Dictionary<string, string[]> dicGiven = new Dictionary<string, string[]>();
            // Only these five plant-data names take caller lists. Any other plant-data table in
            // the schema uses the schema's own fields.
            dicGiven["DCRUNS"] = arrFieldDCRuns;
            dicGiven["RESULTSETS"] = arrFieldResultSets;
            dicGiven["RUNSEQUENCES"] = arrFieldRunSequences;
            dicGiven["SNAPSHOTS"] = arrFieldSnapshots;
            dicGiven["MODELRUNINPUTS"] = arrFieldModelRunInputs;
            return CommandsForNonDecimalData(true, dicGiven, out arrCommand);
        }

        // A table given a field array takes its fields from it alone, so a column that the old
        // database lacks is never named; the others take the schema's. A table left with no field
        // gets no command.
        private static string CommandsForNonDecimalData(bool bPlantData, Dictionary<string, string[]> dicGiven, out string[] arrCommand)
        {
            string sErr = "";
            List<string> lstCommand = new List<string>();
            arrCommand = null;

            try
            {
                // Tables are walked in schema order, and each table adds two commands, so the
                // commands come out in that order.
                foreach (string sTable in m_lstConfigTables)
                {
                    AOLTableInfo xTable = dicAOLTableInfo[sTable.ToUpper()];
                    if (xTable.IsPlantData != bPlantData)
                    {
                        continue;
                    }

                    string[] arrGiven;
                    // The schema's fields are the fallback only when no array is given or the
                    // array is null. An empty array is used as given, so a table that
                    // GetAvailableFieldsForTables found missing gets no command.
                    IEnumerable<string> lstCandidate = xTable.lstFieldNames;
                    if (dicGiven.TryGetValue(sTable.ToUpper(), out arrGiven) && arrGiven != null)
                    {
                        lstCandidate = arrGiven;
                    }

                    List<string> lstFld = new List<string>();
                    foreach (string sFld in lstCandidate)
                    {
                        AOLFieldInfo xField;
                        // Given names the schema lacks are dropped here, as are fields that exist
                        // in the text table alone.
                        if (!xTable.dicAOLFieldInfo.TryGetValue(sFld.ToUpper(), out xField) || xField.IsTextTableOnly)
                        {
                            continue;
                        }
                        DataTypeEnum iType = (DataTypeEnum)xField.DataTypeID;
                        bool bKey = xField.FieldName.Equals(xTable.KeyField, StringComparison.InvariantCultureIgnoreCase);
                        // The key is copied whatever its type. Any other field is copied only if
                        // it is not a foreign key and is not int, double or binary. So an eDTINT
                        // key is kept, an eDTTEXT foreign key is skipped, and an eDTMEMO field is
                        // kept.
                        if (bKey || !(xField.IsFKey || iType == DataTypeEnum.eDTINT || iType == DataTypeEnum.eDTDOUBLE || iType == DataTypeEnum.eDTBINARY))
                        {
                            lstFld.Add("[" + xField.FieldName + "]");
                        }
                    }
                    if (lstFld.Count == 0)
                    {
                        continue;
                    }

                    // The same bracketed list names the columns on both sides, so text<Table> must
                    // hold each column under the same name. For example, fields Key and Note in
                    // table T give "DELETE FROM textT" then "INSERT INTO textT ([Key], [Note])
                    // SELECT [Key], [Note] FROM T".
                    string sFlds = string.Join(", ", lstFld);
                    lstCommand.Add("DELETE FROM text" + sTable);
                    lstCommand.Add("INSERT INTO text" + sTable + " (" + sFlds + ") SELECT " + sFlds + " FROM " + sTable);
                }
                // arrCommand is set only on success. A throw leaves it null and returns the error
                // text instead.
                arrCommand = lstCommand.ToArray();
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
    }
}
