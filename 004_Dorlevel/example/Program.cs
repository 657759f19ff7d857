// The library's example: the ERP client's use of EFaturaFacade for an invoice sent through GİB.
// Usage: Example.exe <invoice.xml> <its xslt> <receiver alias> <pkcs11 library> <pin> (./run.sh EFaturaExample gives them).
// As the ERP's setup and settings window do, it first writes the installation's registry keys (Mono's registry):
// Software\Dorlevel\9.0 with its Ticari database key, and the card of DORLEVELTEST, business 0, under EFatura.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Dorlevel.EFatura;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using EFaturaContracts;
using Microsoft.Win32;

class Program
{
    static void Main(string[] args)
    {
        string invoicePath = args[0], xsltPath = args[1], receiver = args[2], library = args[3], pin = args[4];
        var here = AppDomain.CurrentDomain.BaseDirectory;
        var slot = new DeviceInfo(library, pin).Slots.First(s => s.SignerCertificates.Any());
        using (var dorlevel = Registry.LocalMachine.CreateSubKey(@"Software\Dorlevel"))
        using (var version = dorlevel.CreateSubKey("9.0"))
        using (var ticari = version.CreateSubKey("Ticari"))
        using (var card = dorlevel.CreateSubKey(@"EFatura\DORLEVELTEST_0"))
        {
            version.SetValue("KokDizin", here);
            if (version.GetValue("Sso") == null) version.SetValue("Sso", "127.0.0.1:8733/SsoService");
            foreach (var (name, value) in new[] { ("VeriTabaniTipi", "MSSQL"), ("VeriTabaniSunucusu", "127.0.0.1"), ("VeriTabaniAdi", "DORLEVEL"),
                         ("VeriTabaniKullanicisi", "sa"), ("VeriTabaniSifresi", "Dorlevel.2024"), ("ProgramDizini", here) })
                ticari.SetValue(name, value);
            card.SetValue("LibraryPath", library);
            card.SetValue("Password", NCipherUtility.Encrypt<AesManaged>(pin));
            card.SetValue("SlotId", slot.SlotId);
            card.SetValue("CertificateHandle", slot.SignerCertificates[0].HandleId);
            card.SetValue("PrivateKeyHandle", slot.SignerPrivateKeys[0].HandleId);
            card.SetValue("PublicKeyHandle", slot.SignerPublicKeys[0].HandleId);
            card.SetValue("SealUsage", 1);
        }

        // Module 86: UBL-TR through GİB. The licence question is the SSO service's to answer.
        var facade = new EFaturaFacade { ModuleId = 86, RegistryKey = "DORLEVELTEST_0" };
        Console.WriteLine("CheckModulDetail(86, 9000000001): " + facade.CheckModulDetail(86, "9000000001"));

        facade.DeSerializeObject(File.ReadAllText(invoicePath), typeof(InvoiceType));
        var invoice = (InvoiceType)facade.Obj;
        invoice.UUID.Value = Guid.NewGuid().ToString().ToUpperInvariant();
        invoice.IssueDate.Value = DateTime.Today;
        invoice.UBLExtensions = new[] { new Dorlevel.EFatura.Common.UBLExtensionsType() }; // room for the signature
        var xml = facade.SerializeObject();
        facade.ValidateXml(xml, Path.Combine(here, "xsd", "maindoc", "UBL-Invoice-2.1.xsd"));
        var signed = facade.SignXml(xml, "Signature_" + invoice.ID.Value);
        Console.WriteLine($"invoice {invoice.ID.Value} signed on the card, {signed.Length} characters");

        var envelope = new StandardBusinessDocument { StandardBusinessDocumentHeader = new StandardBusinessDocumentHeader() };
        envelope.StandardBusinessDocumentHeader.DocumentIdentification.Type = Dorlevel.EFatura.Enums.EnvelopeType.etSenderEnvelope;
        Partner partner(string alias, string vkn, string title)
        {
            var p = new Partner(alias);
            p.AddContactInformation(new ContactInformation(title, EFatura.Enums.ContactTypeIdentifierType.itName));
            p.AddContactInformation(new ContactInformation(vkn, EFatura.Enums.ContactTypeIdentifierType.itIdentifier));
            return p;
        }
        var supplier = invoice.AccountingSupplierParty.Party;
        var customer = invoice.AccountingCustomerParty.Party;
        envelope.StandardBusinessDocumentHeader.AddSender(partner("urn:mail:defaultgb@dorleveltest.example", supplier.PartyIdentification[0].ID.Value, supplier.PartyName.Name.Value));
        envelope.StandardBusinessDocumentHeader.AddReceiver(partner(receiver, customer.PartyIdentification[0].ID.Value, customer.PartyName.Name.Value));
        envelope.Package.AddElement(signed, Dorlevel.EFatura.Enums.ElementType.etInvoice);
        facade.Obj = envelope;
        var id = envelope.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier;
        var envelopePath = Path.Combine(Path.GetTempPath(), id + ".xml");
        File.WriteAllText(envelopePath, facade.SerializeObject(), new UTF8Encoding(false));
        facade.ZipFile(envelopePath, Path.ChangeExtension(envelopePath, ".zip"));

        Console.WriteLine($"SendDocument({id}.zip): " + facade.SendDocument(Path.ChangeExtension(envelopePath, ".zip")).msg);
        string code = null, description = null;
        for (var i = 0; i < 30 && code != "1300"; i++, System.Threading.Thread.Sleep(1000))
            facade.GetApplicationResponseEnvelope(id, 0, false, ref code, ref description);
        Console.WriteLine($"GetApplicationResponseEnvelope({id}): {code} {description}");

        Console.WriteLine("CreatePDFFile: " + facade.CreatePDFFile(facade.Render(signed, xsltPath)));
    }
}
