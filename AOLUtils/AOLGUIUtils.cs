/*
 * Keeps two in-memory lookups, one from tag ID to tag name and one from tag name to tag ID, and
 * the two lookup methods read them. The lookup methods have the same signatures as the two
 * delegates, so they can be passed wherever those delegates are expected.
 * UpdateTIDTagNameDicsViaRS has to run before any lookup finds anything. Until it runs, both maps
 * are empty and every lookup returns the not-found message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace AOLUtils
{
    public delegate string GetTagNameFromTIDDelegate(string sTID, out string sTagName);
    public delegate string GetTIDFromTagNameDelegate(string sTagName, out string sTID);

    public static class AOLGUIUtils
    {
        public static object theWinAppContent = null;
        public static Dictionary<string, string> DicTIDTagNameFromOldConfig = null;
        private static Dictionary<string, string> m_dicTIDTagName = new Dictionary<string, string>();
        private static Dictionary<string, string> m_dicTagNameTID = new Dictionary<string, string>();

        // Fills the TID-to-name and name-to-TID maps from the rows (TID, TagName), replacing what
        // they held; for an export, DicTIDTagNameFromOldConfig too.
        public static string UpdateTIDTagNameDicsViaRS(bool bIsForExport, DataTable rs)
        {
            string sErr = "";
            try
            {
                // Fresh dictionaries are built on each call. A repeated TID or TagName keeps the
                // later row's value, so a name shared by two TIDs maps back only to the TID of the
                // later row.
                m_dicTIDTagName = new Dictionary<string, string>();
                m_dicTagNameTID = new Dictionary<string, string>();
                foreach (DataRow row in rs.Rows)
                {
                    string sTID = row["TID"].ToString();
                    string sTagName = row["TagName"].ToString();
                    m_dicTIDTagName[sTID] = sTagName;
                    m_dicTagNameTID[sTagName] = sTID;
                }
                if (bIsForExport)
                {
                    // The snapshot is its own dictionary, so rebuilding the maps later does not
                    // change it.
                    DicTIDTagNameFromOldConfig = new Dictionary<string, string>(m_dicTIDTagName);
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

        public static string GetTagNameFromTID(string sTID, out string sTagName)
        {
            // On a miss, sTagName comes back null and the message names the TID. A null sTID makes
            // TryGetValue throw.
            if (!m_dicTIDTagName.TryGetValue(sTID, out sTagName))
            {
                return string.Format(AOLLocalization.Properties.Resources.TIDNotFound, sTID);
            }
            return "";
        }

        public static string GetTIDFromTagName(string sTagName, out string sTID)
        {
            // On a miss, sTID comes back null and the message names the tag name.
            if (!m_dicTagNameTID.TryGetValue(sTagName, out sTID))
            {
                return string.Format(AOLLocalization.Properties.Resources.TagNameNotFound, sTagName);
            }
            return "";
        }
    }
}
