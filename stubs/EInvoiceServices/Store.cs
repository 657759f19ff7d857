// What the integrators' stand-in holds (see Program.cs): its users and their sessions, and every document
// they send. A document sent to another of its users waits in that user's box until it is received and
// marked done; the sender asks its state and its system response; cancel, objection and retraction change it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;

namespace EInvoiceServices
{
    public class User
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Identifier { get; set; }
        public string Title { get; set; }
        public string[] Aliases { get; set; }
    }

    public class Doc
    {
        public long Id;
        public string Kind, Sender, Receiver, FileName, Uuid, EnvelopeId, ReferenceId, ElementId, Description;
        public byte[] Data;
        public int Status;
        public bool Done;
        public DateTime Date = DateTime.Now;
    }

    public class Store
    {
        public static readonly XNamespace Sh = "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader";
        public static readonly XNamespace Ef = "http://www.efatura.gov.tr/package-namespace";
        public static readonly XNamespace Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        public static readonly XNamespace Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
        public static readonly XNamespace Ar = "urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2";

        // The states a document takes here, with the descriptions the integrators give them.
        public const int Completed = 1300, Approved = 40, Cancelled = 60, Objected = 70, BadZip = 1130, BadXml = 1140;
        static readonly Dictionary<int, string> Descriptions = new Dictionary<int, string>
        {
            [Completed] = "BASARIYLA TAMAMLANDI", [Approved] = "ONAYLANDI", [Cancelled] = "IPTAL EDILDI",
            [Objected] = "ITIRAZ EDILDI", [BadZip] = "ZIP ACILAMADI", [BadXml] = "DOKUMAN AYRISTIRILAMADI"
        };

        readonly List<User> _users;
        readonly Dictionary<string, User> _sessions = new Dictionary<string, User>();
        readonly List<Doc> _docs = new List<Doc>();
        long _lastId, _lastElementId;

        public Store(IEnumerable<User> users) { _users = users.ToList(); }

        public IEnumerable<User> Users => _users;

        public string Login(string userName, string password)
        {
            var user = _users.FirstOrDefault(u => u.UserName == userName && u.Password == password);
            if (user == null)
                throw new FaultException(new FaultReason("Kullanıcı adı veya şifre hatalı"), new FaultCode("LoginFailed"));
            var session = Guid.NewGuid().ToString("N");
            lock (_sessions) _sessions[session] = user;
            return session;
        }

        public User Check(string userName, string password) =>
            _users.FirstOrDefault(u => u.UserName == userName && u.Password == password)
            ?? throw new FaultException(new FaultReason("Kullanıcı adı veya şifre hatalı"), new FaultCode("LoginFailed"));

        public void Logout(string session) { lock (_sessions) _sessions.Remove(session ?? ""); }

        public User Session(string session)
        {
            lock (_sessions)
                if (session != null && _sessions.TryGetValue(session, out var user))
                    return user;
            throw new FaultException(new FaultReason("Oturum bulunamadı, tekrar giriş yapınız"), new FaultCode("LoginExpired"));
        }

        // Keeps a document that a user sends; one for another user of this integrator goes to that user's box,
        // unless it is only reported to GİB (deliver false).
        public Doc Send(string session, string kind, string fileName, byte[] data, string alias = null, bool deliver = true)
        {
            var sender = Session(session);
            var doc = new Doc { Kind = kind, Sender = sender.UserName, FileName = fileName, Data = data, Status = Completed };
            var xml = Read(data);
            if (xml == null)
                doc.Status = data == null || data.Length == 0 ? BadXml : BadZip;
            else
            {
                var root = xml.Root;
                var header = root.Element(Sh + "StandardBusinessDocumentHeader");
                var element = header == null ? root : root.Descendants("ElementList").Elements().FirstOrDefault();
                doc.EnvelopeId = header?.Element(Sh + "DocumentIdentification")?.Element(Sh + "InstanceIdentifier")?.Value ?? Guid.NewGuid().ToString().ToUpperInvariant();
                doc.Uuid = element?.Element(Cbc + "UUID")?.Value;
                doc.ReferenceId = element?.Descendants(Cac + "DocumentReference").FirstOrDefault()?.Element(Cbc + "ID")?.Value;
                alias = alias ?? header?.Element(Sh + "Receiver")?.Element(Sh + "Identifier")?.Value;
                var vkn = element?.Element(Cac + "AccountingCustomerParty")?.Descendants(Cbc + "ID").FirstOrDefault()?.Value
                          ?? element?.Element(Cac + "ReceiverParty")?.Descendants(Cbc + "ID").FirstOrDefault()?.Value;
                var receiver = deliver ? _users.FirstOrDefault(u => u != sender && (u.Aliases.Contains(alias) || u.Identifier == alias || u.Identifier == vkn)) : null;
                doc.Receiver = receiver?.UserName;
                if (header == null && receiver != null)
                    doc.Data = Zip(doc.EnvelopeId + ".xml", Envelope(kind == "appresp" ? "POSTBOXENVELOPE" : "SENDERENVELOPE",
                        kind == "appresp" ? "APPLICATIONRESPONSE" : "INVOICE", root, sender.Aliases[0], alias ?? receiver.Aliases[0], doc.EnvelopeId));
            }
            lock (_docs)
            {
                doc.Id = ++_lastId;
                _docs.Add(doc);
            }
            return doc;
        }

        // A document for the GİB portal (e-Arşiv, e-Müstahsil): approved at once, with GİB's number.
        public Doc Report(string session, string kind, string fileName, byte[] data)
        {
            var doc = Send(session, kind, fileName, data, deliver: false);
            if (doc.Status == Completed)
            {
                doc.Status = Approved;
                doc.ElementId = $"GIB{DateTime.Now.Year}{++_lastElementId:D9}";
            }
            return doc;
        }

        public Doc Find(string session, string id, string kind = null)
        {
            var user = Session(session);
            lock (_docs)
                return _docs.LastOrDefault(d => (d.Sender == user.UserName || d.Receiver == user.UserName) && (kind == null || d.Kind == kind)
                                               && (d.Uuid == id || d.EnvelopeId == id || d.Id.ToString() == id));
        }

        // Changes the state of a document the session's user sent; false when there is none.
        public bool SetState(string session, string uuid, string kind, int status)
        {
            var doc = Find(session, uuid, kind);
            if (doc == null)
                return false;
            doc.Status = status;
            return true;
        }

        public string Describe(int status) => Descriptions.TryGetValue(status, out var text) ? text : "";

        public Doc Receive(string session, params string[] kinds)
        {
            var user = Session(session);
            lock (_docs)
                return _docs.FirstOrDefault(d => d.Receiver == user.UserName && !d.Done && kinds.Contains(d.Kind));
        }

        public int ReceiveDone(string session, string fileName)
        {
            var user = Session(session);
            lock (_docs)
            {
                var doc = _docs.FirstOrDefault(d => d.Receiver == user.UserName && !d.Done && (d.FileName == fileName || d.EnvelopeId == fileName || d.Uuid == fileName));
                if (doc == null)
                    return 0;
                doc.Done = true;
                return 1;
            }
        }

        public int MarkAsUnreceived(string session, string envelopeId)
        {
            var user = Session(session);
            lock (_docs)
            {
                var doc = _docs.FirstOrDefault(d => d.Receiver == user.UserName && d.EnvelopeId == envelopeId);
                if (doc == null)
                    return -1;
                doc.Done = false;
                return 1;
            }
        }

        public List<Doc> List(string session, string kind, DateTime begin, DateTime end)
        {
            var user = Session(session);
            lock (_docs)
                return _docs.Where(d => (d.Sender == user.UserName || d.Receiver == user.UserName) && d.Kind == kind
                                        && d.Date.Date >= begin.Date && d.Date.Date <= end.Date).ToList();
        }

        // The system response for a sent document: its state, as an ApplicationResponse, in an envelope or alone.
        public byte[] SystemResponse(Doc doc, bool envelope)
        {
            var now = DateTime.Now;
            Func<XElement> response = () => new XElement(Cac + "Response", new XElement(Cbc + "ReferenceID", doc.EnvelopeId),
                new XElement(Cbc + "ResponseCode", doc.Status), new XElement(Cbc + "Description", Describe(doc.Status)));
            var answer = new XElement(Ar + "ApplicationResponse",
                new XAttribute(XNamespace.Xmlns + "cac", Cac), new XAttribute(XNamespace.Xmlns + "cbc", Cbc),
                new XElement(Cbc + "UBLVersionID", "2.1"), new XElement(Cbc + "CustomizationID", "TR1.2"),
                new XElement(Cbc + "ProfileID", "TEMELFATURA"), new XElement(Cbc + "ID", Guid.NewGuid().ToString().ToUpperInvariant()),
                new XElement(Cbc + "UUID", Guid.NewGuid().ToString().ToUpperInvariant()),
                new XElement(Cbc + "IssueDate", now.ToString("yyyy-MM-dd")), new XElement(Cbc + "IssueTime", now.ToString("HH:mm:ss")),
                new XElement(Cac + "DocumentResponse", response(),
                    new XElement(Cac + "DocumentReference", new XElement(Cbc + "ID", doc.EnvelopeId), new XElement(Cbc + "IssueDate", now.ToString("yyyy-MM-dd"))),
                    new XElement(Cac + "LineResponse", new XElement(Cac + "LineReference", new XElement(Cbc + "LineID", "NA")), response())));
            var id = Guid.NewGuid().ToString().ToUpperInvariant();
            var sender = _users.First(u => u.UserName == doc.Sender).Aliases[0];
            return Zip(id + ".xml", envelope ? Envelope("SYSTEMENVELOPE", "APPLICATIONRESPONSE", answer, "urn:mail:defaultgb@integrator.example", sender, id) : answer);
        }

        public XElement Envelope(string type, string elementType, XElement element, string sender, string receiver, string id) =>
            new XElement(Sh + "StandardBusinessDocument",
                new XAttribute(XNamespace.Xmlns + "sh", Sh), new XAttribute(XNamespace.Xmlns + "ef", Ef),
                new XElement(Sh + "StandardBusinessDocumentHeader", new XElement(Sh + "HeaderVersion", "1.0"),
                    Party("Sender", sender), Party("Receiver", receiver),
                    new XElement(Sh + "DocumentIdentification", new XElement(Sh + "Standard", "UBL-TR"), new XElement(Sh + "TypeVersion", "1.2"),
                        new XElement(Sh + "InstanceIdentifier", id), new XElement(Sh + "Type", type),
                        new XElement(Sh + "CreationDateAndTime", DateTime.Now.ToString("s")))),
                new XElement(Ef + "Package", new XElement("Elements", new XElement("ElementType", elementType),
                    new XElement("ElementCount", 1), new XElement("ElementList", element))));

        // A party of the envelope: its alias and, for a user of this integrator, its title and VKN/TCKN as GİB gives them.
        XElement Party(string name, string alias)
        {
            var user = _users.FirstOrDefault(u => u.Aliases.Contains(alias) || u.Identifier == alias);
            return new XElement(Sh + name, new XElement(Sh + "Identifier", alias), user == null ? null : new[]
            {
                new XElement(Sh + "ContactInformation", new XElement(Sh + "Contact", user.Title), new XElement(Sh + "ContactTypeIdentifier", "UNVAN")),
                new XElement(Sh + "ContactInformation", new XElement(Sh + "Contact", user.Identifier), new XElement(Sh + "ContactTypeIdentifier", "VKN_TCKN"))
            });
        }

        public static XDocument Read(byte[] zip)
        {
            try
            {
                using (var archive = new ZipArchive(new MemoryStream(zip)))
                using (var stream = archive.Entries.First(e => e.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)).Open())
                    return XDocument.Load(stream);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static byte[] Zip(string name, XElement xml)
        {
            using (var ms = new MemoryStream())
            {
                using (var archive = new ZipArchive(ms, ZipArchiveMode.Create))
                using (var writer = new StreamWriter(archive.CreateEntry(name).Open(), new UTF8Encoding(false)))
                    writer.Write(xml.ToString(SaveOptions.DisableFormatting));
                return ms.ToArray();
            }
        }
    }
}
