/*
 * A command-line bridge that another process drives with a method name in args[0] and its
 * arguments, answering on standard output, mostly as Base64 text. Device and signing requests go
 * through DeviceProvider, which Base64-decodes and deserializes its inputs, calls NDevice and
 * serializes the result back. Rendering requests go to XmlProvider. Licence and proxy queries use
 * the SsoClientv1 singleton over a net.tcp WCF channel whose address is read from the registry.
 * Validate runs an XSLT over an XML file and returns the assertion messages it emits. Each
 * completed branch prints once and then reaches shared cleanup, after which the process kills
 * itself.
 */
using EFaturaConsole.Properties;
using EFaturaContracts;
using EFaturaContracts.Result;
using Microsoft.Win32;
using Dorlevel.EFatura.DataObjects.Utility;
using Dorlevel.Framework.Service.Client;
using Dorlevel.Framework.SsoService.SsoContracts.DTO;
using Dorlevel.Framework.SsoService.SsoContracts.Interfaces;
using Dorlevel.Framework.SsoService.SsoContracts.Request;
using Dorlevel.Framework.SsoService.SsoContracts.Response;
using Dorlevel.Framework.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using System.ServiceModel;
using System.Text;
using System.Xml.Xsl;
using SsoResultCodes = Dorlevel.Framework.SsoService.SsoContracts.Enums.ResultCodes;

namespace EFaturaConsole
{
    /// <summary>
    /// Each method turns its inputs into one NDevice call and writes the outcome as a single Base64
    /// line of the object serialized by Helpers.ObjectToByteArray, so the reader must deserialize
    /// it with the matching helper.
    /// </summary>
    public static class DeviceProvider
    {
        /// <summary>
        /// Base64 olarak gönderiliyor.
        /// </summary>
        public static void GetDeviceInfo(string registryKey)
        {
            // registryKey is Base64 of a serialized NSignatureSettings; the as-cast gives null
            // instead of throwing if the bytes deserialize to some other type.
            Console.WriteLine(Convert.ToBase64String(Helpers.ObjectToByteArray(NDevice.GetDeviceInfoUsingSignatureSettings(Helpers.ByteArrayToObject(Convert.FromBase64String(registryKey)) as NSignatureSettings))));
        }


