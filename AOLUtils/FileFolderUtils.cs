/*
 * Writes text files and rewrites the number columns of Tags.txt in the invariant format. Both
 * routines follow the program's error pattern: they return "" on success, or the exception's
 * message and stack trace followed by the failing routine's name. FixTestValueAndManualInputValue
 * reads the whole file, walks it one character at a time as delimited records, and writes the
 * result back over the file in the encoding it was read with.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace AOLUtils
{
    public static class FileFolderUtils
    {
        // Writes the text as Unicode, creating the file's folder.
        public static string PutFileContent(string sPathName, string sContent)
        {
            string sErr = "";
            try
            {
                // When sPathName has no folder part, GetDirectoryName gives an empty string,
                // CreateDirectory throws on it, and the caught exception comes back as the error
                // string.
                Directory.CreateDirectory(Path.GetDirectoryName(sPathName));
                // With Encoding.Unicode the file is written as UTF-16 little-endian, preceded by a
                // byte order mark.
                File.WriteAllText(sPathName, sContent, Encoding.Unicode);
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sErr.Length > 0)
            {
                // This is added only on failure; it names the declaring class and the method's
                // signature, for example "FileFolderUtils.System.String PutFileContent(...)".
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sErr;
        }

        // In sWorkDir\Tags.txt, TestValue and ManualInputValue values written in xCulture's number
        // format are rewritten in the invariant format. Everything else, the quoting included, is
        // copied as it is. Delimiters and line breaks inside quotes belong to the value.
        public static string FixTestValueAndManualInputValue(string sWorkDir, string sDelimiter, CultureInfo xCulture)
        {
            string sErr = "";
            try
            {
                string sPathName = Path.Combine(sWorkDir, "Tags.txt");
                string sText;
                Encoding xEncoding;
                // A byte order mark decides the encoding; a file without one is read as UTF-16.
                // CurrentEncoding is taken only after ReadToEnd, because detection happens during
                // reading, and the file is written back in that encoding.
                using (StreamReader xReader = new StreamReader(sPathName, Encoding.Unicode, true))
                {
                    sText = xReader.ReadToEnd();
                    xEncoding = xReader.CurrentEncoding;
                }

                StringBuilder sbOut = new StringBuilder();
                List<string> lstHeader = new List<string>();
                int iRecord = 0, iColumn = 0, iStart = 0;
                bool bInQuotes = false;
                // The loop runs up to idx == Length so that the last field is flushed even when
                // the text has no closing line break.
                for (int idx = 0; idx <= sText.Length; idx++)
                {
                    bool bEndOfRecord = idx == sText.Length || (!bInQuotes && (sText[idx] == '\r' || sText[idx] == '\n'));
                    // Outside quotes, the delimiter is matched ordinally; inside quotes, every
                    // character is skipped. A doubled quote flips bInQuotes twice, so "it""s"
                    // stays inside the quotes until its last quote.
                    if (!bEndOfRecord && (bInQuotes || string.CompareOrdinal(sText, idx, sDelimiter, 0, sDelimiter.Length) != 0))
                    {
                        if (sText[idx] == '"')
                        {
                            bInQuotes = !bInQuotes;
                        }
                        continue;
                    }

                    // The field still carries its own quotes; only the header names lose them.
                    string sField = sText.Substring(iStart, idx - iStart);
                    if (iRecord == 0)
                    {
                        lstHeader.Add(sField.Trim('"'));
                    }
                    else if (iColumn < lstHeader.Count &&
                        (lstHeader[iColumn].Equals("TestValue", StringComparison.InvariantCultureIgnoreCase) || lstHeader[iColumn].Equals("ManualInputValue", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // A single lone quote is not counted as a quoted field, because at least
                        // two characters are needed.
                        bool bQuoted = sField.Length >= 2 && sField.StartsWith("\"") && sField.EndsWith("\"");
                        double dValue;
                        // NumberStyles.Float allows a sign, a decimal point and an exponent, but
                        // no thousands separators. For de-DE, "1,5" parses to 1.5 and is written
                        // as "1.5". An empty field, or one that doesn't parse, is copied
                        // unchanged. So is a column beyond the header's width.
                        if (double.TryParse(bQuoted ? sField.Substring(1, sField.Length - 2) : sField, NumberStyles.Float, xCulture, out dValue))
                        {
                            sField = dValue.ToString(CultureInfo.InvariantCulture);
                            sField = bQuoted ? "\"" + sField + "\"" : sField;
                        }
                    }
                    sbOut.Append(sField);
                    if (idx == sText.Length)
                    {
                        break;
                    }

                    if (bEndOfRecord)
                    {
                        sbOut.Append(sText[idx]);
                        // CRLF is kept as a single break, so it ends only one record. Two breaks
                        // in a row make an empty record.
                        if (sText[idx] == '\r' && idx + 1 < sText.Length && sText[idx + 1] == '\n')
                        {
                            sbOut.Append('\n');
                            idx++;
                        }
                        iRecord++;
                        iColumn = 0;
                    }
                    else
                    {
                        sbOut.Append(sDelimiter);
                        // This skips the rest of a longer delimiter; the loop's idx++ then steps
                        // past its last character.
                        idx += sDelimiter.Length - 1;
                        iColumn++;
                    }
                    // The next field starts right after the break or the delimiter.
                    iStart = idx + 1;
                }

                File.WriteAllText(sPathName, sbOut.ToString(), xEncoding);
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
