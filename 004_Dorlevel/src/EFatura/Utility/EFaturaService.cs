/*
 * Sends zipped e-invoice documents to GİB's e-Fatura web service through a WCF client and reads
 * back application responses. The constructor builds one MTOM, HTTPS, Windows-authenticated
 * binding with raised size limits, picks the endpoint and creates the single client. Every call
 * then shares that client until Dispose. File-based sends read the whole file into memory, wrap it
 * as base64Binary with a zip content type, and pass it to SendDocument(base64Binary, ...). That
 * overload is the only place the service's send operation is called. Most despatch, e-archive and
 * status members of the base contract throw NotImplementedException here.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using EFatura.Base;
using EFatura.EFaturaWebService;
using Dorlevel.EFatura.Enums;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;

#endregion

namespace EFatura.Utility
{
    /// <summary>
    /// Keeps the class out of COM even if its assembly is COM-visible.
    /// </summary>
    [ComVisible(false)]
    internal class EFaturaService : EFaturaServiceBase, IDisposable
    {
        /// <summary>
        /// Content type stamped on every base64Binary built from a file path, so the service treats
        /// the payload as a zip archive.
        /// </summary>
        private const string Contenttype = @"application/zip";

        /// <summary>
        /// Created once in the constructor and used by every service call; released only by
        /// Dispose.
        /// </summary>
        private readonly EFaturaPortTypeClient _fClient;

        public EFaturaService(bool test)
        {
            // Process-wide setting: HTTP requests are sent without first waiting for a
            // 100-Continue reply, which affects every ServicePoint in the process, not just this
            // client.
            ServicePointManager.Expect100Continue = false;

            var binding = new BasicHttpBinding
            {
                MessageEncoding = WSMessageEncoding.Mtom,
                Security =
                {
                    Mode = BasicHttpSecurityMode.Transport,
                    Transport =
                    {
                        ClientCredentialType = HttpClientCredentialType.Windows,
                        ProxyCredentialType = HttpProxyCredentialType.None
                    }
                },
                OpenTimeout = new TimeSpan(0, 5, 0),
                CloseTimeout = new TimeSpan(0, 5, 0),
                SendTimeout = new TimeSpan(0, 5, 0),
                ReceiveTimeout = new TimeSpan(0, 5, 0)
            };

            var myXmlReaderQuotas = new XmlDictionaryReaderQuotas()
            {
                MaxStringContentLength = Int32.MaxValue,
                MaxArrayLength = Int32.MaxValue,
                MaxBytesPerRead = Int32.MaxValue,
                MaxDepth = Int32.MaxValue,
                MaxNameTableCharCount = Int32.MaxValue
            };
            // The reader quotas and maximum message size are raised to Int32.MaxValue so that
            // large MTOM responses are not rejected by the binding's much smaller default limits
            // (65536 bytes for MaxReceivedMessageSize).
            binding.GetType().GetProperty("ReaderQuotas").SetValue(binding, myXmlReaderQuotas, null);
            binding.GetType().GetProperty("MaxReceivedMessageSize").SetValue(binding, Int32.MaxValue, null);

            if (test)
                binding.GetType().GetProperty("SendTimeout").SetValue(binding, TimeSpan.FromMinutes(5), null);

            // GibServiceUrl (appSettings of the host's config) points the client at another GİB address.
            var url = System.Configuration.ConfigurationManager.AppSettings["GibServiceUrl"] ?? (test ? "https://merkeztest.gib.gov.tr/EFaturaMerkez/services/EFatura/" : "https://merkez.efatura.gov.tr/EFaturaMerkez/services/EFatura");
            // Called with the URL chosen above, before the client is created for that same
            // address.
            ConfigureProxy(url);

            _fClient = new EFaturaPortTypeClient(binding, new EndpointAddress(url));

            // Impersonation and user name are set only when the client exposes a credentials
            // object.
            if (_fClient.ClientCredentials != null)
            {
                // Delegation lets the service side use the caller's Windows identity beyond the
                // first hop.
                _fClient.ClientCredentials.Windows.AllowedImpersonationLevel = TokenImpersonationLevel.Delegation;
                // Mono's HTTP channel asks a user name for Windows (Negotiate) authentication; Windows takes the logged-on user's.
                _fClient.ClientCredentials.UserName.UserName = Environment.UserName;
            }
        }

        public override documentReturnType SendDocument(string fileName)
        {
            // The hash is taken before the file is opened, so both come from the same path.
            var hash = MD5Hash.GetMD5Hash(fileName);
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var bytes = new byte[stream.Length];
                var length = (int)stream.Length;
                var total = 0;
                // Stream.Read may return fewer bytes than asked, so the loop moves the offset
                // forward and shrinks the remaining count until the file is in memory. For a
                // 10000-byte file whose first read returns 4096, the loop has total = 4096 and
                // length = 5904 before the next read. A zero return ends the loop at once.
                while (length > 0)
                {
                    var count = stream.Read(bytes, total, length);
                    if (count == 0) break;
                    total += count;
                    length -= count;
                }
                var binaryData = new base64Binary { Value = bytes, contentType = Contenttype };
                return SendDocument(binaryData, fileName, hash);
            }

        }

        /// <summary>
        /// Reads the file and computes its hash exactly as SendDocument(string) does, but submits
        /// it under a fixed file name instead of the given one.
        /// </summary>
        public documentReturnType SendDocumentWithInvalidHash(string fileName)
        {
            var hash = MD5Hash.GetMD5Hash(fileName);
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var bytes = new byte[stream.Length];
                var length = (int)stream.Length;
                var total = 0;
                while (length > 0)
                {
                    var count = stream.Read(bytes, total, length);
                    if (count == 0) break;
                    total += count;
                    length -= count;
                }
                var binaryData = new base64Binary { Value = bytes, contentType = Contenttype };
                return SendDocument(binaryData, "netsistest.zip", hash);
            }
        }

        public override documentReturnType SendDocument(base64Binary binaryData, string fileName, string hash)
        {
            // Path.GetFileName strips the directory, so a path such as C:\out\inv.zip is sent as
            // inv.zip.
            var doc = new documentType { binaryData = binaryData, fileName = Path.GetFileName(fileName), hash = hash };

            return _fClient.sendDocument(doc);
        }

        public override getAppRespResponseType GetApplicationResponse(string instanceIdentifier)
        {
            var request = new getAppRespRequestType { instanceIdentifier = instanceIdentifier };

            return _fClient.getApplicationResponse(request);
        }

        /// <summary>
        /// Fetches the service's application response for the instance identifier, unwraps the
        /// StandardBusinessDocument envelope, and reads code and description from the
        /// ApplicationResponse inside it.
        /// </summary>
        public override void GetApplicationResponseEnvelope(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
        {
            // Reset first, so an envelope that is not an application response returns with an
            // empty code; responseDesc keeps its incoming value in that case.
            responseCode = "";

            var envelope = (StandardBusinessDocument)
                Serialization.DeSerializeObject(GetApplicationResponse(instanceIdentifier).applicationResponse,
                    typeof(StandardBusinessDocument));

            // Only the envelope's first element is checked; any other element type ends the method
            // here.
            if (envelope.Package.Elements[0].ElementType.GetXmlEnumFromString<ElementType>() != ElementType.etApplicationResponse) return;

            // The response document is the first XML node inside that element's list, deserialized
            // from its outer XML.
            var applicationResponseType = (ApplicationResponseType)
                Serialization.DeSerializeObject(envelope.Package.Elements[0].ElementList.Any[0].OuterXml,
                    typeof(ApplicationResponseType));

            responseCode = applicationResponseType.GetResponseCode();
            responseDesc = applicationResponseType.GetResponseDesc();
        }

        /// <summary>
        /// No-op: authentication travels with each request through the Windows transport
        /// credentials set in the constructor.
        /// </summary>
        public override void Login()
        {
        }

        public override void Logout()
        {
        }

        public override void SendIntegratorApplicationResponse(string fileName)
        {
        }

        /// <summary>
        /// The alias is not passed on; the invoice goes out through the plain document send.
        /// </summary>
        public override documentReturnType SendInvoice(string fileName, string alias)
        {
            return SendDocument(fileName);
        }

        public override documentReturnType SendInvoice(base64Binary binaryData, string fileName, string hash, string alias)
        {
            return SendDocument(binaryData, fileName, hash);
        }

        // GİB'in e-Fatura portu yalnızca belge gönderir ve uygulama yanıtı verir; entegratör işlemleri yoktur.

        public override void GetApplicationResponseDespatch(string instanceIdentifier, int inckeyno, bool downloadEnvelopes, ref string responseCode, ref string responseDesc)
        {
            // This and the members below it throw for this service, so despatch, e-müstahsil,
            // e-archive, list and status calls made through this class fail at run time.
            throw new NotImplementedException();
        }

        public override void GetApplicationResponseDespatchByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse)
        {
            throw new NotImplementedException();
        }

        public override void GetApplicationResponseInvoiceByList(List<EnvelopeParams> envelopeParams, bool downloadEnvelopesDevir, bool onlyResponse)
        {
            throw new NotImplementedException();
        }

        public override documentReturnType SendDespatch(string fileName, string alias, bool sealUsage, bool receipt)
        {
            throw new NotImplementedException();
        }

        public override documentReturnType SendDespatchEnvelope(string fileName, bool receipt)
        {
            throw new NotImplementedException();
        }

        public override int SendEMustahsilDocument(string fileName, byte[] bytes)
        {
            throw new NotImplementedException();
        }

        public override int SendEMustahsilCancelDocument(string fileName, string UUID, string elementID, byte[] bytes)
        {
            throw new NotImplementedException();
        }

        public override void GetMustahsilStatus(string uuID, out int responseCode, out string responseDesc)
        {
            throw new NotImplementedException();
        }

        public override void GetDocumentList(DateTime startDate, DateTime endDate, int dateBy, int userId)
        {
            throw new NotImplementedException();
        }

        public override void GetIVDDocumentList(DateTime beginDate, DateTime endDate, int branch)
        {
            throw new NotImplementedException();
        }

        // GİB delivers received envelopes to the company's web service: there is nothing to download.
        public override void GetDownloadDocuments(int BelgeTip)
        {
        }

        public override bool RetractCanceledEArchiveBase(string fileName, byte[] bytes, string UUID)
        {
            throw new NotImplementedException();
        }

        public override bool ObjectionToEArchive(string gibFatirsNo, string UUID, string objectionMethod, string description)
        {
            throw new NotImplementedException();
        }

        public override bool RetractCanceledEMustBase(string fileName, byte[] bytes, string UUID, string elementID)
        {
            throw new NotImplementedException();
        }

        public override long SendEArchiveDocument(string fileName, byte[] bytes)
        {
            throw new NotImplementedException();
        }

        public override long SendGIBEArchiveDocument(string fileName, byte[] bytes, string TFACode)
        {
            throw new NotImplementedException();
        }

        public override long CancelGIBEArchiveDocument(string UUID, string description)
        {
            throw new NotImplementedException();
        }

        public override void GetCancelGIBEArchiveStatus(string UUID, out int responseCode, out string responseDesc)
        {
            throw new NotImplementedException();
        }

        public override void Get2FACode(out int responseCode, out string responseDesc)
        {
            throw new NotImplementedException();
        }

        public override void GetDocumentStatus(long id, string uuid, out string envelopeId, out int responseCode, out string responseDesc)
        {
            throw new NotImplementedException();
        }

        public override void GetGIBDocumentStatus(string uuid, out int responseCode, out string responseDesc, out string GIBDocNo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disposing the WCF client closes its channel; the instance cannot send afterwards.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)_fClient)?.Dispose();
        }
    }
}
