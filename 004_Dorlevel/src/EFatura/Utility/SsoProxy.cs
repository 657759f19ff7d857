/*
 * Calls a remote SSO service over net.tcp to ask whether a module check succeeds for a module
 * number and a vno value. The static constructor reads the endpoint host from the 32-bit
 * local-machine registry once per process and throws if no Sso value is found; after that, every
 * use of the class fails with a TypeInitializationException. CheckModulDetail goes through
 * UseChannelFactory, which opens a channel from a static cached ChannelFactory, runs the call, and
 * closes or aborts the channel. Any failure clears the cache, so the next call builds a new
 * factory.
 */
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.Framework.SsoService.SsoContracts.Enums;
using Dorlevel.Framework.SsoService.SsoContracts.Interfaces;
using Dorlevel.Framework.SsoService.SsoContracts.Response;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;
using Microsoft.Win32;

namespace EFatura.Utility
{
    [ComVisible(false)]
    public  class SsoProxy
    {
        private static readonly string EndPointAddress;
        private static ChannelFactory<ISsoServiceImpl> _channelFactory;

        static SsoProxy()
        {
            if (Registry.CurrentUser.OpenSubKey(@"HKEY_CURRENT_USER\Software\Classes\VirtualStore\MACHINE\SOFTWARE\Wow6432Node\Dorlevel", true) != null)
            {
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKey(@"HKEY_CURRENT_USER\Software\Classes\VirtualStore\MACHINE\SOFTWARE\Wow6432Node\Dorlevel");
            }
            object serviceNode = null;
            // Registry32 selects the 32-bit registry view, so on 64-bit Windows the keys come from
            // the WOW6432Node branch whatever the process bitness.
            var lm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            var serviceSubKey = lm.OpenSubKey(@"Software\Dorlevel\9.0");
            if (serviceSubKey != null)
            {
                serviceNode = serviceSubKey.GetValue("Sso", null);
            }
            else if (lm.OpenSubKey(@"Software\Dorlevel\8.0") != null)
            {
                serviceSubKey = lm.OpenSubKey(@"Software\Dorlevel\8.0");
                if (serviceSubKey != null) serviceNode = serviceSubKey.GetValue("Sso", null);
            }
            else
            {
                serviceSubKey =lm.OpenSubKey(@"Software\Dorlevel\7.0");
                if (serviceSubKey != null) serviceNode = serviceSubKey.GetValue("Sso", null);
            }
            
            if (serviceNode == null)
            {
                throw new Exception("Sso servis parametresi bulunamadı");
            }
            EndPointAddress = "net.tcp://" + serviceNode;
        }
        /// <summary>
        /// Returns true only when the service replies with ResultCodes.Success. Any exception,
        /// including communication failures and timeouts, is logged with both arguments and yields
        /// false. The first argument sent to CheckModuleDetail is always 0.
        /// </summary>
        public static bool CheckModulDetail(int moduleNo, string vno)
        {
            BaseResponse result = new BaseResponse();
            try
            {
                // Clearing the cache here makes every check build a new ChannelFactory instead of
                // reusing one from an earlier call.
                _channelFactory = null;
                UseChannelFactory(service =>
                {

                    result = service.CheckModuleDetail(0, moduleNo, vno);
                });
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog(new TBLEFATURALOG() { INFOLOG = string.Format("CheckModulDetail params:{0}|{1} detail:{2}", moduleNo, vno, ex.Message), TARIH = DateTime.Now });
                return false;
            }
            return result.ResultCode == ResultCodes.Success;
        }

        private static ChannelFactory<ISsoServiceImpl> GetChannelFactory()
        {
            // A factory in the Created or Opened state is reused. A cleared cache or a factory
            // that is closing, closed or faulted leads to a new factory with the same binding and
            // address.
            if (_channelFactory == null ||
                (_channelFactory.State != CommunicationState.Created && _channelFactory.State != CommunicationState.Opened))
            {
                var binding = GetBindingInfo();
                var endpointAddress = new EndpointAddress(EndPointAddress);
                _channelFactory = new ChannelFactory<ISsoServiceImpl>(binding, endpointAddress);
                // Raises MaxItemsInObjectGraph to int.MaxValue on every operation that has a
                // DataContractSerializer behavior.
                var dataContractBehaviors = _channelFactory.Endpoint.Contract.Operations.Select(op => op.Behaviors.Find<DataContractSerializerOperationBehavior>())
                   .Where(dataContractBehavior => dataContractBehavior != null);
                foreach (var dataContractBehavior in dataContractBehaviors)
                {
                    dataContractBehavior.MaxItemsInObjectGraph = int.MaxValue;
                }
                _channelFactory.Faulted += ChannelFactoryFaulted;
            }
            return _channelFactory;
        }

        private static NetTcpBinding GetBindingInfo()
        {
            // Security is off, and receive and send are capped at 20 seconds, while opening and
            // closing have no timeout of their own.
            var binding = new NetTcpBinding(SecurityMode.None)
            {
                MaxReceivedMessageSize = Int32.MaxValue,
                ReceiveTimeout = TimeSpan.FromSeconds(20),
                CloseTimeout = TimeSpan.MaxValue,
                OpenTimeout = TimeSpan.MaxValue,
                SendTimeout = TimeSpan.FromSeconds(20)
            };
            var quotas = new XmlDictionaryReaderQuotas()
            {
                MaxStringContentLength = Int32.MaxValue,
                MaxArrayLength = Int32.MaxValue,
                MaxBytesPerRead = Int32.MaxValue,
                MaxDepth = Int32.MaxValue,
                MaxNameTableCharCount = Int32.MaxValue
            };
            // Sets ReaderQuotas through reflection, putting every reader limit at int.MaxValue to
            // match MaxReceivedMessageSize.
            binding.GetType().GetProperty("ReaderQuotas").SetValue(binding, quotas, null);

            return binding;
        }

        /// <summary>
        /// Aborts the faulted factory and clears the cached reference, so GetChannelFactory builds
        /// a fresh one next time.
        /// </summary>
        private static void ChannelFactoryFaulted(object sender, EventArgs e)
        {
            if (sender is ICommunicationObject proxyObject)
            {
                proxyObject.Abort();
            }
            _channelFactory = null;
        }

        /// <summary>
        /// Creates one channel per call and closes it after the callback returns. On any exception,
        /// including one from Close, the channel is aborted instead, the cached factory is cleared,
        /// and the exception is rethrown to CheckModulDetail. The three catch blocks do the same
        /// work.
        /// </summary>
        private static void UseChannelFactory(UseServiceDelegate<ISsoServiceImpl> codeBlock)
        {
            var service = (IClientChannel)GetChannelFactory().CreateChannel();
            try
            {
                codeBlock((ISsoServiceImpl)service);
                service.Close();
            }
            catch (CommunicationException)
            {
                service.Abort();
                _channelFactory = null;
                throw;
            }
            catch (TimeoutException)
            {
                _channelFactory = null;
                service.Abort();
                throw;
            }
            catch (Exception)
            {
                _channelFactory = null;
                service.Abort();
                throw;
            }
        }

        /// <summary>
        /// Callback type that receives the typed proxy for the duration of a single channel.
        /// </summary>
        private delegate void UseServiceDelegate<in T>(T proxy);
    }
}
