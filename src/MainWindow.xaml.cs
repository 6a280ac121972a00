/*
 * Exports an older configuration database into delimited text files, image files and an assembled
 * config.txt, driven by one bar-separated command-line argument. The constructor parses the
 * argument and wires a BackgroundWorker. Window_Loaded connects to the server object and starts
 * the worker. DoExportWork copies the database to a _B working copy, and ExportConfigMDB fills
 * that copy's text tables step by step before writing them out. Methods return an empty string on
 * success or error text ending in a Routine= trace, and jump to their DoneWithSub label at the
 * first error. Errors gather in m_Err, which the completion handler shows with exit code -1; with
 * no errors it closes the window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Globalization;
using System.ComponentModel;
using BelneLia.AspenOnLine.RemotingHelper;
using BelneLia.AspenOnLine.AOLControls;
using AOLLocalization.Properties;
using AOLUtils;


namespace ExportPreV11Project
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Cleared by DoExportWork when the export begins and set back by the completion handler.
        /// While it is false, Window_Closing cancels each close request, so the window cannot be
        /// shut in the middle of an export.
        /// </summary>
        private bool m_CanClose = true;
        /// <summary>
        /// Error text gathered across the run. Window_Loaded appends to it on the UI thread and
        /// DoExportWork on the worker thread. The completion handler reads it only after DoWork has
        /// returned, and any non-empty value counts as failure.
        /// </summary>
        string m_Err = string.Empty;
        /// <summary>
        /// Read from the eleventh argument field as an integer and cast. It chooses the window icon
        /// and decides whether ExportConfigMDB writes the plant-data ID-to-name files.
        /// </summary>
        private AOLAppTypeEnum m_AppType;
        /// <summary>
        /// Server-side object filled by Window_Loaded from m_ServerName. The working-copy delete
        /// and copy, the dump assembly and the work-folder removal all go through it. Window_Loaded
        /// starts the worker only after this connection succeeds, so the object is set before
        /// DoExportWork uses it.
        /// </summary>
        private IAOLDCom m_AOLDCom;
        /// <summary>
        /// Working-copy path derived by the OldCfgDBPathName setter. Every database change the
        /// export makes goes to this copy; the database named in the argument is read only by the
        /// copy step in DoExportWork.
        /// </summary>
        private string m_OldCfgDBPathNameB;
        /// <summary>
        /// Export root from the tenth argument field. Output goes to its Ex subfolder, which
        /// ExportConfigMDB creates when it is missing.
        /// </summary>
        string m_ExportPath = string.Empty;
        /// <summary>
        /// Numeric form of m_fVersion, set by DoExportWork. The thresholds compared against it
        /// select which version-specific steps run.
        /// </summary>
        private float fOldConfigDBInternalVersion;
        /// <summary>
        /// Internal version of the old database as text, taken from the first argument field. It is
        /// parsed with the invariant culture, so a period is the decimal separator on every
        /// machine.
        /// </summary>
        public string m_fVersion;
        public string m_ServerName;
        /// <summary>
        /// Password of the old database, handed to each DBUtils call that opens the working copy.
        /// </summary>
        public string m_OldConfigDBPw; 
        /// <summary>
        /// Backing field of OldCfgDBPathName. Assign through the property so the _B path is derived
        /// along with it.
        /// </summary>
        public string m_OldCfgDBPathName; 
        /// <summary>
        /// Path of the old run-time database. When it is empty, ExportConfigMDB skips writing the
        /// tag-value files.
        /// </summary>
        public string m_OldRunTimeDBPathName;
        public string m_ProjectPath;
        public string m_ProjectName;
        public string m_TimeSuffix;
        /// <summary>
        /// Parsed from the ninth field with Convert.ToBoolean, which accepts True or False in any
        /// letter case. Any other text throws FormatException, and the constructor's catch turns
        /// that into its error message.
        /// </summary>
        public bool m_BackupMDBs;
        /// <summary>
        /// Runs DoExportWork off the UI thread. Because RunWorkerAsync is called from the UI
        /// thread, the completion handler runs back on that thread.
        /// </summary>
        readonly BackgroundWorker m_ExportProject = new BackgroundWorker();
        /// <summary>
        /// Cleared at the end of FormulaI2SInTextTable whatever the outcome, so no mapping held
        /// here outlives one formula pass.
        /// </summary>
        Dictionary<string, string> m_dicTagNameTIDScratch = new Dictionary<string, string>();
        Dictionary<string, string> m_dicTIDTagNameScratch = new Dictionary<string, string>();
        Dictionary<string, string> m_dicTIDTagNameFromOldConfig = new Dictionary<string, string>();
        Dictionary<string, string> m_dicTagNameTIDFromNewConfig = new Dictionary<string, string>();
        string m_OldTagVals_txt = string.Empty;

        /// <summary>
        /// Parses the launch argument. Only a command line with exactly one argument is parsed;
        /// with none or several, every field keeps its default and no handler is attached to the
        /// worker.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            string sErr = string.Empty;
            string[] arrArguments = null;
            string sArg = string.Empty;            

            try
            {
                // Element 0 of GetCommandLineArgs is the program itself, so a length of 2 means
                // exactly one argument was passed.
                string[] arrArgs = Environment.GetCommandLineArgs();

                if (arrArgs != null && arrArgs.Length == 2)
                {
                    sArg = arrArgs[1];
                    // The argument packs eleven fields between vertical bars, read in this order:
                    // version, server, password, config database, run-time database, project path,
                    // project name, time suffix, backup flag, export path and app type. Ten bars
                    // give eleven parts. A bar inside any field, such as the password, gives
                    // twelve parts and fails the count check below.
                    arrArguments = sArg.Split(AOLConstants.CharArrayVerticalBar);
                    // Any count other than eleven produces the localized format error quoting the
                    // whole argument and skips the rest of the setup.
                    if (arrArguments.Length != 11)
                    {
                        sErr = string.Format(AOLLocalization.Properties.Resources.ArgumentHasIncorrectFormat, sArg);
                        goto DoneWithSub;
                    }

                    this.m_fVersion = arrArguments[0];
                    this.m_ServerName = arrArguments[1];
                    this.m_OldConfigDBPw = arrArguments[2];
                    // Assigned through the property rather than the field so the setter also
                    // derives the _B working-copy path.
                    this.OldCfgDBPathName = arrArguments[3];
                    this.m_OldRunTimeDBPathName = arrArguments[4];
                    this.m_ProjectPath = arrArguments[5];
                    this.m_ProjectName = arrArguments[6];
                    this.m_TimeSuffix = arrArguments[7];
                    this.m_BackupMDBs = Convert.ToBoolean(arrArguments[8]);
                    this.m_ExportPath = arrArguments[9];
                    // Convert.ToInt32 throws on non-numeric text. An integer with no matching enum
                    // member still casts without error and simply sets no icon below.
                    this.m_AppType = (AOLAppTypeEnum)Convert.ToInt32(arrArguments[10]);

                    // Only the two app types tested here get their own icon from the assembly's
                    // resources.
                    if (this.m_AppType == AOLAppTypeEnum.ezAspenPlus)
                    {
                        this.Icon = BitmapFrame.Create(new Uri("pack://application:,,,/ExportPreV11Project;component/Images/AspenPlus.ico", UriKind.RelativeOrAbsolute));
                    }
                    else if (this.m_AppType == AOLAppTypeEnum.ezAspenHysys)
                    {
                        this.Icon = BitmapFrame.Create(new Uri("pack://application:,,,/ExportPreV11Project;component/Images/AspenHysysCompound-32.ico", UriKind.RelativeOrAbsolute));
                    }

                    // DoExportWork will run on the worker thread, and
                    // ExportWork_RunWorkerCompleted on the UI thread after DoExportWork returns.
                    m_ExportProject.WorkerSupportsCancellation = true;
                    m_ExportProject.WorkerReportsProgress = true;
                    m_ExportProject.DoWork += DoExportWork;
                    m_ExportProject.RunWorkerCompleted += ExportWork_RunWorkerCompleted;
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }

        // Shared exit for format errors and exceptions. The text is shown at once in a message
        // box, and the process exit code becomes -1.
        DoneWithSub:
            if (sErr.Length > 0)
            {
                // Tags the error with its source as the class name plus the method signature, the
                // same suffix every method below adds.
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                MessageBox.Show(sErr);
                Environment.ExitCode = -1;
            }
        }

        /// <summary>
        /// Holds the old configuration database path and, on each set, derives m_OldCfgDBPathNameB
        /// beside it.
        /// </summary>
        public string OldCfgDBPathName
        {
            get
            {
                return m_OldCfgDBPathName;
            }
            set
            {
                string sErr = "";
                try
                {
                    m_OldCfgDBPathName = value;
                    // A null, empty or blank path clears the derived path instead of being passed
                    // to the Path methods.
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        m_OldCfgDBPathNameB = "";
                        goto DoneWithSub;
                    }
                    // Same folder and base name with _B.mdb appended, whatever the original
                    // extension. Old\Plant.mdb gives Old\Plant_B.mdb, and a bare Plant.accdb gives
                    // Plant_B.mdb because GetDirectoryName returns an empty string for it.
                    m_OldCfgDBPathNameB = Path.Combine(Path.GetDirectoryName(m_OldCfgDBPathName), Path.GetFileNameWithoutExtension(m_OldCfgDBPathName));
                    m_OldCfgDBPathNameB += "_B.mdb";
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
            }
        }

        /// <summary>
        /// Adds a line to the window's message box from any thread. Dispatcher.Invoke runs the
        /// append on the UI thread and blocks the caller until it has finished, so messages appear
        /// in the order the worker sends them. Returns an empty string or error text;
        /// ExportConfigMDB stops when it gets error text.
        /// </summary>
        private string UpdateMessage(string sMsg)
        {
            string sErr = string.Empty;
            try
            {
                // Invoke, unlike BeginInvoke, carries an exception thrown by the append back to
                // this caller, where the catch turns it into the returned error text.
                Dispatcher.Invoke(() =>
                {
                    xMessageBox.AddLines(sMsg);
                });
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sErr.Length > 0)
            {
                sErr = sErr + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sErr;
        }

        /// <summary>
        /// Starts the export once the window is shown. It writes the start message, connects to the
        /// server and launches the worker. Failures here are added to m_Err and shown in the
        /// message box with exit code -1, and the worker is not started.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string sErr = "";
            try
            {
                // An error already in m_Err skips all the steps and goes straight to showing it.
                if (m_Err.Length > 0)
                {
                    goto DoneWithSub;
                }

                // In the designer there is no server to reach, so nothing past this point runs
                // there.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                // Appends the project name in parentheses to the existing title; a title of Export
                // becomes Export (PlantA).
                Title += " (" + m_ProjectName + ")";

                sErr = xMessageBox.Clear();
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                xMessageBox.AddLines(AOLLocalization.Properties.Resources.MigrationStartedPleaseWait);

                // Fills m_AOLDCom by reference. The worker is started only after this succeeds,
                // because DoExportWork's first file operations use that object.
                sErr = BelneLia.AspenOnLine.RemotingHelper.RemotingUtils.GetDComObjectOnServer(m_ServerName, ref m_AOLDCom);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                // RunWorkerAsync returns at once. The export continues on a pool thread while this
                // handler finishes, and the window stays responsive.
                if(m_ExportProject != null)
                {
                    m_ExportProject.RunWorkerAsync();
                }                
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }

        // Reached both by the gotos and by falling through after the worker has been started.
        DoneWithSub:
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                m_Err += sErr;
            }           
            // Covers errors from this method and any recorded earlier. The window stays open so
            // the text can be read.
            if(m_Err.Length > 0)
            {
                xMessageBox.AddLines(m_Err);
                Environment.ExitCode = -1;
            }
        }

        /// <summary>
        /// Worker-thread body of the export. It prepares the schema, recreates the _B working copy
        /// from the original database, rebuilds the text tables for older versions, and then hands
        /// the copy to ExportConfigMDB. Any error is appended to m_Err for the completion handler.
        /// </summary>
        private void DoExportWork (object sender, DoWorkEventArgs e)
        {
            string sErr = "";

            try
            {
                // Blocks closing from here until the completion handler sets the flag back.
                m_CanClose = false;
                sErr = AOLSystemHelper.InitializeSchema();
                if(sErr != "")
                {
                    goto DoneWithSub;
                }              
                bool bExists;
                // Any file at the _B path is deleted through the server object first, with bExists
                // reporting whether one was there. The copy below then writes to a path that holds
                // no file from an earlier run.
                sErr = m_AOLDCom.DeleteFile(m_OldCfgDBPathNameB, out bExists);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                // Copies the original database to the _B path through the server object. From here
                // on, only the copy is opened.
                sErr = m_AOLDCom.CopyFile(m_OldCfgDBPathName, m_OldCfgDBPathNameB, true);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                // Parsed with NumberStyles.Any under the invariant culture. "35.0" gives 35, while
                // a comma, read as a thousands separator, turns "35,0" into 350. Text that is not
                // a number throws and ends the work with that error.
                fOldConfigDBInternalVersion = float.Parse(m_fVersion, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture);
                // The thresholds pick at most one rebuild: 35 takes this branch, 36 takes the next
                // one, 37 takes neither, and exactly 35.5 matches neither test.
                if (fOldConfigDBInternalVersion < 35.5)
                {
                    UpdateMessage(AOLLocalization.Properties.Resources.PreparingTextTableStructureForAutoMigration);
                    sErr = AOLX86Utils.ADOUtils.RebuildTextTables(m_OldCfgDBPathNameB, m_OldConfigDBPw);
                    if (sErr != "")
                    {
                        goto DoneWithSub;
                    }
                    UpdateMessage(AOLLocalization.Properties.Resources.TextTablesReadyForAutoMigration);
                }
                // The plant-data variant of the rebuild, for versions strictly between 35.5 and
                // 36.5.
                if (fOldConfigDBInternalVersion > 35.5 && fOldConfigDBInternalVersion < 36.5)
                {
                    UpdateMessage(AOLLocalization.Properties.Resources.PreparingTextTableStructureForAutoMigration);
                    sErr = AOLX86Utils.ADOUtils.RebuildTextTablesForPlantData(m_OldCfgDBPathNameB, m_OldConfigDBPw);
                    if (sErr != "")
                    {
                        goto DoneWithSub;
                    }
                    UpdateMessage(AOLLocalization.Properties.Resources.TextTablesReadyForAutoMigration);
                }

                string sDestination; 
                // The export works only on the _B copy. The destination it reports is the Ex
                // folder under m_ExportPath.
                sErr = ExportConfigMDB(fOldConfigDBInternalVersion, m_OldConfigDBPw, m_OldCfgDBPathNameB, m_ExportPath,m_OldRunTimeDBPathName,  out sDestination);
                if(sErr.Length > 0)
                {
                    goto DoneWithSub;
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
                // Appending rather than assigning keeps any error Window_Loaded recorded. A
                // failure deep in the export carries one Routine= line per method it passed
                // through: for example TextTable2File, then TextTables2Files, then
                // ExportConfigMDB, and finally this method.
                m_Err += sErr;
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoExportWork returns. It re-enables closing. It then either
        /// shows m_Err with exit code -1 and leaves the window open, or closes the window when the
        /// export recorded no error.
        /// </summary>
        private void ExportWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string sErr = string.Empty;
            try
            {
                m_CanClose = true;
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }

            if (sErr.Length > 0)
            {
                sErr = sErr + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                UpdateMessage(sErr);
                Environment.ExitCode = -1;
            }
            else
            {
                if (!string.IsNullOrEmpty(m_Err))
                {
                    UpdateMessage(m_Err);
                    Environment.ExitCode = -1;
                }
                else
                {
                    // The close now passes Window_Closing, because m_CanClose was set to true
                    // above.
                    Close();
                }
            }        
        }

        /// <summary>
        /// Runs each export step against the working copy sConfigMDBPathName, writing under
        /// sExportPath\Ex. The order matters. First the text tables receive the transferred data
        /// and their foreign-key IDs are replaced by names. Then INT and DOUBLE fields are written
        /// as text, and formulas, plot scales and images are rewritten. Only then are the text
        /// tables written to files, assembled into config.txt by the server object, and the
        /// optional tag values saved. It stops at the first failure, and a message-box error in
        /// sMsgErr is placed ahead of sErr.
        /// </summary>
        private string ExportConfigMDB(float fOldVersion, string sPw, string sConfigMDBPathName, string sExportPath, string sOldRunTimeInfoDB, out string sDestination)
        {
            string sErr = "";
            string sMsgErr = "";
            string[] arrConfigTables;
            string sDumpFromServer = "";

            // Field lists the old database actually has, one per table, filled by
            // GetAvailableFieldsForTables. The dictionaries built from them serve as
            // field-membership lookups in later steps.
            string[] arrFieldSetup = null, arrFieldModels = null, arrFieldTags = null, arrFieldVariables = null, arrFieldUnitsTypes = null, arrFieldUnits = null;
            string[] arrFieldModelRunInputs = null, arrFieldXFiles = null, arrFieldDCRuns = null, arrFieldResultSets = null, arrFieldSnapshots = null, arrFieldRunSequences = null, arrFieldJournals = null, arrFieldCaseScripts = null, arrFieldReadSupScripts = null;
            Dictionary<string, string> dicFieldSetup = new Dictionary<string, string>();
            Dictionary<string, string> dicFieldModels = new Dictionary<string, string>();
            Dictionary<string, string> dicFieldTags = new Dictionary<string, string>();
            Dictionary<string, string> dicFieldVariables = new Dictionary<string, string>();
            Dictionary<string, string> dicFieldUnitsTypes = new Dictionary<string, string>();
            Dictionary<string, string> dicFieldUnits = new Dictionary<string, string>();
            Dictionary<string, string> dicFieldModelRunInputs = null;
            Dictionary<string, string> dicFieldXFiles = null;
            Dictionary<string, string> dicFieldDCRuns = null;
            Dictionary<string, string> dicFieldResultSets = null;
            Dictionary<string, string> dicFieldSanpshots = null;
            Dictionary<string, string> dicFieldRunSequences = null;
            Dictionary<string, string> dicFieldJournals = null;
            Dictionary<string, string> dicFieldCaseScripts = null;
            Dictionary<string, string> dicFieldReadSupScripts = null;
            string sOldTagValsPathName = string.Empty;
            // Assigned before the try so the out value is set even when a step fails.
            sDestination = Path.Combine(sExportPath, "Ex");

            try
            {
                string sWorkDir, sTagValDir, sTextTable;
                // The time suffix gives each run its own work folder. The server object deletes
                // that folder at the end of a successful export.
                sWorkDir = Path.Combine(sDestination, "WorkDir" + AOLTime.TimeAsFileFolderNameSuffixShort());
                sTagValDir = Path.Combine(sDestination, "TagVals");
                sOldTagValsPathName = Path.Combine(sDestination, "OldTagVals.txt");
            
                // Creates Ex when needed. The TagVals folder is created later, and only when a
                // run-time database is given.
                if (!Directory.Exists(sDestination))
                {
                    Directory.CreateDirectory(sDestination);
                }

                // Called with the Variables table, its Description field, the VarID key, a
                // semicolon and a space. The semicolon is also the column delimiter passed to each
                // text-file export below, where one inside a description would split that row into
                // extra columns.
                sErr = DBUtils.RepalceForAField(sPw, sConfigMDBPathName, "Variables", "Description", "VarID", AOLConstants.StringSemicolon, " ");
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                // Reads, for the given version, which fields each of the fifteen tables has in the
                // old database. Later steps use these lists to limit the fields they handle.
                sErr = DBUtils.GetAvailableFieldsForTables(fOldVersion, sPw, sConfigMDBPathName, out arrFieldSetup, out arrFieldModels, out arrFieldTags, out arrFieldVariables,
                    out arrFieldUnitsTypes, out arrFieldUnits, out arrFieldDCRuns, out arrFieldResultSets, out arrFieldRunSequences, out arrFieldSnapshots, out arrFieldModelRunInputs,
                    out arrFieldCaseScripts, out arrFieldReadSupScripts, out arrFieldJournals, out arrFieldXFiles);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                // Prunes the Setup list in place before it becomes a dictionary, so dicFieldSetup
                // holds the pruned list too.
                sErr = AOLSystemHelper.RemoveObsoleteFieldsInSetup(ref arrFieldSetup);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                // Each list becomes a dictionary for membership tests. CommandsForFillFKeyFields
                // and GetCommandsForToTextTableDuringExportForDecimalData look field names up in
                // upper case, for example OVERRIDETAG.
                sErr = ArrayUtils.Array2Dictionary(arrFieldSetup, out dicFieldSetup);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldModels, out dicFieldModels);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldTags, out dicFieldTags);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldVariables, out dicFieldVariables);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldUnitsTypes, out dicFieldUnitsTypes);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldUnits, out dicFieldUnits);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldDCRuns, out dicFieldDCRuns);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldResultSets, out dicFieldResultSets);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldRunSequences, out dicFieldRunSequences);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldSnapshots, out dicFieldSanpshots);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldModelRunInputs, out dicFieldModelRunInputs);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldCaseScripts, out dicFieldCaseScripts);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldReadSupScripts, out dicFieldReadSupScripts);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldJournals, out dicFieldJournals);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = ArrayUtils.Array2Dictionary(arrFieldXFiles, out dicFieldXFiles);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                // From here on, each stage is bracketed by a start message and a done message. A
                // failure of a message itself also stops the export.
                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.TransferingNonDecimalDataToTextTables);
                if(sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                string sSQL, sWhere;
                // Blank OutPutToIMD values become 'No'. The COUNT query of rows still blank and
                // the value 0 are passed along with the update so DBUtils can check the change.
                sSQL = "UPDATE Tags SET OutPutToIMD='No' WHERE OutPutToIMD=''";
                sWhere = "SELECT COUNT(*) As MyCount FROM Tags WHERE OutPutToIMD=''";
                sErr = DBUtils.ChangeAndConfirm(sPw, sConfigMDBPathName, sSQL, sWhere, 0);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                // Builds the transfer commands from the field lists of the configuration tables.
                // The plant-data tables follow separately below.
                sErr = AOLSystemHelper.CommandsForTransferNonDecimalDataToTextTables(false, 0,  ProjectExportTypeEnum.App, null, m_AOLDCom, arrFieldSetup, arrFieldModels, arrFieldTags, arrFieldVariables, arrFieldUnitsTypes,
                    arrFieldUnits, arrFieldCaseScripts, arrFieldReadSupScripts, arrFieldJournals, arrFieldXFiles, out arrConfigTables);

                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                // Runs the built commands on the working copy. arrConfigTables is reused for each
                // batch of commands in turn.
                sErr = DBUtils.ExecuteCommands(sPw, sConfigMDBPathName, arrConfigTables);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                // Plant-data tables are handled only past 35.5: version 36 runs this block, and 35
                // skips it. The same threshold gates the plant-data parts of the foreign-key and
                // decimal steps.
                if (fOldVersion > 35.5)
                {
                    sErr = AOLSystemHelper.CommandsForTransferPlantDataNonDecimalDataToTextTables(ProjectExportTypeEnum.App, arrFieldDCRuns, arrFieldResultSets,
                        arrFieldRunSequences, arrFieldSnapshots, arrFieldModelRunInputs, null, null, null, null, null, null,
                        out arrConfigTables, null, null, null, null, null);
                    if (sErr.Length > 0)
                    {
                        goto DoneWithSub;
                    }

                    sErr = DBUtils.ExecuteCommands(sPw, sConfigMDBPathName, arrConfigTables);
                    if (sErr.Length > 0)
                    {
                        goto DoneWithSub;
                    }
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.NonDecimalDataTransferredToTextTables);
                if (sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sErr = DBUtils.FixScrResetBaseSpecInDB(sPw, sConfigMDBPathName);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.UpdatingForeignKeysInTextTables);
                if(sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                // These statements are UPDATEs with inner joins, which change only rows already
                // present in the text tables, so they must follow the transfer above. Passing App
                // means the list includes the statements that are skipped for a NewConfig export.
                sErr = CommandsForFillFKeyFields(fOldVersion, ProjectExportTypeEnum.App, null, m_AOLDCom, dicFieldSetup, dicFieldModels, dicFieldTags, dicFieldVariables,
                    dicFieldUnitsTypes, dicFieldUnits, out arrConfigTables);
                if(sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sErr = DBUtils.ExecuteCommands(sPw, sConfigMDBPathName, arrConfigTables);
                if(sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.ForeignKeysInTextTablesUpdated);
                if(sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.TransferingDecimalDataToTextTables);
                if (sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                // Builds one UPDATE per table that writes the INT and DOUBLE fields as text.
                sErr = CommandsForTransferDecimalDataToTextTables(fOldVersion, m_AOLDCom, arrFieldSetup, arrFieldModels, arrFieldTags, arrFieldVariables, arrFieldUnitsTypes,
                    arrFieldUnits, arrFieldDCRuns, arrFieldResultSets, arrFieldRunSequences, arrFieldSnapshots, arrFieldModelRunInputs, out arrConfigTables);
                if(sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sErr = DBUtils.ExecuteCommands(sPw, sConfigMDBPathName, arrConfigTables);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.DecimalDataTransferredToTextTables);
                if (sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.UpdatingFormula);
                if (sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                // ID-to-name files for DCRuns, RunSequences, ResultSets and Snapshots are written
                // only for the two app types tested here, and only for versions strictly between
                // 35.5 and 37.0. Version 36 writes them; 35 and 37 do not.
                if(m_AppType == AOLAppTypeEnum.ezAspenPlus || m_AppType == AOLAppTypeEnum.ezAspenHysys)
                {
                    if(fOldVersion > 35.5 && fOldVersion < 37.0)
                    {
                        sErr = UpdateIDNameMapsForPlantData(sPw, sConfigMDBPathName);
                        if (sErr.Length > 0)
                        {
                            goto DoneWithSub;
                        }
                    }
                }

                // Rewrites the formulas of calculated tags in textTags. It also writes
                // OldTIDTagName.txt from the tag list of this copy.
                sErr = FormulaI2SInTextTable(m_AOLDCom, sPw, sConfigMDBPathName);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.FormulaUpdated);
                if (sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                List<string> lstCommonds;
                // The plot-scale command is built here and then run against the working copy, like
                // the batches above.
                sErr =  UpdatePlotScale(out lstCommonds);
                if(sErr != "")
                {
                    goto DoneWithSub;
                }

                // lstCommonds holds the single statement built by UpdatePlotScale.
                sErr = DBUtils.ExecuteCommands(sPw, sConfigMDBPathName, lstCommonds.ToArray());
                if(sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.TransferringImagesToFiles);
                if(sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                // Images go to the Ex folder itself, not to the work folder, so they remain after
                // the work folder is deleted at the end.
                sErr = Image2TextTable(null, m_AOLDCom, sPw, sConfigMDBPathName, sDestination);
                if(sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.ImagesTransferredToFiles);
                if(sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.TransferringDataFromTextTablesToFiles);
                if(sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                // Writes each text table to its own delimited file in the work folder, which is
                // then handed to the dump step.
                sErr = TextTables2Files(fOldVersion, sPw, sConfigMDBPathName, sWorkDir, dicFieldSetup, dicFieldModels, dicFieldTags, dicFieldVariables, dicFieldUnitsTypes, dicFieldUnits, 
                    dicFieldDCRuns, dicFieldResultSets, dicFieldRunSequences, dicFieldSanpshots, dicFieldModelRunInputs, dicFieldCaseScripts, dicFieldReadSupScripts,
                    dicFieldJournals, dicFieldXFiles);
                if(sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.DataTransferredFromTextTablesToFiles);
                if(sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                // Pumps pending Windows Forms messages on the calling thread between stages.
                System.Windows.Forms.Application.DoEvents();

                // The table list is fetched again and passed by reference to GetWholeDump,
                // together with the version, the work folder and the semicolon delimiter. The
                // assembled text comes back in sDumpFromServer.
                sErr = AOLSystemHelper.GetConfigTables(out arrConfigTables);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.AssemblingDumpFile);
                if (sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sErr = m_AOLDCom.GetWholeDump(fOldVersion, sWorkDir, ref arrConfigTables, AOLConstants.StringSemicolon, out sDumpFromServer);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.DumpFileAssemblied);
                if (sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.SavingDumpFile);
                if (sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                // The assembled dump is saved as config.txt in Ex, next to the image files.
                sErr = FileFolderUtils.PutFileContent(Path.Combine(sDestination, "config.txt"), sDumpFromServer);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.DumpFileSaved);
                if (sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.ConfigurationInformationHasBeenSuccessfullyExported);
                if (sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                System.Windows.Forms.Application.DoEvents();

                sMsgErr = UpdateMessage(AOLLocalization.Properties.Resources.TheConfigurationDatabaseHasBeenExportedSuccessfully);
                if(sMsgErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                // Tag values are exported only when a run-time database path was given. The table
                // is written into TagVals, and the returned text is saved as OldTagVals.txt.
                if (sOldRunTimeInfoDB != "")
                {
                    if (!Directory.Exists(sTagValDir))
                    {
                        Directory.CreateDirectory(sTagValDir);
                    }

                    sErr = DBUtils.TagValsTable2File(sOldRunTimeInfoDB, sTagValDir, out sTextTable);
                    if (sErr != "")
                    {
                        goto DoneWithSub;
                    }

                    sErr = FileFolderUtils.PutFileContent(sOldTagValsPathName, sTextTable);
                    if (sErr != "")
                    {
                        goto DoneWithSub;
                    }                    
                }

                // The last step. Its error, if any, becomes the method's result even though every
                // file has already been written.
                sErr = m_AOLDCom.DeleteDirectory(sWorkDir, true);
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }

        DoneWithSub:
            if (sMsgErr.Length > 0)
            {
                // A failed status message is put ahead of any step error so both reach the caller
                // in one string.
                sErr = sMsgErr + sErr;
            }
            if (sErr.Length > 0)
            {
                sErr = sErr + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            System.Windows.Forms.Application.DoEvents();
            return sErr;
        }

        /// <summary>
        /// Builds one command that resets the plot scale of tags whose lower limit is not below the
        /// upper limit. A tag with lower 100 and upper 100, or lower 50 and upper 10, gets -1e+35
        /// and 1e+35 in textTags, with both UserEntered flags set to 0. A tag with lower 0 and
        /// upper 50 is left alone. The comparison reads the original Tags table, while the new
        /// values go to textTags.
        /// </summary>
        public static string UpdatePlotScale(out List<string> lstCommand)
        {
            string sErr = "";
            lstCommand = new List<string>();

            try
            {
                lstCommand.Add("UPDATE textTags INNER JOIN Tags ON textTags.TID=Tags.TID SET textTags.LowerPlotScale='" + (-1e+35).ToString() + "', textTags.UpperPlotScale='"
                    + (1e+35).ToString() + "', textTags.LowerPlotScaleUserEntered=0, textTags.UpperPlotScaleUserEntered=0 WHERE Tags.LowerPlotScale >= Tags.UpperPlotScale");
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sErr != "")
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }

            return sErr;
        }

        /// <summary>
        /// Converts the formulas of calculated tags in the working copy in the I2S direction.
        /// UpdateTIDTagNameDics runs first because it loads the tag rows into AOLGUIUtils, whose
        /// lookup methods are then handed to the conversion overload.
        /// </summary>
        public string FormulaI2SInTextTable(IAOLDCom xTheDCom, string sPw, string sConfigMDBPathName)
        {
            string sErr = "";
            try
            {                
                sErr = UpdateTIDTagNameDics(true, xTheDCom, sPw, sConfigMDBPathName);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                sErr = this.FormulaI2SInTextTable(null, xTheDCom, sPw, sConfigMDBPathName, AOLGUIUtils.GetTagNameFromTID, AOLGUIUtils.GetTIDFromTagName);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }

        // The scratch dictionaries are cleared on every exit path, whether the conversion
        // succeeded or failed.
        DoneWithSub:

            m_dicTagNameTIDScratch.Clear();
            m_dicTIDTagNameScratch.Clear();

            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }

            return sErr;
        }

        /// <summary>
        /// Reads each tag's TID and TagName from the given database and passes the rows to
        /// AOLGUIUtils to build its maps. It then writes AOLGUIUtils.DicTIDTagNameFromOldConfig to
        /// a file. The DataTable is released in the tail on every exit.
        /// </summary>
        public string UpdateTIDTagNameDics(bool bIsForExport, IAOLDCom xTheDCom, string sPw, string sConfigMDBPathName)
        {
            string sErr = "";
            DataTable rs = null;

            try
            {  
                // Sorted by TagName, so AOLGUIUtils receives the rows in name order.
                string sSQL = "SELECT TID, TagName FROM Tags ORDER BY TagName";
                sErr = DBUtils.GetCliRS(sPw, sConfigMDBPathName, sSQL, out rs);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }
                sErr = AOLGUIUtils.UpdateTIDTagNameDicsViaRS(bIsForExport, rs);                
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sErr = SaveOldTIDTagNamrToTxt();                               
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }

        DoneWithSub:
            if (rs != null)
            {                
                rs.Clear();
                rs.Dispose();
                rs = null;
            }

            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }

            return sErr;
        }

        /// <summary>
        /// Writes AOLGUIUtils.DicTIDTagNameFromOldConfig to Ex\OldTIDTagName.txt under
        /// m_ExportPath, one key;value pair per line, such as 12;FI100. A null or empty dictionary
        /// writes no file and returns success.
        /// </summary>
        public string SaveOldTIDTagNamrToTxt()
        {
            string sErr = string.Empty;
            List<string> lstLines = new List<string>();
            string sSrcFileContent = string.Empty;
            string sSrcFileName = string.Empty;

            try
            {
                if (AOLGUIUtils.DicTIDTagNameFromOldConfig == null)
                {
                    goto DoneWithSub;
                }

                sSrcFileName = Path.Combine(m_ExportPath, "Ex", "OldTIDTagName.txt");                             
                foreach(KeyValuePair<string, string> xItem in AOLGUIUtils.DicTIDTagNameFromOldConfig)
                {                    
                    lstLines.Add(xItem.Key + AOLConstants.StringSemicolon + xItem.Value);
                }
                // Lines are joined with Environment.NewLine, so the last line has no trailing line
                // break.
                if(lstLines.Count > 0)
                {
                    sSrcFileContent = string.Join(Environment.NewLine, lstLines);
                    sErr = FileFolderUtils.PutFileContent(sSrcFileName, sSrcFileContent);
                    if (sErr.Length > 0)
                    {
                        goto DoneWithSub;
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

        public string UpdateIDNameMapsForPlantData(string sPw, string sConfigMDBPathName)
        {
            string sErr = string.Empty;
            string sSql = string.Empty;
            string sIDField = string.Empty;
            string sNameField = string.Empty;
            string sOldTxtFileName = string.Empty;
            DataTable rs = null;
            Dictionary<string, string> dicIDNames = new Dictionary<string, string>();
            List<string> lstTables = new List<string>() { "DCRuns", "RunSequences", "ResultSets", "Snapshots" };
            try
            {
                foreach (string sTable in lstTables)
                {
                    sSql = string.Empty;
                    sIDField = string.Empty;
                    sNameField = string.Empty;
                    rs = null;
                    dicIDNames.Clear();
                    // Each table names its own ID field and output file; all four use Name as the
                    // name field.
                    switch (sTable)
                    {
                        case "DCRuns":
                            sIDField = "DCRunID";
                            sNameField = "Name";
                            sOldTxtFileName = "OldDCRunIDName.txt";
                            break;
                        case "RunSequences":
                            sIDField = "SeqID";
                            sNameField = "Name";
                            sOldTxtFileName = "OldRunSeqenceIDName.txt";
                            break;
                        case "ResultSets":
                            sIDField = "ResultSetID";
                            sNameField = "Name";
                            sOldTxtFileName = "OldResultsetIDName.txt";
                            break;
                        case "Snapshots":
                            sIDField = "SnapshotID";
                            sNameField = "Name";
                            sOldTxtFileName = "OldSnapshotIDNamne.txt";
                            break;
                    }
                    // Reached only by a table without a case above. It ends the loop early and
                    // returns success.
                    if (string.IsNullOrEmpty(sIDField) || string.IsNullOrEmpty(sNameField))
                    {
                        goto DoneWithSub;
                    }
                    // For DCRuns this reads SELECT DCRunID, Name FROM DCRuns ORDER BY Name.
                    sSql = string.Format("SELECT {0}, {1} FROM {2} ORDER BY {3}", sIDField, sNameField, sTable, sNameField);
                    sErr = DBUtils.GetCliRS(sPw, sConfigMDBPathName, sSql, out rs);
                    if (sErr != "")
                    {
                        goto DoneWithSub;
                    }
                    // The ID column is unboxed as int, so a non-integer or null ID throws, and a
                    // repeated ID makes Add throw. Either way, the catch ends the method with an
                    // error. A null Name becomes an empty string through DBNull's ToString.
                    foreach (DataRow row in rs.Rows)
                    {
                        int iID = (int)row[sIDField];
                        string sID = iID.ToString();
                        string sName = row[sNameField].ToString().ToUpper();
                        dicIDNames.Add(sID, sName);
                    }
                    // dicIDNames is cleared at the top of each pass, so each file holds only its
                    // own table's rows.
                    sErr = SaveOldIDNameMaps2File(sOldTxtFileName, dicIDNames);
                    if (sErr != "")
                    {
                        goto DoneWithSub;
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

        /// <summary>
        /// Writes one key;value line per entry into the Ex folder under m_ExportPath, joined with
        /// Environment.NewLine. A null or empty dictionary returns success without creating the
        /// file.
        /// </summary>
        private string SaveOldIDNameMaps2File(string sFileName, Dictionary<string, string> dicIDNames)
        {
            string sErr = string.Empty;
            string sSrcFileName = string.Empty;
            List<string> lstLines = new List<string>();
            string sSrcFileContent = string.Empty;
            try
            {
                if(dicIDNames == null || dicIDNames.Count == 0)
                {
                    goto DoneWithSub;
                }
                sSrcFileName = Path.Combine(m_ExportPath, "Ex", sFileName);
                foreach (KeyValuePair<string, string> xItem in dicIDNames)
                {
                    lstLines.Add(xItem.Key + AOLConstants.StringSemicolon + xItem.Value);
                }
                if (lstLines.Count > 0)
                {
                    sSrcFileContent = string.Join(Environment.NewLine, lstLines);
                    sErr = FileFolderUtils.PutFileContent(sSrcFileName, sSrcFileContent);
                    if (sErr.Length > 0)
                    {
                        goto DoneWithSub;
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

        /// <summary>
        /// Rewrites the textTags formulas of calculated tags with TagGroup.ConvertFormula in the
        /// I2S direction. With a configuration object, it uses the client app's password and tag
        /// group, and runs the updates through that object. With null, as this window passes, it
        /// uses sPw, the static ConvertFormula with the two lookup delegates, and DBUtils on the
        /// given file. One UPDATE per formula is collected, and all run as one batch at the end.
        /// </summary>
        public string FormulaI2SInTextTable(IAOLConfig xTheConfigObj, IAOLDCom xTheDCom, string sPw, string sConfigMDBPathName,
            GetTagNameFromTIDDelegate xGetTagNameFromTID, GetTIDFromTagNameDelegate xGetTIDFromTagName)
        {
            string sErr = "";
            DataTable rs = null;
            string sSQL, sFormula, sNewFormula = "";
            TagGroup xTagGroup = null;
            string[] arrCommand;
            List<string> lstCommonds = null;

            try
            {
                // Reads textTags, so the formulas are those already copied into the text table.
                // The type number is the strCalculated enum value cast to short.
                sSQL = "SELECT TID, Formula FROM textTags WHERE TagType = " + ((short)TagTypeEnum.strCalculated).ToString() + " AND (NOT Formula IS NULL)";
                if (xTheConfigObj != null)
                {
                    sErr = DBUtils.GetCliRS(((ClientAppContent)AOLGUIUtils.theWinAppContent).Pw, sConfigMDBPathName, sSQL, out rs);
                    if (sErr.Length > 0)
                    {
                        goto DoneWithSub;
                    }
                }
                else
                {
                    sErr = DBUtils.GetCliRS(sPw, sConfigMDBPathName, sSQL, out rs);
                    if (sErr.Length > 0)
                    {
                        goto DoneWithSub;
                    }
                }

                if (rs.Rows.Count > 0)
                {
                    lstCommonds = new List<string>();
                    if (xTheConfigObj != null)
                    {
                        // The running client's tag group is used only when a configuration object
                        // is given.
                        xTagGroup = ((ClientAppContent)AOLGUIUtils.theWinAppContent).TheProjInfo.theTagGroup;
                    }

                    foreach (DataRow row in rs.Rows)
                    {
                        // A DBNull formula is treated as an empty string and converted like any
                        // other formula.
                        if (row["Formula"] == System.DBNull.Value)
                        {
                            sFormula = "";
                        }
                        else
                        {
                            sFormula = row["Formula"].ToString();
                        }

                        if (xTheConfigObj != null)
                        {
                            sErr = xTagGroup.ConvertFormula("I2S", sFormula, out sNewFormula, false);
                            if (sErr.Length > 0)
                            {
                                goto DoneWithSub;
                            }
                        }
                        else
                        {
                            sErr = TagGroup.ConvertFormula("I2S", sFormula, xGetTagNameFromTID, xGetTIDFromTagName, out sNewFormula, false);
                            if (sErr.Length > 0)
                            {
                                goto DoneWithSub;
                            }
                        }

                        sFormula = sNewFormula;
                        // An empty conversion result writes an empty string literal rather than
                        // NULL.
                        if (sFormula.Length == 0)
                        {
                            lstCommonds.Add("UPDATE textTags SET Formula = '' WHERE TID = " + row["TID"].ToString());
                        }
                        else
                        {
                            // Single quotes are doubled for the SQL string literal, so A'B is
                            // written as 'A''B'.
                            lstCommonds.Add("UPDATE textTags SET Formula = '" + sFormula.Replace("'", "''") + "' WHERE TID = " + row["TID"].ToString());
                        }
                    }

                    // The result set is released before the updates run; the tail releases it only
                    // on an early exit.
                    if (rs != null)
                    {
                        rs.Clear();
                        rs.Dispose();
                        rs = null;
                    }

                    arrCommand = lstCommonds.ToArray();

                    if (xTheConfigObj != null)
                    {
                        sErr = xTheConfigObj.ExecuteCommands(((ClientAppContent)AOLGUIUtils.theWinAppContent).Pw, arrCommand);
                        if (sErr.Length > 0)
                        {
                            goto DoneWithSub;
                        }
                    }
                    else
                    {
                        sErr = DBUtils.ExecuteCommands(sPw, sConfigMDBPathName, arrCommand);
                        if (sErr.Length > 0)
                        {
                            goto DoneWithSub;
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
                rs.Clear();
                rs.Dispose();
                rs = null;
            }

            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }

            return sErr;
        }

        /// <summary>
        /// Moves each image's binary picture from ImageDisplay into a file Image_&lt;ID&gt;.img in
        /// sDumpPath, and sets textImageDisplay.Picture to that bare file name; ImageID 4 gives
        /// Image_4.img. All files are written before any UPDATE runs, so a failed file leaves
        /// earlier files on disk and no table changed.
        /// </summary>
        public static string Image2TextTable(IAOLConfig xTheConfigObj, IAOLDCom xTheDCom,
            string sPw, string sConfigMDBPathName, string sDumpPath)
        {
            string sErr = "";
            DataTable rs = null;
            string sImageID = "";
            string sPathName = "";
            string sFileName;
            string[] arrCommand;
            List<string> lstCommonds = null;

            try
            {
                string sSQL;
                // The inner join lists only images present in both tables. The binary is read from
                // ImageDisplay, not from the text table.
                sSQL = "SELECT textImageDisplay.ImageID, textImageDisplay.Picture, ImageDisplay.Picture FROM textImageDisplay INNER JOIN ImageDisplay ON textImageDisplay.ImageID = ImageDisplay.ImageID";
                if (xTheConfigObj != null)
                {
                    sErr = DBUtils.GetCliRS(((ClientAppContent)AOLGUIUtils.theWinAppContent).Pw, sConfigMDBPathName, sSQL, out rs);
                    if (sErr.Length > 0)
                    {
                        goto DoneWithSub;
                    }
                }
                else
                {
                    sErr = DBUtils.GetCliRS(sPw, sConfigMDBPathName, sSQL, out rs);
                    if (sErr.Length > 0)
                    {
                        goto DoneWithSub;
                    }
                }

                if (rs.Rows.Count > 0)
                {
                    lstCommonds = new List<string>();
                    foreach (DataRow row in rs.Rows)
                    {
                        sImageID = row["ImageID"].ToString();
                        sFileName = "Image_" + sImageID + ".img";
                        sPathName = Path.Combine(sDumpPath, "Image_" + sImageID + ".img");
                        // Writes the binary field to the full path in sDumpPath; the first failure
                        // stops the loop.
                        sErr = BinaryFieldUtils.FieldToFile(row["ImageDisplay.Picture"], sPathName);
                        if (sErr.Length > 0)
                        {
                            goto DoneWithSub;
                        }

                        // Stores the file name without a folder, so the reference does not depend
                        // on where the export was written.
                        lstCommonds.Add("UPDATE textImageDisplay SET Picture = '" + sFileName + "' WHERE ImageID = " + row["ImageID"].ToString());
                    }

                    if (rs != null)
                    {
                        rs.Clear();
                        rs.Dispose();
                        rs = null;
                    }
                    arrCommand = lstCommonds.ToArray();

                    if (xTheConfigObj != null)
                    {
                        sErr = DBUtils.ExecuteCommands(((ClientAppContent)AOLGUIUtils.theWinAppContent).Pw, sConfigMDBPathName, arrCommand);
                        if (sErr.Length > 0)
                        {
                            goto DoneWithSub;
                        }
                    }
                    else
                    {
                        sErr = DBUtils.ExecuteCommands(sPw, sConfigMDBPathName, arrCommand);
                        if (sErr.Length > 0)
                        {
                            goto DoneWithSub;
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
                rs.Clear();
                rs.Dispose();
                rs = null;
            }
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }

            return sErr;
        }

        /// <summary>
        /// Writes each configuration table that exists in the given version from its text table to
        /// a delimited file in sWorkDir. For each table it fetches the text-table field and type
        /// lists, and drops fields missing from the old database for the fifteen tables with a case
        /// below. It then applies the Tags type adjustment, gets the export order and calls
        /// TextTable2File. Tables outside the switch keep their full field list.
        /// </summary>
        private string TextTables2Files(float fOldVersion, string sPw, string sConfigMDBPathName, string sWorkDir, Dictionary<string, string> dicFieldSetup, Dictionary<string, string> dicFieldModels, Dictionary<string, string> dicFieldTags,
            Dictionary<string, string> dicFieldVariables, Dictionary<string, string> dicFieldUnitsTypes, Dictionary<string, string> dicFieldUnits, 
            Dictionary<string, string> dicFieldDCRuns, Dictionary<string, string> dicFieldResultSets, Dictionary<string, string> dicFieldRunSequences, 
            Dictionary<string, string> dicFieldSanpshots, Dictionary<string, string> dicFieldModelRunInputs, Dictionary<string, string> dicFieldCaseScripts,
            Dictionary<string, string> dicFieldReadSupScripts, Dictionary<string, string> dicFieldJournals, Dictionary<string, string> dicFieldXFiles)
        {
            string sErr = string.Empty;
            string[] arrConfigTables;
            string[] arrDType, arrFld;
            string sOrder = "";

            try
            {
                sErr = AOLSystemHelper.GetConfigTables(out arrConfigTables);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }

                for (int iTbl = 0; iTbl < arrConfigTables.Length; iTbl++)
                {
                    // Tables the old version does not have are skipped entirely.
                    if (AOLSystemHelper.TableExistsForGivenVersion(fOldVersion, arrConfigTables[iTbl]))
                    {
                        sErr = AOLSystemHelper.GetTextTableFlds(arrConfigTables[iTbl], out arrDType, out arrFld);
                        if (sErr.Length > 0)
                        {
                            goto DoneWithSub;
                        }

                        // Upper-cased so the case labels match however the table list spells the
                        // name.
                        string sTableName = arrConfigTables[iTbl].ToUpper();
                        switch (sTableName)
                        {
                            case "SETUP":
                                // Setup has its own pruning routine; the other tables share
                                // RemoveNonExistentFields.
                                sErr = SQLDBUtils.RemoveNonExistentFieldsForSetup(dicFieldSetup, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;

                            case "MODELS":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldModels, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;

                            case "TAGS":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldTags, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                // Before 36.0, TestValue and ManualInputValue are declared as Text
                                // in the schema. Version 34 gets only this; 35.0 gets this and the
                                // file fix below; 36.0 gets neither.
                                if (fOldVersion < 36.0)
                                {
                                    for (int idx = 0; idx < arrFld.Length; idx++)
                                    {
                                        if ("TestValue".Equals(arrFld[idx], StringComparison.InvariantCultureIgnoreCase) || "ManualInputValue".Equals(arrFld[idx], StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            arrDType[idx] = "Text";
                                        }
                                    }
                                }
                                break;

                            case "VARIABLES":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldVariables, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;

                            case "UNITSTYPES":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldUnitsTypes, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;

                            case "UNITS":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldUnits, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;

                            case "DCRUNS":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldDCRuns, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;

                            case "RESULTSETS":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldResultSets, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;

                            case "RUNSEQUENCES":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldRunSequences, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;
                            case "SNAPSHOTS":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldSanpshots, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;
                            case "MODELRUNINPUTS":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldModelRunInputs, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;
                            case "CASESCRIPTS":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldCaseScripts, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;
                            case "READSUPSCRIPTS":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldReadSupScripts, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;
                            case "JOURNALS":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldJournals, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;
                            case "XFILES":
                                sErr = SQLDBUtils.RemoveNonExistentFields(dicFieldXFiles, ref arrFld, ref arrDType);
                                if (sErr != "")
                                {
                                    goto DoneWithSub;
                                }
                                break;
                        }

                        // Asks for the ordering columns of this table. A non-empty answer becomes
                        // an ORDER BY clause, and an empty one leaves the file unsorted. sOrder is
                        // reset by each call because it is an out value.
                        sErr = AOLSystemHelper.ExportImportOrder(arrConfigTables[iTbl], true, out sOrder);
                        if (sErr.Length > 0)
                        {
                            goto DoneWithSub;
                        }                       
                        if (sOrder.Length > 0)
                        {
                            sOrder = " ORDER BY " + sOrder;
                        }
                        sErr = TextTable2File(sPw, sConfigMDBPathName, sWorkDir, arrConfigTables[iTbl], AOLConstants.StringSemicolon, ref arrFld, arrDType, "", sOrder);
                        if (sErr.Length > 0)
                        {
                            goto DoneWithSub;
                        }

                        // For versions strictly between 34.5 and 35.5, the written Tags file is
                        // post-processed in sWorkDir using the current thread culture.
                        if (fOldVersion > 34.5 && fOldVersion < 35.5 && sTableName.Equals("TAGS", StringComparison.InvariantCultureIgnoreCase))
                        {
                            sErr = FileFolderUtils.FixTestValueAndManualInputValue(sWorkDir, AOLConstants.StringSemicolon, Thread.CurrentThread.CurrentCulture);
                            if (sErr != "")
                            {
                                goto DoneWithSub;
                            }
                        }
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

        /// <summary>
        /// Writes one text table to TableQueryName.txt in sWorkDir through the text driver. It
        /// builds the schema.ini section describing the file and a SELECT ... INTO statement, then
        /// passes both to DBUtils.Table2TxtFile. arrFld is a ref parameter: on return it holds the
        /// bracketed names, with null entries removed when any were present.
        /// </summary>
        public string TextTable2File(string sPw, string sConfigMDBPathName, string sWorkDir, string TableQueryName, string sDelimiter,
       ref string[] arrFld, string[] arrDType, string sSQL, string sOrder)
        {
            string sErr = "";
            string sTable2TxtFileSQL = "";
            List<string> lstCommands = null;
            string sSchema = "";
            try
            {
                lstCommands = new List<string>();
                // The section header names the output file, such as [Tags.txt]; the text driver's
                // schema.ini keys column definitions by file name.
                lstCommands.Add("[" + TableQueryName + ".txt]");
                lstCommands.Add("ColNameHeader = True");
                // Comma and tab have their own format names. Any other delimiter is spelled out,
                // so a semicolon gives Format = Delimited(;).
                if (sDelimiter.Equals(",", StringComparison.InvariantCultureIgnoreCase))
                {
                    lstCommands.Add("Format = CSVDelimited");
                }
                else if (sDelimiter.Equals("\t", StringComparison.InvariantCultureIgnoreCase))
                {
                    lstCommands.Add("Format = TabDelimited");
                }
                else
                {
                    lstCommands.Add("Format = Delimited(" + sDelimiter + ")");
                }
                // Declares the file's character set to the text driver as Unicode.
                lstCommands.Add("CharacterSet = Unicode");

                int iFlds = 0;
                // Fields whose name or type is null are left out of the schema and of the column
                // count.
                for (int idx = 0; idx < arrDType.Length; idx++)
                {
                    if (arrDType[idx] != null && arrFld[idx] != null)
                    {
                        // Column numbers count the fields written, as the text file's columns do.
                        // For fields {A, null, C}, this writes Col1=A and Col2=C.
                        lstCommands.Add("Col" + (iFlds + 1).ToString() + "=" + arrFld[idx] + " " + arrDType[idx]);
                        // Brackets let field names with spaces or reserved words appear in the
                        // SELECT list; Name becomes [Name].
                        arrFld[idx] = "[" + arrFld[idx] + "]";
                        iFlds = iFlds + 1;
                    }
                }

                // remove unsupported fields
                if (iFlds != arrFld.Length)
                {
                    // Null field names are dropped so the SELECT list matches the columns declared
                    // in the schema.
                    List<string> lstFlds = arrFld.ToList();
                    if (lstFlds.Contains(null))
                    {
                        lstFlds.RemoveAll(item => item == null);
                    }
                    arrFld = lstFlds.ToArray();

                    lstFlds = arrDType.ToList();
                    arrDType = lstFlds.ToArray();
                }

                // Schema lines are joined with CRLF, one setting per line.
                sSchema = string.Join("\r\n", lstCommands);

                // now put schema file and output file in the directory
                if (TableQueryName.Equals("Units", StringComparison.InvariantCultureIgnoreCase) || TableQueryName.Equals("UnitsTypes", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Units and UnitsTypes export only rows whose Removable value is non-zero;
                    // rows with 0 stay out of the file.
                    sTable2TxtFileSQL = "SELECT " + string.Join(", ", arrFld) + " INTO [" + TableQueryName + "#txt] IN '' 'text;database=PPPPP;FMT=Delimited;HDR=Yes' FROM text" + TableQueryName + " WHERE [Removable] <> 0 ";
                }
                else
                {
                    // An empty sSQL, as TextTables2Files passes, reads straight from
                    // text<TableQueryName>, such as FROM textTags.
                    if (sSQL.Length == 0)
                    {
                        // The target [Tags#txt] produces Tags.txt, because the text driver maps
                        // the # in the table name to the file's dot.
                        sTable2TxtFileSQL = "SELECT " + string.Join(", ", arrFld) + " INTO [" + TableQueryName + "#txt] IN '' 'text;database=PPPPP;FMT=Delimited;HDR=Yes' FROM text" + TableQueryName;
                    }
                    else
                    {
                        // A caller-supplied sSQL replaces the FROM clause and is appended directly
                        // after the closing quote, so it must begin with a space and its own FROM.
                        sTable2TxtFileSQL = "SELECT " + string.Join(", ", arrFld) + " INTO [" + TableQueryName + "#txt] IN '' 'text;database=PPPPP;FMT=Delimited;HDR=Yes'" + sSQL;
                    }
                }
                if (sOrder.Length > 0)
                {
                    sTable2TxtFileSQL += sOrder;
                }
                        
                // sWorkDir is passed on as the folder for the schema and the output file.
                sErr = DBUtils.Table2TxtFile(sPw, sConfigMDBPathName, TableQueryName, sSchema, sTable2TxtFileSQL, sWorkDir);
                if (sErr.Length > 0)
                {
                    goto DoneWithSub;
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }

        DoneWithSub:
            if (sErr != "")
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sErr;
        }

        /// <summary>
        /// Builds UPDATE statements that replace ID values in the text tables with the names they
        /// refer to, using the original tables for the joins. Most statements are skipped for a
        /// NewConfig export; this window passes App, so it gets them all. A few statements depend
        /// on fields the old database has, as the dictionaries show. The builders throw on failure,
        /// and the catch here turns that into error text.
        /// </summary>
        public static string CommandsForFillFKeyFields(float fOldVersion, ProjectExportTypeEnum iExportType, IAOLConfig xTheConfig, IAOLDCom xTheDCom, 
            Dictionary<string, string> dicFieldSetup, Dictionary<string, string> dicFieldModels, Dictionary<string, string> dicFieldTags, Dictionary<string, string> dicFieldVariables,
            Dictionary<string, string> dicFieldUnitsTypes, Dictionary<string, string> dicFieldUnits, out string[] arrCommand)
        {
            string sErr = "";
            List<string> lstSQL = null;
            arrCommand = null;

            try
            {
                lstSQL = new List<string>();

                #region "Generate Commands"

                //ButtonCondDisp
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("ButtonCondDisp", "TID", "CondID", "Tags", "TID", "TagName"));
                    lstSQL.Add(UpdateTextTableCommand("ButtonCondDisp", "MID", "CondID", "Models", "MID", "ModelName"));
                }

                //ButtonDisplay
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("ButtonDisplay", "FID", "ButtonID", "Forms", "FID", "FormName"));
                }

                //ButtonModel
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("ButtonModel", "MID", "ID", "Models", "MID", "ModelName"));
                }

                //GridCondDisp
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("GridCondDisp", "TID", "CondID", "Tags", "TID", "TagName"));
                    lstSQL.Add(UpdateTextTableCommand("GridCondDisp", "MID", "CondID", "Models", "MID", "ModelName"));
                }

                //GridDisplay
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("GridDisplay", "FID", "GridID", "Forms", "FID", "FormName"));
                }

                //GridRow
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("GridRow", "TID", "RowID", "Tags", "TID", "TagName"));
                }

                //ImageCondDisp
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("ImageCondDisp", "TID", "CondID", "Tags", "TID", "TagName"));
                    lstSQL.Add(UpdateTextTableCommand("ImageCondDisp", "MID", "CondID", "Models", "MID", "ModelName"));
                }

                //ImageDisplay
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("ImageDisplay", "FID", "ImageID", "Forms", "FID", "FormName"));
                }

                //LabelCondDisp
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("LabelCondDisp", "TID", "CondID", "Tags", "TID", "TagName"));
                    lstSQL.Add(UpdateTextTableCommand("LabelCondDisp", "MID", "CondID", "Models", "MID", "ModelName"));
                }

                //LabelDisplay
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("LabelDisplay", "FID", "LabelID", "Forms", "FID", "FormName"));
                }

                //Models
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    // WatchDog holds a TID, so the model's watchdog tag is written into textModels
                    // by tag name.
                    lstSQL.Add(UpdateTextTableCommand("Models", "WatchDog", "MID", "Tags", "TID", "TagName"));
                }

                //Setup
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("Setup", "EOModel", "ProjectName", "Models", "MID", "ModelName"));
                }

                //SigTIDs
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("SigTIDs", "TID", "SigName", "Tags", "TID", "TagName"));
                }

                //TagDisplay
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("TagDisplay", "TID", "ID", "Tags", "TID", "TagName"));
                    lstSQL.Add(UpdateTextTableCommand("TagDisplay", "FID", "ID", "Forms", "FID", "FormName"));
                }

                //TagLabelCondDisp
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("TagLabelCondDisp", "TID", "CondID", "Tags", "TID", "TagName"));
                    lstSQL.Add(UpdateTextTableCommand("TagLabelCondDisp", "FID", "CondID", "Forms", "FID", "FormName"));
                    lstSQL.Add(UpdateTextTableCommand("TagLabelCondDisp", "CondTID", "CondID", "Tags", "TID", "TagName"));
                    lstSQL.Add(UpdateTextTableCommand("TagLabelCondDisp", "CondMID", "CondID", "Models", "MID", "ModelName"));
                }

                //Tags
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    // Tag-to-tag links need a self-join, because the ID points to another row of
                    // Tags.
                    lstSQL.Add(CmdSelfJoinI2S("Tags", "InitTag", "TID", "TagName"));
                }
                // AverageTag and SSOutputTag are converted for every export type.
                lstSQL.Add(CmdSelfJoinI2S("Tags", "AverageTag", "TID", "TagName"));
                lstSQL.Add(CmdSelfJoinI2S("Tags", "SSOutputTag", "TID", "TagName"));
                // OverrideTag is added unconditionally for the default enum value and for
                // NewConfig. Other export types add it only when the old Tags table has the field,
                // looked up in upper case.
                if (iExportType == default(ProjectExportTypeEnum)  || iExportType == ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(CmdSelfJoinI2S("Tags", "OverrideTag", "TID", "TagName"));
                }
                else if (dicFieldTags.ContainsKey("OverrideTag".ToUpper()))
                {
                    lstSQL.Add(CmdSelfJoinI2S("Tags", "OverrideTag", "TID", "TagName"));
                }

                //TagUnitsCondDisp
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("TagUnitsCondDisp", "TID", "CondID", "Tags", "TID", "TagName"));
                    lstSQL.Add(UpdateTextTableCommand("TagUnitsCondDisp", "FID", "CondID", "Forms", "FID", "FormName"));
                    lstSQL.Add(UpdateTextTableCommand("TagUnitsCondDisp", "CondTID", "CondID", "Tags", "TID", "TagName"));
                    lstSQL.Add(UpdateTextTableCommand("TagUnitsCondDisp", "CondMID", "CondID", "Models", "MID", "ModelName"));
                }
               
                //TagValueCondDisp
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    lstSQL.Add(UpdateTextTableCommand("TagValueCondDisp", "TID", "CondID", "Tags", "TID", "TagName"));
                    lstSQL.Add(UpdateTextTableCommand("TagValueCondDisp", "FID", "CondID", "Forms", "FID", "FormName"));
                    lstSQL.Add(UpdateTextTableCommand("TagValueCondDisp", "CondTID", "CondID", "Tags", "TID", "TagName"));
                    lstSQL.Add(UpdateTextTableCommand("TagValueCondDisp", "CondMID", "CondID", "Models", "MID", "ModelName"));
                }

                // textTags.UnitType is switched to a type name first, but CmdUnitsI2S below reads
                // the type from the original Tags table, so the unit lookup still joins on the
                // numeric type.
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    //Units
                    lstSQL.Add(UpdateTextTableCommand("Units", "TypeID", "UID", "UnitsTypes", "ID", "UnitsType"));

                    //Tags.UnitType
                    lstSQL.Add(UpdateTextTableCommand("Tags", "UnitType", "TID", "UnitsTypes", "ID", "UnitsType"));

                    //Variables
                    lstSQL.Add(UpdateTextTableCommand("Variables", "VarUnitsType", "VarID", "UnitsTypes", "ID", "UnitsType"));

                    //Tags.SourceUnits
                    lstSQL.Add(CmdUnitsI2S("Tags", "UnitType", "SourceUnits", "TID"));

                    //Tags.DisplayUnits
                    lstSQL.Add(CmdUnitsI2S("Tags", "UnitType", "DisplayUnits", "TID"));

                    // Variable units use the same type-and-unit join as tag units, through
                    // VarUnitsType and VariableUnits.
                    lstSQL.Add(CmdUnitsI2S("Variables", "VarUnitsType", "VariableUnits", "VarID"));
                    lstSQL.Add(UpdateTextTableCommand("Variables", "MID", "VarID", "Models", "MID", "ModelName"));
                    // Variable-to-variable links self-join Variables and take the partner's Name.
                    lstSQL.Add(CmdSelfJoinI2S("Variables", "ParameterPair", "VarID", "Name"));
                    lstSQL.Add(CmdSelfJoinI2S("Variables", "SecMeas", "VarID", "Name"));
                    lstSQL.Add(CmdSelfJoinI2S("Variables", "AlternateTo", "VarID", "Name"));
                    lstSQL.Add(CmdSelfJoinI2S("Variables", "ControlledPair", "VarID", "Name"));
                    lstSQL.Add(CmdSelfJoinI2S("Variables", "PairedTo", "VarID", "Name"));

                    //Variables.ManipulatedPair
                    lstSQL.Add(CmdSelfJoinI2S("Variables", "ManipulatedPair", "VarID", "Name"));
                }
                #endregion

                #region "Section"

                // Section-related statements are added for every export type.
                lstSQL.Add(UpdateTextTableCommand("Sections", "SwitchTag", "ID", "Tags", "TID", "TagName"));
                lstSQL.Add(UpdateTextTableCommand("Sections", "SolutionSSD", "ID", "Tags", "TID", "TagName"));
                lstSQL.Add(UpdateTextTableCommand("Sections", "RampSSD", "ID", "Tags", "TID", "TagName"));

                // Sets textTags.Section to the section's name and copies the numeric section ID
                // into Section2, so both are kept in the text table.
                lstSQL.Add("UPDATE (textTags INNER JOIN Tags ON textTags.TID=Tags.TID) INNER JOIN Sections ON Tags.Section = Sections.ID SET textTags.Section = Sections.Name, textTags.Section2=Sections.ID");

                #endregion

                #region "Edit Executions"

                // Plant-data links are converted only past 35.5, the same threshold used in
                // ExportConfigMDB.
                if (fOldVersion > 35.5)
                {
                    lstSQL.Add(UpdateTextTableCommand("RunSequences", "MID", "SeqID", "Models", "MID", "ModelName"));
                    lstSQL.Add(UpdateTextTableCommand("ResultSets", "DCRunID", "ResultSetID", "DCRuns", "DCRunID", "Name"));
                    lstSQL.Add(UpdateTextTableCommand("ResultSets", "SeqID", "ResultSetID", "RunSequences", "SeqID", "Name"));
                    lstSQL.Add(UpdateTextTableCommand("ResultSets", "ModelRunInputID", "ResultSetID", "ModelRunInputs", "ID", "Name"));
                    lstSQL.Add(UpdateTextTableCommand("ResultSets", "PreRunSnapshotID", "ResultSetID", "Snapshots", "SnapshotID", "Name"));
                    lstSQL.Add(UpdateTextTableCommand("ResultSets", "PostRunSnapshotID", "ResultSetID", "Snapshots", "SnapshotID", "Name"));
                    lstSQL.Add(UpdateTextTableCommand("Snapshots", "MID", "SnapshotID", "Models", "MID", "ModelName"));
                    lstSQL.Add(UpdateTextTableCommand("Snapshots", "ResultSetID", "SnapshotID", "ResultSets", "ResultSetID", "Name"));
                }
                #endregion
                // Add linked Tags
                if (iExportType != ProjectExportTypeEnum.NewConfig)
                {
                    // Covers link fields 1 through 31 of garrVTLinkFldName. With a configuration
                    // object every one is added; without one, only those the old Variables table
                    // has.
                    for (int i = 1; i <= 31; i = i + 1)
                    {
                        if (xTheConfig != null)
                        {
                            lstSQL.Add(UpdateTextTableCommand("Variables", AOLConstants.garrVTLinkFldName[i], "VarID", "Tags", "TID", "TagName"));
                        }
                        else if (dicFieldVariables.ContainsKey(AOLConstants.garrVTLinkFldName[i].ToUpper()))
                        {
                            lstSQL.Add(UpdateTextTableCommand("Variables", AOLConstants.garrVTLinkFldName[i], "VarID", "Tags", "TID", "TagName"));
                        }
                    }
                }
                arrCommand = lstSQL.ToArray();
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

        /// <summary>
        /// Builds an UPDATE that replaces FieldName in text&lt;TableName&gt; with FNameField from
        /// the FTableName row whose FIDField equals it, matching text rows to original rows on
        /// LinkField. Rows without a match, such as an ID of 0 with no referenced row, are left
        /// unchanged because both joins are inner. On failure it throws instead of returning error
        /// text.
        /// </summary>
        public static string UpdateTextTableCommand(string TableName, string FieldName, string LinkField, string FTableName, string FIDField, string FNameField)
        {
            string sErr = "";
            string sTextTableName = "";
            string sTableTextTableField = "", sTextTableTextTableField = "";
            string sFTableFIDField = "", sFTableFNameField = "";
            string sLinkField = "";
            string sSQLCommand = "";

            try
            {
                sTextTableName = "text" + TableName;
                sTableTextTableField = TableName + "." + FieldName;
                sTextTableTextTableField = sTextTableName + "." + FieldName;
                sFTableFIDField = FTableName + "." + FIDField;
                sFTableFNameField = FTableName + "." + FNameField;
                sLinkField = "." + LinkField;
                // For ButtonDisplay, FID, ButtonID, Forms, FID and FormName this gives: Update
                // textButtonDisplay INNER JOIN (ButtonDisplay INNER JOIN Forms ON
                // ButtonDisplay.FID = Forms.FID) ON ButtonDisplay.ButtonID =
                // textButtonDisplay.ButtonID SET textButtonDisplay.FID = Forms.FormName.
                sSQLCommand = "Update " + sTextTableName + " INNER JOIN (" + TableName + " INNER JOIN " + FTableName + " ON " + sTableTextTableField + " = " + sFTableFIDField + ") ON " + TableName + sLinkField + " = " + sTextTableName + sLinkField + " SET " + sTextTableTextTableField + " = " + sFTableFNameField;
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                throw new Exception(sErr);
            }

            return sSQLCommand;
        }

        /// <summary>
        /// Builds an UPDATE for a field that refers to another row of the same table, joining the
        /// table to itself under the alias The&lt;table&gt;. For Tags, AverageTag, TID and TagName
        /// it gives: Update textTags INNER JOIN (Tags INNER JOIN Tags TheTags ON Tags.AverageTag =
        /// TheTags.TID)  ON textTags.TID = Tags.TID SET textTags.AverageTag = TheTags.TagName.
        /// </summary>
        public static string CmdSelfJoinI2S(string sTableName, string sFieldName, string sIDField, string sNameField)
        {
            string sErr = "";
            string sTableCopy = "";
            string sTextTableName = "";
            string sTableField, sTxtTableField;
            string sTableIDField, sTxtTableIDField, sCopyTableIDField;
            string sCopyTableNameNameField;
            string sSqlCommand = "";

            try
            {
                sTableCopy = "The" + sTableName;
                sTextTableName = "text" + sTableName;
                sTableField = sTableName + "." + sFieldName;
                sTxtTableField = sTextTableName + "." + sFieldName;
                sTableIDField = sTableName + "." + sIDField;
                sCopyTableIDField = sTableCopy + "." + sIDField;
                sTxtTableIDField = sTextTableName + "." + sIDField;
                sCopyTableNameNameField = sTableCopy + "." + sNameField;

                sSqlCommand = "Update " + sTextTableName + " INNER JOIN (" + sTableName + " INNER JOIN " + sTableName + " " + sTableCopy + " ON " + sTableField + " = " + sCopyTableIDField + ")  ON " + sTxtTableIDField + " = " + sTableIDField + " SET " + sTxtTableField + " = " + sCopyTableNameNameField;
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }

            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                throw new Exception(sErr);
            }

            return sSqlCommand;
        }

        /// <summary>
        /// Builds an UPDATE that replaces a unit ID in the text table with the unit's Name. It
        /// matches Units on both the type field and the unit field, so a UID alone is not enough
        /// for a match. For Tags, UnitType, SourceUnits and TID, the join is ON Tags.UnitType =
        /// Units.TypeID AND Tags.SourceUnits = Units.UID.
        /// </summary>
        public static string CmdUnitsI2S(string sTableName, string sUTFldName, string sUFldName, string sLinkField)
        {
            string sErr = "";
            string sTextTableName = "";
            string sField_UT = "";
            string sField_UID = "";
            string sFieldText = "";
            string sLinkID = "";
            string sCommand = "";

            try
            {
                sTextTableName = "text" + sTableName;
                sField_UT = sTableName + "." + sUTFldName;
                sField_UID = sTableName + "." + sUFldName;
                sFieldText = sTextTableName + "." + sUFldName;
                sLinkID = "." + sLinkField;

                // Like the other builders, it throws on failure rather than returning error text.
                sCommand = "Update " + sTextTableName + " INNER JOIN (" + sTableName + " INNER JOIN Units ON " + sField_UT + " = Units.TypeID AND " + sField_UID + " = Units.UID) ON " + sTableName + sLinkID + " = " + sTextTableName + sLinkID + " SET " + sFieldText + " =  Units.Name";
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                throw new Exception(sErr);
            }

            return sCommand;
        }

        /// <summary>
        /// Collects one decimal-to-text UPDATE per table for Models, Setup, Tags, Units and
        /// Variables, then for the five plant-data tables when the version is past 35.5. A table
        /// with no INT or DOUBLE fields adds nothing, so the list can be shorter than the number of
        /// tables.
        /// </summary>
        public static string CommandsForTransferDecimalDataToTextTables(float fOldVersion, IAOLDCom xTheDCom,
             string[] arrFieldSetup, string[] arrFieldModels, string[] arrFieldTags, string[] arrFieldVariables, string[] arrFieldUnitsTypes, string[] arrFieldUnits,
            string[] arrDCRuns, string[] arrResultSets, string[] arrRunSequences, string[] arrSnaphots, string[] arrFieldModelRunInputs, out string[] arrCommand)
        {
            string sErr = "";
            string sTableName;
            List<string> lstCommand = null;
            string sWhere = "";
            arrCommand = null;

            try
            {
                lstCommand = new List<string>();

                sTableName = "Models";
                sErr = GetCommandsForToTextTableDuringExportForDecimalData(sTableName, arrFieldModels, "MID", "", ref lstCommand);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sTableName = "Setup";
                sErr = GetCommandsForToTextTableDuringExportForDecimalData(sTableName, arrFieldSetup, "ProjectName", "", ref lstCommand);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sTableName = "Tags";
                sErr = GetCommandsForToTextTableDuringExportForDecimalData(sTableName, arrFieldTags, "TID", "", ref lstCommand);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sTableName = "Units";
                // Only Units rows with a non-zero Removable value are converted, matching the rows
                // TextTable2File exports for Units.
                sWhere = "WHERE NOT Units.Removable=0";
                sErr = GetCommandsForToTextTableDuringExportForDecimalData(sTableName, arrFieldUnits, "UID", sWhere, ref lstCommand);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                sTableName = "Variables";
                sErr = GetCommandsForToTextTableDuringExportForDecimalData(sTableName, arrFieldVariables, "VarID", "", ref lstCommand);
                if (sErr != "")
                {
                    goto DoneWithSub;
                }

                // Same 35.5 threshold as the plant-data steps in ExportConfigMDB.
                if (fOldVersion > 35.5)
                {
                    sTableName = "DCRuns";
                    sErr = GetCommandsForToTextTableDuringExportForDecimalData(sTableName, arrDCRuns, "DCRunID", "", ref lstCommand);
                    if (sErr != "")
                    {
                        goto DoneWithSub;
                    }

                    sTableName = "ResultSets";
                    sErr = GetCommandsForToTextTableDuringExportForDecimalData(sTableName, arrResultSets, "ResultSetID", "", ref lstCommand);
                    if (sErr != "")
                    {
                        goto DoneWithSub;
                    }

                    sTableName = "RunSequences";
                    sErr = GetCommandsForToTextTableDuringExportForDecimalData(sTableName, arrRunSequences, "SeqID", "", ref lstCommand);
                    if (sErr != "")
                    {
                        goto DoneWithSub;
                    }

                    sTableName = "Snapshots";
                    sErr = GetCommandsForToTextTableDuringExportForDecimalData(sTableName, arrSnaphots, "SnapshotID", "", ref lstCommand);
                    if (sErr != "")
                    {
                        goto DoneWithSub;
                    }

                    sTableName = "ModelRunInputs";
                    sErr = GetCommandsForToTextTableDuringExportForDecimalData(sTableName, arrFieldModelRunInputs, "ID", "", ref lstCommand);
                    if (sErr != "")
                    {
                        goto DoneWithSub;
                    }
                }

                arrCommand = lstCommand.ToArray();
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

        /// <summary>
        /// Appends to lstSQL one UPDATE that writes each INT or DOUBLE field of sTableName into
        /// text&lt;sTableName&gt; through Str, joined on sIDFieldName. Fields in the table's
        /// exclusion list, or missing from the table metadata, are skipped. For Tags with available
        /// fields A (INT) and B (text) it adds: Update textTags INNER JOIN Tags ON Tags.TID =
        /// textTags.TID SET textTags.A=Str(Tags.A). An unknown table name is an error; when no
        /// field qualifies, no command is added and the call succeeds.
        /// </summary>
        public static string GetCommandsForToTextTableDuringExportForDecimalData(string sTableName, string[] arrAvailable, string sIDFieldName, string sWhere, ref List<string> lstSQL)
        {
            string sErr = "";
            string sFld;
            string sARFldName;
            List<string> lstAssignments = null;
            Dictionary<string, string> dicExFld;
            short iDataTypeID;
            string sCommand;

            try
            {
                string sTableKey = sTableName.ToUpper();
                string sTextTable = "text" + sTableName;
                // Table metadata is keyed in upper case, hence the ToUpper lookups for tables and
                // fields.
                if (!AOLSystemHelper.dicAOLTableInfo.ContainsKey(sTableKey))
                {
                    sErr = string.Format(AOLLocalization.Properties.Resources.UnknownTableNameEncountered, sTableName);
                    goto DoneWithSub;
                }

                AOLTableInfo theInfo = AOLSystemHelper.dicAOLTableInfo[sTableKey];
                // Excluded fields are kept per table; a table with no entry has no fields
                // excluded.
                if (AOLSystemHelper.m_dicExcludedFieldsForToTextTableDuringExport.ContainsKey(sTableKey))
                {
                    dicExFld = AOLSystemHelper.m_dicExcludedFieldsForToTextTableDuringExport[sTableKey];
                }
                else
                {
                    dicExFld = null;
                }

                lstAssignments = new List<string>();
                for (int idx = 0; idx < arrAvailable.Length; idx++)
                {
                    sFld = arrAvailable[idx];
                    sARFldName = sFld.ToUpper();
                    if (dicExFld != null)
                    {
                        if (dicExFld.ContainsKey(sARFldName))
                        {
                            continue;
                        }
                    }

                    if (theInfo.dicAOLFieldInfo.ContainsKey(sARFldName))
                    {
                        iDataTypeID = theInfo.dicAOLFieldInfo[sARFldName].DataTypeID;
                        // Only the two numeric type IDs are converted; fields of every other type
                        // are left as they are in the text table.
                        if (iDataTypeID == (short)DataTypeEnum.eDTINT || iDataTypeID == (short)DataTypeEnum.eDTDOUBLE)
                        {
                            // Str writes numbers with a period as the decimal separator whatever
                            // the locale, and gives non-negative values a leading space.
                            lstAssignments.Add(sTextTable + "." + sFld + "=Str(" + sTableName + "." + sFld + ")");
                        }
                    }
                }

                // With no numeric field, no UPDATE is added, since its SET clause would be empty.
                if (lstAssignments.Count == 0)
                {
                    goto DoneWithSub;
                }

                // Field names keep the casing of arrAvailable in the SQL; only the lookups use
                // upper case.
                sCommand = "Update " + sTextTable + " INNER JOIN " + sTableName + " ON " + sTableName + "." + sIDFieldName + " = " + sTextTable + "." + sIDFieldName + " SET " + string.Join(", ", lstAssignments);
                if (sWhere != "")
                {
                    sCommand += " " + sWhere;
                }
                lstSQL.Add(sCommand);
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


        /// <summary>
        /// Cancels the close while the export runs. After the completion handler sets m_CanClose,
        /// both a close by the user and the handler's own Close go through. Exceptions raised here
        /// do not leave this handler.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string sErr = string.Empty;
            try
            {                
                if (m_CanClose == false)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

      

    }
}
