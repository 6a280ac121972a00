// Stand-in for the real file server, which is outside code: a small console server that publishes
// IAOLDCom over .NET Remoting (TCP) and does the work on this machine's files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using AOLUtils;
using BelneLia.AspenOnLine.RemotingHelper;

namespace AOLDComServer
{
    public class AOLDCom : MarshalByRefObject, IAOLDCom
    {
        // The object lives as long as the server.
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public string DeleteFile(string sPathName, out bool bExists)
        {
            bExists = false;
            try
            {
                bExists = File.Exists(sPathName);
                if (bExists)
                {
                    File.Delete(sPathName);
                }
                return "";
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        public string CopyFile(string sSource, string sDestination, bool bOverwrite)
        {
            try
            {
                File.Copy(sSource, sDestination, bOverwrite);
                return "";
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        public string DeleteDirectory(string sPath, bool bRecursive)
        {
            try
            {
                Directory.Delete(sPath, bRecursive);
                return "";
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        // A first line with the version, then for each table "[<Table>]" and the lines of its file.
        public string GetWholeDump(float fVersion, string sWorkDir, ref string[] arrConfigTables, string sDelimiter, out string sDump)
        {
            sDump = "";
            try
            {
                List<string> lstLines = new List<string>();
                List<string> lstTables = new List<string>();
                lstLines.Add(fVersion.ToString(CultureInfo.InvariantCulture));
                foreach (string sTable in arrConfigTables)
                {
                    string sPathName = Path.Combine(sWorkDir, sTable + ".txt");
                    if (!File.Exists(sPathName))
                    {
                        continue;
                    }
                    lstTables.Add(sTable);
                    lstLines.Add("[" + sTable + "]");
                    lstLines.AddRange(File.ReadAllLines(sPathName));
                }
                arrConfigTables = lstTables.ToArray();
                sDump = string.Join(Environment.NewLine, lstLines);
                return "";
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        private static string Failed(Exception ex)
        {
            return ex.Message + "\r\n" + ex.StackTrace + "\r\nRoutine=" + new System.Diagnostics.StackFrame(1).GetMethod().Name;
        }
    }

    public static class Program
    {
        public static void Main()
        {
            ChannelServices.RegisterChannel(new TcpServerChannel(RemotingUtils.DComPort), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(AOLDCom), RemotingUtils.DComObjectUri, WellKnownObjectMode.Singleton);
            Console.WriteLine("AOLDCom stand-in listening on TCP port " + RemotingUtils.DComPort + ", URI " + RemotingUtils.DComObjectUri);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
