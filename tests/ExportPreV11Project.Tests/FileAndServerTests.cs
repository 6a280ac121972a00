/*
 * Checks two things. Tags.txt values written in German number format come back invariant, with
 * everything else unchanged. And connecting to a server with nothing listening gives an error
 * string, with no proxy.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using AOLUtils;
using BelneLia.AspenOnLine.RemotingHelper;
using Xunit;

namespace ExportPreV11Project.Tests
{
    public class FileAndServerTests
    {
        [Fact]
        public void TestAndManualInputValuesWrittenInGermanComeOutInvariant()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "AOLFix" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            CultureInfo xDE = new CultureInfo("de-DE");
            // de-DE writes 1.5 as "1,5" and -0.25 as "-0,25". The quoted Formula holds a semicolon
            // and a comma, and the second row has an empty quoted TestValue and a line break
            // inside quotes; all of these must come through unchanged.
            string sBefore = "\"TID\";\"TestValue\";\"Formula\";\"ManualInputValue\"\r\n"
                + "1;\"" + 1.5.ToString(xDE) + "\";\"[2]; 3,5\";" + (-0.25).ToString(xDE) + "\r\n"
                + "2;\"\";\"a\r\nb\";7\r\n";
            File.WriteAllText(Path.Combine(sDir, "Tags.txt"), sBefore, Encoding.Unicode);

            Assert.Equal("", FileFolderUtils.FixTestValueAndManualInputValue(sDir, AOLConstants.StringSemicolon, xDE));

            string sAfter = File.ReadAllText(Path.Combine(sDir, "Tags.txt"));
            Assert.Equal("\"TID\";\"TestValue\";\"Formula\";\"ManualInputValue\"\r\n1;\"1.5\";\"[2]; 3,5\";-0.25\r\n2;\"\";\"a\r\nb\";7\r\n", sAfter);
            Directory.Delete(sDir, true);
        }

        [Fact]
        public void UnreachableServerGivesAnErrorString()
        {
            IAOLDCom xDCom = null;
            // The test expects nothing listening on localhost's port 8087. The port probe throws,
            // so xDCom is never assigned.
            string sErr = RemotingUtils.GetDComObjectOnServer("localhost", ref xDCom);
            Assert.Contains("Routine=RemotingUtils", sErr);
            Assert.Null(xDCom);
        }
    }
}