        public static void SignData(string data, string registryKey)
        {
            // data arrives Base64-encoded so that binary content survives the command line; it is
            // decoded to raw bytes before signing.
            var dataByte = Convert.FromBase64String(data);
            // The same settings decoding as in GetDeviceInfo, so both methods take the registryKey
            // argument in one format.
            var signatureSettings = Helpers.ByteArrayToObject(Convert.FromBase64String(registryKey)) as NSignatureSettings;
            Console.WriteLine(Convert.ToBase64String(Helpers.ObjectToByteArray(NDevice.SignData(dataByte, signatureSettings))));
        }
        public static void GetLibraryInfo(string path)
        {
            Console.WriteLine(Convert.ToBase64String(Helpers.ObjectToByteArray(NDevice.GetLibraryInfo(path))));
        }
        public static void GetDeviceInfoByPassword(string path, string password)
        {
            Console.WriteLine(Convert.ToBase64String(Helpers.ObjectToByteArray(NDevice.GetDeviceInfo(path, password))));
        }
        public static void GetSlotInfo(string path, string password, int slotId)
        {
            Console.WriteLine(Convert.ToBase64String(Helpers.ObjectToByteArray(NDevice.GetSlotInfo(path, password, slotId))));
        }

    }
    internal static class Program
    {
        /// <summary>
        /// Argument counts are checked per method before any work. A failed check prints a message
        /// and returns early, which skips the temp-file cleanup and the Kill at the end. The
        /// default case and every branch that completes do reach them.
        /// </summary>
        private static void Main(string[] args)
        {
            /*args[0] method name
              args[1] base64 for registrykey
            */
            if (args.Length == 0)
            {
                Console.WriteLine(@"Wrong type of arguments");
                return;
            }
            var method = args[0];
            switch (method)
            {
                case "getdeviceinfo":
                    if (args.Length != 2)
                    {
                        Console.WriteLine(@"Wrong type of arguments");
                        return;
                    }
                    DeviceProvider.GetDeviceInfo(args[1]);
                    break;
                case "getdeviceinfobypassword":
                    if (args.Length < 2)
                    {
                        Console.WriteLine(@"Wrong type of arguments");
                        return;
                    }
                    // With exactly three arguments the third is the password. With two, or with
                    // more than three, null is passed.
                    DeviceProvider.GetDeviceInfoByPassword(args[1], args.Length == 3 ? args[2] : null);
                    break;
                case "getslotInfo":
                    if (args.Length != 4)
                    {
                        Console.WriteLine(@"Wrong type of arguments");
                        return;
                    }
                    int slotId;
                    // The TryParse result is ignored, so a non-numeric slot argument reaches
                    // GetSlotInfo as 0.
                    int.TryParse(args[3], out slotId);
                    DeviceProvider.GetSlotInfo(args[1], args[2], slotId);
                    break;
                case "getlibraryinfo":
                    if (args.Length != 2)
                    {
                        Console.WriteLine(@"Wrong type of arguments");
                        return;
                    }
                    DeviceProvider.GetLibraryInfo(args[1]);
                    break;
                case "signdata":
                    if (args.Length != 3)
                    {
                        Console.WriteLine(@"Wrong type of arguments");
                        return;
                    }
                    DeviceProvider.SignData(args[1], args[2]);
                    break;
                case "render":
                    if (args.Length != 3)
                    {
                        Console.WriteLine(@"Wrong type of arguments");
                        return;
                    }
                    XmlProvider.RenderMeOld(args[1], args[2]);
                    break;
                case "renderxslt":
                    if (args.Length != 4)
                    {
                        Console.WriteLine(@"Wrong type of arguments");
                        return;
                    }
                    XmlProvider.RenderXslt(args[1], args[2], args[3]);
                    break;
                case "getProxy":
                    if (args.Length != 1)
                    {
                        Console.WriteLine(@"Wrong type of arguments");
                        return;
                    }

                    // GetProxySettings writes its own output only when a proxy address is
                    // configured, so this branch can print nothing; its return value is not used
                    // here.
                    NWcfClientConnectBase<ISsoServiceImpl, SsoClientv1>.Instance().GetProxySettings();

                    break;
                case "hasModule":
                    if (args.Length != 2)
                    {
                        Console.WriteLine(@"Wrong type of arguments");
                        return;
                    }
                    // Convert.ToInt32 throws on a non-numeric module number, and this happens
                    // outside HasModule's own catch. The reply is Base64 of "1" or "0", for
                    // example "MQ==" for true.
                    var hasModule = NWcfClientConnectBase<ISsoServiceImpl, SsoClientv1>.Instance().HasModule(Convert.ToInt32(args[1]));
                    Console.WriteLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(hasModule ? "1" : "0")));
                    break;
                case "checkModuleDetail":
                    if (args.Length != 3)
                    {
                        // Unlike the other branches, bad arguments here are reported as a
                        // serialized BaseResult, so this method's output always has one format for
                        // its reader.
                        Console.WriteLine(Convert.ToBase64String(Helpers.ObjectToByteArray(new BaseResult { ResultCode = ResultCodes.Error, ResultMessage = "Wrong type of arguments" })));
                        return;
                    }
                    var result = NWcfClientConnectBase<ISsoServiceImpl, SsoClientv1>.Instance().CheckModuleDetail(Convert.ToInt32(args[1]), args[2]);
                    // SSO result codes are narrowed to the contract's two values: Success stays
                    // Success, any other code becomes Error, and the SSO message is passed through
                    // unchanged.
                    Console.WriteLine(Convert.ToBase64String(Helpers.ObjectToByteArray(new BaseResult { ResultCode = (result.ResultCode == SsoResultCodes.Success ? ResultCodes.Success : ResultCodes.Error), ResultMessage = result.ResultMessage })));
                    break;
                case "Validate":
                    if (args.Length != 3)
                    {
                        Console.WriteLine(@"Wrong type of arguments");
                        return;
                    }
                    var errors = new List<string>();
                    // args[1] is the XML file and args[2] the stylesheet; each is read fully into
                    // memory before parsing.
                    using (var xslReader = new StreamReader(new MemoryStream(File.ReadAllBytes(args[2]))))
                    using (StringReader stringReader = new StringReader(File.ReadAllText(args[1])))
                    {
                        //load xml in xpath format
                        System.Xml.XPath.XPathDocument xmlDoc = new System.Xml.XPath.XPathDocument(stringReader);
                        //load xsl Compiled transformer
                        XslCompiledTransform trans = new XslCompiledTransform();

                        XsltSettings settings = new XsltSettings();
                        settings.EnableScript = true;
                        XslCompiledTransform xslt = new XslCompiledTransform(false);
                        PermissionSet permissions = new PermissionSet(PermissionState.Unrestricted);
                        permissions.AddPermission(new SecurityPermission(SecurityPermissionFlag.Execution));
                        permissions.AddPermission(new SecurityPermission(SecurityPermissionFlag.AllFlags));
                        permissions.AddPermission(new ReflectionPermission(PermissionState.Unrestricted));

                        permissions.AddPermission(new SecurityPermission(SecurityPermissionFlag.Execution | SecurityPermissionFlag.ControlThread | SecurityPermissionFlag.ControlPrincipal | SecurityPermissionFlag.RemotingConfiguration));
                        permissions.AddPermission(new SecurityPermission(SecurityPermissionFlag.UnmanagedCode));
                        permissions.AddPermission(new SecurityPermission(SecurityPermissionFlag.UnmanagedCode | SecurityPermissionFlag.ControlEvidence));
                        // The secure resolver wraps a URL resolver with the permission set built
                        // above and is handed to Load for resolving external references in the
                        // stylesheet.
                        System.Xml.XmlSecureResolver xmlSecureResolver = new System.Xml.XmlSecureResolver(new System.Xml.XmlUrlResolver(), permissions);
                        xslt.Load(System.Xml.XmlReader.Create(xslReader), XsltSettings.TrustedXslt, xmlSecureResolver);

                        //As validations raising assertion as error its stored in StringBuilder, and transferred
                        var transformData = new StringBuilder();
                        // The writer appends into transformData, so after Transform the builder
                        // holds the whole output of the stylesheet.
                        StringWriter writer = new StringWriter(transformData);

                        //the process of transformation is starting
                        xslt.Transform(xmlDoc, null, writer);

                        //if there is data in StringBuilder, take it
                        if (transformData.Length > 0)
                        {
                            // Newlines are removed first so that a marker broken across lines
                            // still matches. For example, the output
                            // "#AssertionFail:begin#A#end##AssertionFail:begin#B#end#" splits into
                            // "A" and "B". Text that lies outside the markers also becomes an
                            // entry.
                            var errorlines = transformData.ToString().Replace(Environment.NewLine, "").Split(new string[] { "#AssertionFail:begin#" , "#end#" }, StringSplitOptions.RemoveEmptyEntries);
                            // Pieces that are empty or whitespace-only are dropped, so layout
                            // whitespace between assertions is not reported as an error.
                            errors.AddRange(errorlines.Where(errorLine => !string.IsNullOrEmpty(errorLine) && !string.IsNullOrEmpty(errorLine.Trim())));
                        }
                    }

