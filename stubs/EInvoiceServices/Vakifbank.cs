// The Vakıfbank integrator's PostBoxService (invoices only, no envelopes), over the Store.
using System.ServiceModel;
using EFatura.EFaturaVakifBankService;

namespace EInvoiceServices
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class VakifbankPostBox : PostBoxService
    {
        readonly Store _store;
        public VakifbankPostBox(Store store) { _store = store; }

        public bool Login(out string sessionID, LoginType login)
        {
            sessionID = _store.Login(login.userName, login.password);
            return true;
        }

        public void Logout(string sessionID) => _store.Logout(sessionID);

        public bool sendInvoice(DocumentType invoice, string alias, string sessionID) =>
            _store.Send(sessionID, "invoice", invoice.fileName, invoice.binaryData, alias).Status == Store.Completed;

        public bool sendApplicationResponse(DocumentType appResp, string alias, string sessionID) =>
            _store.Send(sessionID, "appresp", appResp.fileName, appResp.binaryData, alias).Status == Store.Completed;

        // No document left: no document, as the client reads it.
        public bool receiveDocument(out DocumentType document, string sessionID)
        {
            var doc = _store.Receive(sessionID, "envelope", "invoice", "appresp");
            document = doc == null ? null : new DocumentType { binaryData = doc.Data, fileName = doc.FileName, hash = "", currentDate = doc.Date.ToString("s") };
            return doc != null;
        }

        public int receiveDone(string fileID, string sessionID) => _store.ReceiveDone(sessionID, fileID);

        public int getDocumentStatus(out int responseCode, out string responseDesc, out string envelopeId, int docType, string uuid, string sessionID)
        {
            var doc = _store.Find(sessionID, uuid, docType == 3 ? "appresp" : "invoice");
            responseCode = doc?.Status ?? -1;
            responseDesc = doc == null ? $"{uuid} bulunamadı" : _store.Describe(doc.Status);
            envelopeId = doc?.EnvelopeId ?? "";
            return doc == null ? 0 : 1;
        }
    }
}
