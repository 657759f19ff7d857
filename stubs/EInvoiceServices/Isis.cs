// The Isis integrator's ERP service (PostBoxService), over the Store.
using System.ServiceModel;
using EFatura.EFaturaIsisService;

namespace EInvoiceServices
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class IsisPostBox : PostBoxService
    {
        readonly Store _store;
        public IsisPostBox(Store store) { _store = store; }

        public bool Login(out string sessionID, LoginType login)
        {
            sessionID = _store.Login(login.userName, login.passWord);
            return true;
        }

        public void Logout(string sessionID) => _store.Logout(sessionID);

        public bool sendEnvelope(DocumentType envelope, string sessionID) =>
            _store.Send(sessionID, "envelope", envelope.fileName, envelope.binaryData).Status == Store.Completed;

        public bool sendInvoice(DocumentType invoice, string alias, string sessionID) =>
            _store.Send(sessionID, "invoice", invoice.fileName, invoice.binaryData, alias).Status == Store.Completed;

        public bool sendApplicationResponse(DocumentType appResp, string alias, string sessionID) =>
            _store.Send(sessionID, "appresp", appResp.fileName, appResp.binaryData, alias).Status == Store.Completed;

        public bool receiveDocument(out DocumentType1 document, string sessionID)
        {
            var doc = _store.Receive(sessionID, "envelope", "invoice", "appresp");
            document = doc == null ? null : new DocumentType1
            {
                binaryData = new base64BinaryData { contentType = "application/zip", Value = doc.Data }, fileName = doc.FileName, hash = ""
            };
            return doc != null;
        }

        public int receiveDone(string fileID, string sessionID) => _store.ReceiveDone(sessionID, fileID);

        // Isis answers the system response alone, not in an envelope.
        public bool getApplicationResponse(out DocumentType document, string envelopeID, string sessionID)
        {
            var doc = _store.Find(sessionID, envelopeID);
            document = doc == null ? null : new DocumentType { binaryData = _store.SystemResponse(doc, false), fileName = doc.FileName, hash = "" };
            return doc != null;
        }

        public int getDocumentStatus(out int responseCode, out string responseDesc, out string envelopeId, int docType, string uuid, string sessionID)
        {
            var doc = _store.Find(sessionID, uuid);
            responseCode = doc?.Status ?? -1;
            responseDesc = doc == null ? $"{uuid} bulunamadı" : _store.Describe(doc.Status);
            envelopeId = doc?.EnvelopeId ?? "";
            return doc == null ? 0 : 1;
        }
    }
}