                    // When no assertion fired, the output is Base64 of an empty string, which is
                    // an empty line. Otherwise the messages are joined one per line before
                    // encoding.
                    Console.WriteLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(errors.Any() ? string.Join(Environment.NewLine, errors) : string.Empty)));
                    break;
                default:
                    Console.WriteLine(@"Wrong type of arguments");
                    break;

            }


            // Temp files are removed before the forced exit. Kill ends the process at once, so
            // leftover threads or open channels cannot keep it running.
            EDocFileHelper.Instance.DeleteTempFiles();
            Process.GetCurrentProcess().Kill();
        }

    }

    /// <summary>
    /// The SSO service client, used through NWcfClientConnectBase.Instance(). Its overrides supply
    /// the endpoint, the channel and the status messages. Each public method wraps a service call
    /// in Call with a success callback and an error callback; the error callback receives the
    /// exception.
    /// </summary>
    public class SsoClientv1 : NWcfClientConnectBase<ISsoServiceImpl, SsoClientv1>
    {
        protected override string GetClientConnAddrKey()
        {
            return String.Empty;
        }

        protected override string Msg_EndPointNotFoundException()
        {
            return @"Sso servis parametresi bulunamadı";
        }

        protected override string Msg_ServiceClosing()
        {
            return "SSO servis bağlantısı kapatılıyor...";
        }

        protected override string Msg_ServiceClosed()
        {
            return "SSO servis bağlantısı kapatıldı.";
        }

        protected override string Msg_ServiceFaulted()
        {
            return "SSO servis bağlantısında hata..";
        }

        protected override string GetEndPointAddress()
        {

            // Removes the per-user VirtualStore copy of the vendor key so that the machine-level
            // read below is not answered from a virtualized per-user copy.
            var classes = Registry.CurrentUser.OpenSubKey(@"Software\Classes\VirtualStore\MACHINE\SOFTWARE\Wow6432Node\Dorlevel", true);
            if (classes != null)
            {
                classes.Close();
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\VirtualStore\MACHINE\SOFTWARE\Wow6432Node\Dorlevel");
            }

            object value = null;
            // Reads the 32-bit registry view and takes the first version key that exists, in the
            // order 9.0, 8.0, 7.0. If 9.0 exists but has no Sso value, the older keys are not
            // tried and the exception below follows.
            var registryBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            var reg90 = registryBase.OpenSubKey(@"Software\Dorlevel\9.0");
            if (reg90 != null)
            {
                value = reg90.GetValue("Sso", null);
            }
            else if (registryBase.OpenSubKey(@"Software\Dorlevel\8.0") != null)
            {
                reg90 = registryBase.OpenSubKey(@"Software\Dorlevel\8.0");
                if (reg90 != null)
                    value = reg90.GetValue("Sso", null);
            }
            else
            {
                reg90 = registryBase.OpenSubKey(@"Software\Dorlevel\7.0");
                if (reg90 != null)
                    value = reg90.GetValue("Sso", null);
            }
            if (value == null)
            {
                throw new Exception(@"Sso servis parametresi bulunamadı");
            }
            return "net.tcp://" + value;
        }

        protected override ISsoServiceImpl CreateChannel(string addr, TimeSpan? operationTimeout)
        {

            // Receive timeout and message and buffer sizes are set to their maxima so that large
            // replies are not rejected by binding limits.
            var tcpBinding = new NetTcpBinding(WcfSecurityMode()) { ReceiveTimeout = TimeSpan.MaxValue, MaxBufferPoolSize = 2147483647, MaxBufferSize = Int32.MaxValue, MaxReceivedMessageSize = 2147483647, PortSharingEnabled = true };
            var readerNameTableQuotas = new System.Xml.XmlDictionaryReaderQuotas { MaxStringContentLength = int.MaxValue, MaxArrayLength = int.MaxValue, MaxBytesPerRead = int.MaxValue, MaxDepth = int.MaxValue, MaxNameTableCharCount = int.MaxValue };
            // Reader quotas are assigned through reflection on the ReaderQuotas property, lifting
            // every XML reader limit to int.MaxValue.
            tcpBinding.GetType().GetProperty("ReaderQuotas").SetValue(tcpBinding, readerNameTableQuotas, null);
            var factory = new ChannelFactory<ISsoServiceImpl>(tcpBinding, new EndpointAddress(addr));
            var proxy = factory.CreateChannel();
            // An operation timeout is set only when one is supplied; otherwise the channel keeps
            // the binding's default.
            if (operationTimeout.Assigned())
            {
                ((IContextChannel)proxy).OperationTimeout = operationTimeout.Value;
            }
            return proxy;

        }

        public string GetProxySettings()
        {
            GetServiceSettingsResponse proxySettingsResult = null;
            var proxySettings = string.Empty;
            // On success the string is "address_username_password", printed as Base64 and also
            // returned. When no address is configured, or the call fails, nothing is printed and
            // the empty string is returned.
            Call(proxy =>
            {
                proxySettingsResult = proxy.GetServiceConfiguration();
                if (proxySettingsResult.ServiceSettings != null && proxySettingsResult.ServiceSettings.ProxySettings != null && !string.IsNullOrEmpty(proxySettingsResult.ServiceSettings.ProxySettings.ProxyAddress))
                {
                    proxySettings = string.Format("{0}_{1}_{2}", proxySettingsResult.ServiceSettings.ProxySettings.ProxyAddress,
                        proxySettingsResult.ServiceSettings.ProxySettings.Username,
                        proxySettingsResult.ServiceSettings.ProxySettings.Password);
                    Console.WriteLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(proxySettings)));
                }

            }, error =>
            {
                proxySettingsResult = new GetServiceSettingsResponse { ResultCode = SsoResultCodes.Error, ResultMessage = error.Message };
            });

            return proxySettings;
        }
        public bool HasModule(int moduleNo)
        {
            try
            {
                // Only the first licence summary's modules are checked. A null or empty summary
                // list gives false, and so does any exception.
                var result = GetLicenseInfo();
                if (result.LicenseSummaries == null || !result.LicenseSummaries.Any())
                    return false;
                return result.LicenseSummaries.First().Modules.Any(t => t.ModuleId == moduleNo);
            }
            catch (Exception)
            {
                return false;
            }
        }
        public BaseResponse CheckModuleDetail(int modulno, string vno)
        {
            BaseResponse result = null;
            Call(proxy =>
            {
                // The first argument is fixed at 0. An Error code from the service has its message
                // replaced by the resource text formatted with vno.
                result = proxy.CheckModuleDetail(0, modulno, vno);
                if (result.ResultCode == SsoResultCodes.Error)
                {
                    result.ResultMessage = string.Format(Resources.UndefinedVknError, vno);
                }
            }, error =>
            {
                // An ActionNotSupportedException ends the handler early with the older-version
                // message. Otherwise a communication failure, whether thrown directly or wrapped
                // one level deep, first disconnects the client. In every path that continues, the
                // last assignment leaves error.Message as the returned message.
                if (error is ActionNotSupportedException)
                {
                    result = new BaseResponse { ResultCode = SsoResultCodes.Error, ResultMessage = Resources.UsingOlderSsoVersion };
                    return;
                }
                if (error is CommunicationException || (error.InnerException != null && error.InnerException is CommunicationException))
                {
                    Disconnect();
                    result = new BaseResponse { ResultCode = SsoResultCodes.Error, ResultMessage = string.Format(Resources.ProblemOnConnectingSso, error.Message) };
                }
                else
                {
                    result = new BaseResponse { ResultCode = SsoResultCodes.Error, ResultMessage = string.Format(Resources.ProblemOnConnectingSso, error.Message) };
                }
                result = new BaseResponse { ResultCode = SsoResultCodes.Error, ResultMessage = error.Message };
            });
            return result;
        }
        private GetLicensesResponse GetLicenseInfo()
        {
            GetLicensesResponse result = null;
            Call(proxy =>
            {
                // The licence query is sent with the string "0". On failure the returned response
                // carries the Error code and the exception's message.
                result = proxy.GetLicences("0");
            }, error => { result = new GetLicensesResponse { ResultCode = SsoResultCodes.Error, ResultMessage = error.Message }; });
            return result;
        }
    }
}
