using System.Collections.Generic;

namespace AOLUtils
{
    public static class SQLDBUtils
    {
        // Sets to null, in both arrays, each field whose upper-case name dicField lacks, but for a
        // field of the text table alone. TextTable2File drops the nulls.
        public static string RemoveNonExistentFields(Dictionary<string, string> dicField, ref string[] arrFld, ref string[] arrDType)
        {
            for (int idx = 0; idx < arrFld.Length; idx++)
            {
                if (arrFld[idx] != null && !dicField.ContainsKey(arrFld[idx].ToUpper()) && !AOLSystemHelper.m_dicTextTableOnlyFields.ContainsKey(arrFld[idx].ToUpper()))
                {
                    arrFld[idx] = null;
                    arrDType[idx] = null;
                }
            }
            return "";
        }

        public static string RemoveNonExistentFieldsForSetup(Dictionary<string, string> dicField, ref string[] arrFld, ref string[] arrDType)
        {
            return RemoveNonExistentFields(dicField, ref arrFld, ref arrDType);
        }
    }
}
