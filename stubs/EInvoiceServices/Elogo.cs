// The e-Logo integrator's PostBoxService (e-Fatura, e-İrsaliye, e-Arşiv, e-Müstahsil and GİB's user list)
// and its download of signed e-Arşiv documents, over the Store.
using System;
using System.Linq;
using System.ServiceModel;
using EFatura.EFaturaLogoService;
using Dorlevel.EFatura.DataObjects;
using ListedUser = Dorlevel.EFatura.DataObjects.User;

namespace EInvoiceServices
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ElogoPostBox : PostBoxService
    {
        readonly Store _store;
        public ElogoPostBox(Store store) { _store = store; }

        static DocumentType Wrap(Doc doc, byte[] data = null) => new DocumentType
        {
            binaryData = new base64BinaryData { contentType = "application/zip", Value = data ?? doc.Data },
            fileName = doc.FileName, hash = "", currentDate = doc.Date
        };

        static eFaturaWebServiceResultType Result(int code, string message = "", params string[] output) =>
            new eFaturaWebServiceResultType { resultCode = code, resultMsg = message, outputList = output, errorCode = code < 0 ? -1 : 0 };

        static string Param(string[] paramList, string name) =>
            paramList?.FirstOrDefault(p => p != null && p.StartsWith(name + "="))?.Substring(name.Length + 1);

        public bool Login(out string sessionID, LoginType login)
        {
            sessionID = _store.Login(login.userName, login.passWord);
            return true;
        }

        public void Logout(string sessionID) => _store.Logout(sessionID);

        public bool sendEnvelope(DocumentType envelope, string sessionID) =>
            _store.Send(sessionID, "envelope", envelope.fileName, envelope.binaryData.Value).Status == Store.Completed;

        public bool sendInvoice(DocumentType invoice, string alias, string sessionID) =>
            _store.Send(sessionID, "invoice", invoice.fileName, invoice.binaryData.Value, alias).Status == Store.Completed;

        public bool sendApplicationResponse(DocumentType appResp, string alias, string sessionID) =>
            _store.Send(sessionID, "appresp", appResp.fileName, appResp.binaryData.Value, alias).Status == Store.Completed;

        public long sendEArchiveDocument(DocumentType document, EArchiveDocumentTypes docType, bool isSigned, string sessionID, string param)
        {
            // The one sent before, looked up before this copy is stored.
            var xml = Store.Read(document.binaryData.Value);
            var uuid = xml?.Descendants(Store.Cbc + "UUID").FirstOrDefault()?.Value;
            var earlier = uuid == null ? null : _store.Find(sessionID, uuid, "earchive");
            var doc = _store.Report(sessionID, "earchive", document.fileName, document.binaryData.Value);
            // An invoice sent again with its faturaIptal reference set to 1 cancels the one sent before.
            var cancel = xml?.Descendants(Store.Cac + "AdditionalDocumentReference")
                .FirstOrDefault(r => (string)r.Element(Store.Cbc + "ID") == "faturaIptal")?.Element(Store.Cbc + "DocumentType")?.Value == "1";
            if (cancel && earlier != null)
                earlier.Status = doc.Status = Store.Cancelled;
            return doc.Id;
        }

        public bool receiveDocument(out DocumentType document, string sessionID)
        {
            var doc = _store.Receive(sessionID, "envelope", "invoice", "appresp");
            document = doc == null ? null : Wrap(doc);
            return doc != null;
        }

        public int receiveDone(string fileID, string sessionID) => _store.ReceiveDone(sessionID, fileID);

        public bool getApplicationResponse(out DocumentType document, string envelopeID, string sessionID)
        {
            var doc = _store.Find(sessionID, envelopeID);
            document = doc == null ? null : Wrap(doc, _store.SystemResponse(doc, true));
            return doc != null;
        }

        public bool getInvoiceStatus(out InvoiceStatus status, out string statusDescription, out string envelopeId, string uuid, string sessionID)
        {
            var doc = _store.Find(sessionID, uuid, "invoice") ?? throw new FaultException($"{uuid} bulunamadı");
            status = InvoiceStatus.RAW;
            statusDescription = _store.Describe(doc.Status);
            envelopeId = doc.EnvelopeId;
            return true;
        }

        public bool getAppRespStatus(out AppRespStatus status, out string statusDescription, out string envelopeId, string uuid, string sessionID)
        {
            var doc = _store.Find(sessionID, uuid, "appresp") ?? throw new FaultException($"{uuid} bulunamadı");
            status = AppRespStatus.RAW;
            statusDescription = _store.Describe(doc.Status);
            envelopeId = doc.EnvelopeId;
            return true;
        }

        public int getDocumentStatus(out int responseCode, out string responseDesc, out string envelopeId, int docType, string uuid, long relRef, string sessionID)
        {
            var doc = _store.Find(sessionID, uuid) ?? _store.Find(sessionID, relRef.ToString());
            responseCode = doc?.Status ?? -1;
            responseDesc = doc == null ? $"{uuid} bulunamadı" : _store.Describe(doc.Status);
            envelopeId = doc?.EnvelopeId ?? "";
            return doc == null ? 0 : 1;
        }

        public DocumentType getEnvelope(string envelopeID, string sessionID)
        {
            var doc = _store.Find(sessionID, envelopeID);
            return doc == null ? null : Wrap(doc);
        }

        // GİB's list of e-invoice users: every user of this integrator with its aliases.
        public DocumentType getUserListNew(LoginType login, UserListType listType)
        {
            _store.Check(login.userName, login.passWord);
            var list = new UserList
            {
                Users = _store.Users.Select(u => new ListedUser
                {
                    Identifier = u.Identifier, Title = u.Title, Type = "Ozel", FirstCreationTime = "2020-01-01T00:00:00",
                    Documents = new Documents
                    {
                        DocumentList = new[] { "Invoice", "DespatchAdvice" }.Select(t => new UserDocument
                        {
                            Type = t, Aliases = u.Aliases.Select(a => new Alias { Name = a, CreationTime = "2020-01-01T00:00:00" }).ToList()
                        }).ToList()
                    }
                }).ToArray()
            };
            var writer = new System.IO.StringWriter();
            new System.Xml.Serialization.XmlSerializer(typeof(UserList)).Serialize(writer, list);
            var data = Store.Zip("userlist.xml", System.Xml.Linq.XElement.Parse(writer.ToString()));
            return new DocumentType { binaryData = new base64BinaryData { contentType = "application/zip", Value = data }, fileName = "userlist.zip" };
        }

        // The document kinds of SendDocument, by its DOCUMENTTYPE parameter.
        public eFaturaWebServiceResultType SendDocument(out long id, string sessionID, string[] paramList, DocumentType document)
        {
            id = 0;
            var uuid = Param(paramList, "UUID");
            switch (Param(paramList, "DOCUMENTTYPE"))
            {
                case "EARCHIVETYPE2":
                    id = _store.Report(sessionID, "earchive2", document.fileName, document.binaryData.Value).Id;
                    return Result(1);
                case "PRODUCERRECEIPT":
                    id = _store.Report(sessionID, "producer", document.fileName, document.binaryData.Value).Id;
                    return Result(1);
                case "CANCELEARCHIVETYPE2":
                    return _store.SetState(sessionID, uuid, "earchive2", Store.Cancelled) ? Result(0) : Result(-1, $"{uuid} bulunamadı");
                case "OBJECTIONEARCHIVEINVOICE":
                    return _store.SetState(sessionID, uuid, null, Store.Objected) ? Result(1) : Result(-1, $"{uuid} bulunamadı");
                case "RETRACTCANCELEARCHIVE":
                    return _store.SetState(sessionID, uuid, null, Store.Approved) ? Result(1) : Result(-1, $"{uuid} bulunamadı");
                case "CANCELPRODUCERRECEIPT":
                    return _store.SetState(sessionID, uuid, "producer", Store.Cancelled) ? Result(1) : Result(-1, $"{uuid} bulunamadı");
                case "RETRACTCANCELEPRECEIPT":
                    return _store.SetState(sessionID, uuid, "producer", Store.Approved) ? Result(1) : Result(-1, $"{uuid} bulunamadı");
                default:
                    _store.Session(sessionID);
                    return Result(-1, "Desteklenmeyen belge tipi");
            }
        }

        public eFaturaWebServiceResultType GetDocument(out ElementType document, string sessionID, string[] paramList)
        {
            document = null;
            var doc = _store.Receive(sessionID, "despatch");
            if (doc == null)
                return Result(0, "Alınacak belge yok");
            document = new ElementType { binaryData = new base64BinaryData { contentType = "application/zip", Value = doc.Data }, fileName = doc.FileName, currentDate = doc.Date, hash = "" };
            return Result(1);
        }

        public eFaturaWebServiceResultType GetDocumentDone(string sessionID, string uuid, string[] paramList) =>
            Result(_store.ReceiveDone(sessionID, uuid));

        public eFaturaWebServiceResultType MarkAsUnreceived(string sessionID, string uuid, string[] paramList)
        {
            var code = _store.MarkAsUnreceived(sessionID, uuid);
            return Result(code, code < 0 ? $"{uuid} bulunamadı" : "");
        }

        public eFaturaWebServiceResultType GetDocumentStatus1(string sessionID, string uuid, string[] paramList, out DocumentStatusType status)
        {
            var doc = _store.Find(sessionID, uuid, Param(paramList, "DOCUMENTTYPE") == "PRODUCERRECEIPT" ? "producer" : "earchive2");
            status = new DocumentStatusType
            {
                code = doc?.Status ?? -1,
                description = doc == null ? $"{uuid} bulunamadı" : _store.Describe(doc.Status),
                statusDetail = doc == null ? new string[0] : new[] { "ElementId=" + doc.ElementId }
            };
            return Result(doc == null ? -1 : 1, status.description);
        }

        public eFaturaWebServiceResultType GetDocumentData1(string sessionID, string uuid, string[] paramList, out DocumentType document)
        {
            var doc = _store.Find(sessionID, uuid, "producer");
            document = doc == null ? null : Wrap(doc);
            return doc == null ? Result(-1, $"{uuid} bulunamadı") : Result(1);
        }

        public eFaturaWebServiceResultType GetDocumentList(out Document[] documents, string sessionID, string[] paramList)
        {
            var kind = Param(paramList, "DOCUMENTTYPE") == "EINVOICE" ? "invoice" : "earchive";
            documents = _store.List(sessionID, kind, DateTime.Parse(Param(paramList, "BEGINDATE")), DateTime.Parse(Param(paramList, "ENDDATE")))
                .Select(d => new Document { documentUuid = d.Uuid, docInfo = new[] { "ENVELOPEID=" + d.EnvelopeId, "STATUS=" + d.Status }, documentJSon = "{}" })
                .ToArray();
            return Result(1);
        }

        public eFaturaWebServiceResultType Get5K30KCancelObjectionStatus(string sessionID, string uuid)
        {
            var doc = _store.Find(sessionID, uuid, "earchive2");
            return doc == null ? Result(-1, $"{uuid} bulunamadı")
                : Result(0, "", "Code=" + doc.Status, "Description=" + _store.Describe(doc.Status));
        }

        public eFaturaWebServiceResultType Get2FACode(string sessionID, string param)
        {
            var user = _store.Session(sessionID);
            return Result(1, $"Doğrulama kodu {user.UserName} kullanıcısının telefonuna gönderildi");
        }

        // GİB's registered users for each VKN/TCKN, with their invoice and despatch aliases.
        public void CheckGibUser(out GibUserType[] users, string sessionID, string[] vknTcknList)
        {
            users = vknTcknList.Select(vkn =>
            {
                var found = _store.Users.Where(u => u.Identifier == vkn).ToList();
                Func<GibUserAliasType[]> aliases = () => found.SelectMany(u => u.Aliases.Select(a => new GibUserAliasType
                {
                    Alias = a, Identifier = u.Identifier, Title = u.Title, Type = "Ozel", FirstCreationTime = new DateTime(2020, 1, 1)
                })).ToArray();
                return new GibUserType { InvoicePkList = aliases(), DespatchAdvicePkList = aliases() };
            }).ToArray();
        }
    }
}
