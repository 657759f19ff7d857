/*
 * Server-side WCF helpers. They read the endpoint address from app settings and make sure it has
 * the net.tcp: scheme. They close a communication object without throwing, and build a
 * NetTcpBinding with the same size limits, quotas and timeouts as the client's GetChannel.
 */
using System;
using System.ServiceModel;
using System.Xml;
using Dorlevel.Framework.Types;
using Dorlevel.Framework.Utils.Extensions;

namespace Dorlevel.Framework.Service
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class NWcfServiceUtils
    {
        public static string GetEndpointAddress()
        {
            return GetEndpointAddress("ConnectionAddr");
        }

        public static string GetEndpointAddress(string key)
        {
            var connectionAddr = NAppSettings.ReadSetting(key, "");
            if (!connectionAddr.NotAssigned())
            {
                if (!connectionAddr.StartsWith("net.tcp:"))
                    connectionAddr = "net.tcp:" + connectionAddr;
            }
            else
                throw new Exception("Connection address not found. Error reading connection address");

            return connectionAddr;
        }

        /// <summary>
        /// A null object is ignored. Only an Opened object is closed gracefully; objects in any
        /// other state, such as Faulted, are aborted. If Close throws, Abort still releases the
        /// object.
        /// </summary>
        public static void CloseConnection(ICommunicationObject connection)
        {
            if (connection.Assigned() == false)
                return;
            try
            {
                if (connection.State == CommunicationState.Opened)
                    connection.Close();
                else
                    connection.Abort();
            }
            catch
            {
                connection.Abort();
            }
        }

        /// <summary>
        /// Unlike GetChannelForDuplex, this binding does not enable a reliable session.
        /// </summary>
        public static NetTcpBinding InitNetTCPBinding(SecurityMode mode = SecurityMode.None, bool portSharing = true)
        {
            var netTcpBinding = new NetTcpBinding(mode);
            netTcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
            netTcpBinding.MaxBufferSize = Int32.MaxValue;
            netTcpBinding.ReceiveTimeout = TimeSpan.MaxValue;
            netTcpBinding.MaxBufferPoolSize = Int32.MaxValue;
            netTcpBinding.PortSharingEnabled = portSharing;
            netTcpBinding.ReaderQuotas = new XmlDictionaryReaderQuotas { MaxStringContentLength = Int32.MaxValue, MaxArrayLength = Int32.MaxValue, MaxBytesPerRead = Int32.MaxValue, MaxDepth = Int32.MaxValue, MaxNameTableCharCount = Int32.MaxValue };

            return netTcpBinding;
        }
    }
}
