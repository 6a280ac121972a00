using System;
using System.Reflection;
using System.Text;

namespace AOLUtils
{
    public class TagGroup
    {
        // The same as the static ConvertFormula, with AOLGUIUtils's lookups.
        public string ConvertFormula(string sDirection, string sFormula, out string sNewFormula, bool bIsForImport)
        {
            return ConvertFormula(sDirection, sFormula, AOLGUIUtils.GetTagNameFromTID, AOLGUIUtils.GetTIDFromTagName, out sNewFormula, bIsForImport);
        }

        // A formula refers to a tag in square brackets: [12] by its TID, [FI101.PV] by its name.
        // "I2S" turns each TID into the tag name, "S2I" turns each name back; text outside the
        // brackets stays as it is. A reference that the lookup doesn't know is an error. bIsForImport
        // carries nothing in this program.
        public static string ConvertFormula(string sDirection, string sFormula, GetTagNameFromTIDDelegate xGetTagNameFromTID, GetTIDFromTagNameDelegate xGetTIDFromTagName,
            out string sNewFormula, bool bIsForImport)
        {
            string sErr = "";
            StringBuilder sbNew = new StringBuilder();
            sNewFormula = "";

            try
            {
                int iPos = 0;
                while (iPos < sFormula.Length)
                {
                    int iOpen = sFormula.IndexOf('[', iPos);
                    int iClose = iOpen < 0 ? -1 : sFormula.IndexOf(']', iOpen + 1);
                    if (iClose < 0)
                    {
                        sbNew.Append(sFormula, iPos, sFormula.Length - iPos);
                        break;
                    }

                    string sRef = sFormula.Substring(iOpen + 1, iClose - iOpen - 1);
                    string sNewRef;
                    if (sDirection == "I2S")
                    {
                        sErr = xGetTagNameFromTID(sRef, out sNewRef);
                    }
                    else
                    {
                        sErr = xGetTIDFromTagName(sRef, out sNewRef);
                    }
                    if (sErr.Length > 0)
                    {
                        goto DoneWithSub;
                    }
                    sbNew.Append(sFormula, iPos, iOpen - iPos).Append('[').Append(sNewRef).Append(']');
                    iPos = iClose + 1;
                }
                sNewFormula = sbNew.ToString();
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
