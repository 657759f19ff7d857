/*
 * Base for the service clients that exchange invoice, despatch and archive documents with a remote
 * web service. Subclasses implement every abstract send, query and session call, while this class
 * supplies the shared parts. Envelope storage and application responses go to the
 * EnvelopeHelper.Instance singleton, and GIB user updates go to a new LogoService. Proxy setup and
 * module checks both run EFaturaConsole.exe through RunConsole, base64-decode its standard output
 * and act on the result. Both therefore need the console beside this assembly with the same file
 * version.
 */
using EFatura.EFaturaWebService;
using EFatura.Utility;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.Utility;
using PacProxyUsage;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace EFatura.Base {

    /// <summary>
    /// Everything left abstract must come from a concrete subclass; the virtual members give
    /// working defaults that a subclass may replace.
    /// </summary>
    [ComVisible(false)]
    internal abstract class EFaturaServiceBase {
        public abstract documentReturnType SendDocument(string fileName);

        public abstract documentReturnType SendInvoice(string fileName, string alias);

        public abstract documentReturnType SendDocument(base64Binary binaryData, string fileName, string hash);

        /// <summary>
        /// MTU insert patched_BaseDespatch veya eırsaliye icin kullanilir
        /// </summary>
        /// <param name="receipt">true: FATIRS.IRSALIYE, false : EIRSALIYE.IRSALIYE tabosunda link dolar</param>
        public abstract documentReturnType SendDespatch(string fileName, string alias, bool sealUsage, bool receipt);

        /// <summary>
        /// MTU insert patched_BaseDespatch veya eırsaliye icin kullanilir
        /// </summary>
        /// <param name="receipt">true: FATIRS.IRSALIYE, false : EIRSALIYE.IRSALIYE tabosunda link dolar</param>
        public abstract documentReturnType SendDespatchEnvelope(string fileName, bool receipt);

        public abstract documentReturnType SendInvoice(base64Binary binaryData, string fileName, string hash, string alias);

        /// <summary>
        /// getAppReponse servisi icin kullanilir
        /// </summary>
        public abstract getAppRespResponseType GetApplicationResponse(string instanceIdentifier);

        /// <summary>
        /// Results come back through the ref parameters rather than a return value, so callers read
        /// responseCode and responseDesc from their own variables after the call.
        /// </summary>
        public abstract void GetApplicationResponseEnvelope(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc);

        public abstract void Login();

        public abstract void Logout();

        public abstract void SendIntegratorApplicationResponse(string fileName);

        public abstract void GetApplicationResponseDespatch(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc);

        public abstract int SendEMustahsilDocument(string fileName, byte[] bytes);

        public abstract int SendEMustahsilCancelDocument(string fileName, string UUID, string elementID, byte[] bytes);

        /// <summary>
        /// Plain stored value with no logic; nothing in this base class reads or writes it.
        /// </summary>
        public string SessionId {
            get;
            set;
        }

        public abstract void GetMustahsilStatus(string uuID, out int responseCode, out string responseDesc);

        public abstract void GetDocumentList(DateTime startDate, DateTime endDate, int dateBy, int userId);

        public abstract void GetIVDDocumentList(DateTime beginDate, DateTime endDate, int branch);

        public abstract void GetDownloadDocuments(int BelgeTip);

        public abstract void GetApplicationResponseDespatchByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse);

        public abstract void GetApplicationResponseInvoiceByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse);

        /// <summary>
        /// Wraps the arguments in an InsertEnvelopeRequest with no XSLT bytes and hands it to the
        /// envelope helper. The branch code travels as a separate argument here, whereas
        /// SendApplicationResponse puts it on the request itself.
        /// </summary>
        public virtual InsertEnvelopeResult InsertEnvelope(StandardBusinessDocument document, string xml, Enums.StateCodeType stateCode, byte ioType, short branchCode) {
            return EnvelopeHelper.Instance.InsertEnvelope(new InsertEnvelopeRequest {
                StandardBusinessDocument = document,
                XmlString = xml,
                StateCode = stateCode,
                IoType = ioType,
                XsltBytes = null
            }, branchCode);
        }

        /// <summary>
        /// JpMerkezFaturaIml icin yapilmis. Uygulama cevabi icin
        /// </summary>
        public virtual documentReturnType SendApplicationResponse(int inckeyno) {
            // Loads the stored envelope record for inckeyno; its DURUM is set to the
            // handled-successfully code on the loaded object, and the same code is carried on the
            // request.
            var data = EnvelopeHelper.Instance.GetEnvelope(inckeyno);
            data.DURUM = (short)Enums.StateCodeType.stEnvelopeHandledSuccessfully;
            // The document is rebuilt by deserializing the record's stored XML bytes, and the
            // branch comes from the record's SUBE_KODU.
            var request = new InsertEnvelopeRequest {
                BranchCode = data.SUBE_KODU,
                StandardBusinessDocument = (StandardBusinessDocument) Serialization.DeSerializeObject(data.ConvertXmlBytesToXmlVeri(), typeof(StandardBusinessDocument)),
                StateCode = Enums.StateCodeType.stEnvelopeHandledSuccessfully
            };

            var result = EnvelopeHelper.Instance.CreateAndSendApplicationResponse(request);
            // The result is captured before Clear runs, so clearing the request cannot change what
            // is returned.
            request.Clear();
            return result;
        }

        /// <summary>
        /// This and the two methods below are thin pass-throughs to the envelope helper; being
        /// virtual, a subclass may replace them.
        /// </summary>
        public virtual string ReCreateMasAndKalem(int inckeyno) {
            return EnvelopeHelper.Instance.ReCreateMasAndKalem(inckeyno);
        }

        public virtual string ReCreateMasAndKalemFromInvoice(int efaturaInckeyno, byte profileId) {
            return EnvelopeHelper.Instance.ReCreateMasAndKalemFromInvoice(efaturaInckeyno, profileId);
        }

        public virtual string ReCreateMasAndKalemFromDespatch(int efaturaInckeyno, byte profileId) {
            return EnvelopeHelper.Instance.ReCreateMasAndKalemFromDespatch(efaturaInckeyno, profileId);
        }

        /// <summary>
        /// Sets WebRequest.DefaultWebProxy for url from settings the console prints as base64 text
        /// of underscore-separated parts. Any exception, including a missing or mismatched console,
        /// is swallowed and leaves the current proxy in place.
        /// </summary>
        public void ConfigureProxy(string url) {
            try {
                var proxy = RunConsole("getProxy");
                if (!string.IsNullOrEmpty(proxy)) {
                    // Empty segments are dropped, so "a__b" yields two parts; only one or three
                    // parts are acted on, and any other count changes nothing.
                    var proxyArray = Encoding.UTF8.GetString(Convert.FromBase64String(proxy)).Split("_".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    switch (proxyArray.Length) {
                        // A single part is treated as a PAC source; a non-null answer for url
                        // becomes the proxy address exactly as returned.
                        case 1: {
                                var p = Proxy.GetProxyForUrlUsingPac(url, proxyArray[0]);
                                if (p != null)
                                    WebRequest.DefaultWebProxy = new WebProxy(p);
                                break;
                            }
                        // Three parts are source, user name and password, e.g. "src_user_pw". The
                        // first part is tried as a PAC source, and if that answers "p1;p2" only p1
                        // is used; otherwise the part itself becomes the proxy address.
                        case 3: {
                                var dependOnWeb = proxyArray[0];
                                if (proxyArray[0] != null) {
                                    var p = Proxy.GetProxyForUrlUsingPac(url, proxyArray[0]);
                                    if (p != null)
                                        dependOnWeb = p.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).First();
                                }
                                // Credentials come from the second and third parts in both
                                // outcomes.
                                WebRequest.DefaultWebProxy = new WebProxy(dependOnWeb) {
                                    Credentials = new NetworkCredential(proxyArray[1], proxyArray[2])
                                };
                                break;
                            }
                    }
                }
                else {
                    // With no console output the system default proxy decides; when it returns url
                    // itself, no proxy applies and nothing changes.
                    var webUrl = new Uri(url);
                    var proxyUrl = WebRequest.DefaultWebProxy.GetProxy(webUrl);
                    if (proxyUrl == webUrl)
                        return;

                    // Otherwise the resolved proxy is pinned as the default, with local addresses
                    // bypassed.
                    WebRequest.DefaultWebProxy = new WebProxy(proxyUrl, true);
                }
            } catch { }
        }

        /// <summary>
        /// Runs "checkModuleDetail {moduleNo} {vno}" through the console, e.g. module 3 and vno 123
        /// give the arguments "checkModuleDetail 3 123". It then base64-decodes and
        /// binary-deserializes the output into a BaseResult.
        /// </summary>
        public virtual bool CheckModulDetail(int moduleNo, string vno) {
            try {
                var result = (EFaturaContracts.Result.BaseResult) EFaturaContracts.Helpers.ByteArrayToObject(Convert.FromBase64String(RunConsole($"checkModuleDetail {moduleNo} {vno}")));
                // True only for a Success result code; any failure on the way, from locating the
                // console to a wrong object type, returns false instead of throwing.
                return result.ResultCode == EFaturaContracts.Result.ResultCodes.Success;
            } catch (Exception) {
                return false;
            }
        }

        public abstract bool RetractCanceledEArchiveBase(string fileName, byte[] bytes, string UUID);

        public abstract bool ObjectionToEArchive(string gibFatirsNo, string UUID, string objectionMethod, string description);

        public abstract bool RetractCanceledEMustBase(string fileName, byte[] bytes, string UUID, string elementID);

        /// <summary>
        /// This and the next method do nothing by default, so a subclass that does not override
        /// them silently ignores these calls.
        /// </summary>
        public virtual void GetSignedDocument(int inckeyNo, string uuid, int responseCode, int status) { }

        public virtual void GetMustSignedDocument(int inckeyNo, string uuid, int responseCode, int durum) { }

        public abstract long SendEArchiveDocument(string fileName, byte[] bytes);

        public abstract long SendGIBEArchiveDocument(string fileName, byte[] bytes, string TFACode);

        public abstract long CancelGIBEArchiveDocument(string UUID, string description);

        public abstract void GetCancelGIBEArchiveStatus(string UUID, out int responseCode, out string responseDesc);

        public abstract void Get2FACode(out int responseCode, out string responseDesc);

        public abstract void GetDocumentStatus(long id, string uuid, out string envelopeId, out int responseCode, out string responseDesc);

        public abstract void GetGIBDocumentStatus(string uuid, out int responseCode, out string responseDesc, out string GIBDocNo);

        /// <summary>
        /// Default returns an empty string when a subclass does not override it.
        /// </summary>
        public virtual string GetUserList() {
            return string.Empty;
        }

        public virtual bool UpdateGIBUser(bool isEFatura, string vknTckn, bool isPasifGuncelle, bool isManuelPasifGuncelle) {
            // A new LogoService built with false and 0 is created for every call, and its result
            // is passed straight back.
            return new LogoService(false, 0).UpdateGIBUser(isEFatura, vknTckn, isPasifGuncelle, isManuelPasifGuncelle);
        }

        /// <summary>
        /// Starts EFaturaConsole.exe with args and returns all of its standard output as text; the
        /// caller decodes it.
        /// </summary>
        private string RunConsole(string args) {
            var exeVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
            var assemblyCodeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
            var uri = new Uri(assemblyCodeBase);
            // Directory of this assembly, taken from CodeBase's local path, e.g. C:\App\bin for
            // C:\App\bin\EFatura.dll.
            var path = System.IO.Path.GetDirectoryName(uri.LocalPath);
            // The first candidate sits in a sibling folder of that directory: "Temelset", or
            // "EFaturaConsole" while a debugger is attached. In the example this gives
            // C:\App\Temelset\EFaturaConsole.exe.
            var serviceDllPath = System.IO.Path.Combine(Debugger.IsAttached ? Path.Combine(Path.GetDirectoryName(path), "EFaturaConsole") : Path.Combine(Path.GetDirectoryName(path), "Temelset"), "EFaturaConsole.exe");
            // Falls back to the assembly's own directory, then gives up with an exception.
            if (!File.Exists(serviceDllPath)) {
                serviceDllPath = Path.Combine(path, "EFaturaConsole.exe");
            }
            if (!File.Exists(serviceDllPath)) {
                throw new Exception("EFaturaConsole.exe bulunamadi");
            }

            // File versions must match exactly as strings, so a console from another build is
            // refused rather than run.
            var dllVersion = FileVersionInfo.GetVersionInfo(serviceDllPath).FileVersion;
            if (!exeVersion.Equals(dllVersion)) {
                throw new Exception("EFaturaConsole.exe ve EFatura.dll versiyonlari uyusmamaktadir. Lutfen setten guncelleyiniz");
            }

            // Hidden window, no shell, and all three streams redirected so the output can be
            // captured.
            var p = System.Diagnostics.Process.Start(new ProcessStartInfo(serviceDllPath, args) {
                ErrorDialog = false,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
                Verb = "runas"
            });

            using (var proc = p) {
                // Standard error is drained asynchronously, so a full error pipe cannot stall the
                // console while standard output is read. That read returns only once the console
                // closes its output, and Close then releases the process handle.
                proc.BeginErrorReadLine();
                var output = proc.StandardOutput.ReadToEnd();
                proc.Close();
                return output;
            }
        }
    }
}
