/*
 * Writes a binary database field's bytes to a file and returns an error string, which is empty on
 * success.
 */
using System;
using System.IO;
using System.Reflection;

namespace AOLUtils
{
    public static class BinaryFieldUtils
    {
        // Writes the bytes of a binary field; a NULL field gives an empty file.
        public static string FieldToFile(object xField, string sPathName)
        {
            string sErr = "";
            try
            {
                // Any value that is not a byte array, DBNull included, produces an empty file. An
                // existing file at the path is overwritten.
                byte[] arrBytes = xField as byte[];
                File.WriteAllBytes(sPathName, arrBytes ?? new byte[0]);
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
