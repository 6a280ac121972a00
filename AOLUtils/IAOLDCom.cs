namespace AOLUtils
{
    // The file server's object, reached over .NET Remoting. Each member returns an error string, ""
    // on success.
    public interface IAOLDCom
    {
        string DeleteFile(string sPathName, out bool bExists);
        string CopyFile(string sSource, string sDestination, bool bOverwrite);
        string DeleteDirectory(string sPath, bool bRecursive);
        // Joins the files <sWorkDir>\<Table>.txt of arrConfigTables into one dump; a table with no
        // file is left out of the dump and of arrConfigTables.
        string GetWholeDump(float fVersion, string sWorkDir, ref string[] arrConfigTables, string sDelimiter, out string sDump);
    }
}
