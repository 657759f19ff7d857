// The Welveto integrator's DorlevelClientInterfaceService: the operations that WelvetoService calls, over the Store.
using System.ServiceModel;
using EFatura.EFaturaWelvetoService;

namespace EInvoiceServices
{
    [ServiceContract(Name = "IDorlevelClientInterfaceService")]
    public interface IDorlevelClientInterfaceService
    {
        [OperationContract] bool Login(out bool LoginResultSpecified, out string sessionID, LoginType login1);
        [OperationContract] void Logout(string sessionID);
        [OperationContract] bool sendEnvelope(out bool sendEnvelopeResultSpecified, DocumentType envelope, string sessionID);
        [OperationContract] bool sendInvoice(out bool sendInvoiceResultSpecified, DocumentType invoice, string alias, string sessionID);
        [OperationContract] bool sendApplicationResponse(out bool sendApplicationResponseResultSpecified, DocumentType appResp, string alias, string sessionID);
        [OperationContract] int sendEArchiveDocument(out bool sendEArchiveDocumentResultSpecified, DocumentType document, EArchiveDocumentTypes docType, bool docTypeSpecified, bool isSigned, bool isSignedSpecified, string sessionID);
        [OperationContract] bool receiveDocument(out bool receiveDocumentResultSpecified, out DocumentType document, string sessionID);
        [OperationContract] int receiveDone(out bool receiveDoneResultSpecified, string fileID, string sessionID);
        [OperationContract] bool getApplicationResponse(out bool getApplicationResponseResultSpecified, out DocumentType document, string envelopeID, string sessionID);
        [OperationContract] int getDocumentStatus(out bool respStatusSpecified, out int responseCode, out bool responseCodeSpecified, out string responseDesc, out string envelopeId, int docType, bool docTypeSpecified, string uuid, int relRef, bool relRefSpecified, string sessionID);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WelvetoService : IDorlevelClientInterfaceService
    {
        readonly Store _store;
        public WelvetoService(Store store) { _store = store; }

        static DocumentType Wrap(Doc doc, byte[] data = null) => new DocumentType
        {
            binaryDataField = new base64BinaryData { contentTypeField = "application/zip", valueField = data ?? doc.Data },
            fileNameField = doc.FileName, hashField = "", currentDateField = doc.Date
        };

        public bool Login(out bool LoginResultSpecified, out string sessionID, LoginType login1)
        {
            sessionID = _store.Login(login1.userNameField, login1.passWordField);
            return LoginResultSpecified = true;
        }

        public void Logout(string sessionID) => _store.Logout(sessionID);

        public bool sendEnvelope(out bool sendEnvelopeResultSpecified, DocumentType envelope, string sessionID)
        {
            sendEnvelopeResultSpecified = true;
            return _store.Send(sessionID, "envelope", envelope.fileNameField, envelope.binaryDataField.valueField).Status == Store.Completed;
        }

        public bool sendInvoice(out bool sendInvoiceResultSpecified, DocumentType invoice, string alias, string sessionID)
        {
            sendInvoiceResultSpecified = true;
            return _store.Send(sessionID, "invoice", invoice.fileNameField, invoice.binaryDataField.valueField, alias).Status == Store.Completed;
        }

        public bool sendApplicationResponse(out bool sendApplicationResponseResultSpecified, DocumentType appResp, string alias, string sessionID)
        {
            sendApplicationResponseResultSpecified = true;
            return _store.Send(sessionID, "appresp", appResp.fileNameField, appResp.binaryDataField.valueField, alias).Status == Store.Completed;
        }

        public int sendEArchiveDocument(out bool sendEArchiveDocumentResultSpecified, DocumentType document, EArchiveDocumentTypes docType, bool docTypeSpecified, bool isSigned, bool isSignedSpecified, string sessionID)
        {
            sendEArchiveDocumentResultSpecified = true;
            return (int)_store.Report(sessionID, "earchive", document.fileNameField, document.binaryDataField.valueField).Id;
        }

        public bool receiveDocument(out bool receiveDocumentResultSpecified, out DocumentType document, string sessionID)
        {
            var doc = _store.Receive(sessionID, "envelope", "invoice", "appresp");
            document = doc == null ? null : Wrap(doc);
            receiveDocumentResultSpecified = true;
            return doc != null;
        }

        public int receiveDone(out bool receiveDoneResultSpecified, string fileID, string sessionID)
        {
            receiveDoneResultSpecified = true;
            return _store.ReceiveDone(sessionID, fileID);
        }

        public bool getApplicationResponse(out bool getApplicationResponseResultSpecified, out DocumentType document, string envelopeID, string sessionID)
        {
            var doc = _store.Find(sessionID, envelopeID);
            document = doc == null ? null : Wrap(doc, _store.SystemResponse(doc, true));
            getApplicationResponseResultSpecified = true;
            return doc != null;
        }

        public int getDocumentStatus(out bool respStatusSpecified, out int responseCode, out bool responseCodeSpecified, out string responseDesc, out string envelopeId, int docType, bool docTypeSpecified, string uuid, int relRef, bool relRefSpecified, string sessionID)
        {
            var doc = _store.Find(sessionID, uuid) ?? _store.Find(sessionID, relRef.ToString());
            respStatusSpecified = responseCodeSpecified = true;
            responseCode = doc?.Status ?? -1;
            responseDesc = doc == null ? $"{uuid} bulunamadı" : _store.Describe(doc.Status);
            envelopeId = doc?.EnvelopeId ?? "";
            return doc == null ? 0 : 1;
        }
    }
}
