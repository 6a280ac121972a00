using System;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using AOLUtils;

namespace BelneLia.AspenOnLine.RemotingHelper
{
    public static class RemotingUtils
    {
        // The server publishes its IAOLDCom object on this TCP port under this URI.
        public const int DComPort = 8087;
        public const string DComObjectUri = "AOLDCom";

        // Gets a .NET Remoting proxy for the server's object on sServerName. The port is tried
        // first, so that an unreachable server is an error here rather than at the first call.
        public static string GetDComObjectOnServer(string sServerName, ref IAOLDCom xDCom)
        {
            string sErr = "";
            try
            {
                using (TcpClient xClient = new TcpClient())
                {
                    xClient.Connect(sServerName, DComPort);
                }

                if (ChannelServices.GetChannel("tcp") == null)
                {
                    ChannelServices.RegisterChannel(new TcpClientChannel(), false);
                }
                xDCom = (IAOLDCom)Activator.GetObject(typeof(IAOLDCom), "tcp://" + sServerName + ":" + DComPort + "/" + DComObjectUri);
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
