using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Dorlevel.EFatura.Interface;
using EFatura.Enums;

namespace Dorlevel.EFatura.Envelope
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader")]
    [System.Xml.Serialization.XmlRootAttribute("StandardBusinessDocument", Namespace = "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader", IsNullable = false)]
    public class StandardBusinessDocument : IXmlSerializerNamespace
    {
        [System.Xml.Serialization.XmlAttributeAttribute("schemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string xsiSchemaLocation = "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader PackageProxy_1_2.xsd";

        public StandardBusinessDocumentHeader StandardBusinessDocumentHeader { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.efatura.gov.tr/package-namespace")]
        public Package Package { get; set; }

        public StandardBusinessDocument()
        {
            Package = new Package();
        }

        public XmlSerializerNamespaces GetNamespaces()
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add("sh", "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader");
            ns.Add("ef", "http://www.efatura.gov.tr/package-namespace");
            ns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            return ns;
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader")]
    public class StandardBusinessDocumentHeader
    {
        public string HeaderVersion { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Sender")]
        public Partner[] Sender { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Receiver")]
        public Partner[] Receiver { get; set; }

        public DocumentIdentification DocumentIdentification { get; set; }

        public StandardBusinessDocumentHeader()
        {
            HeaderVersion = "1.0";
            DocumentIdentification = new DocumentIdentification();
        }

        public void AddSender(Partner sender)
        {
            Sender = Add(Sender, sender);
        }

        public void AddReceiver(Partner receiver)
        {
            Receiver = Add(Receiver, receiver);
        }

        private static Partner[] Add(Partner[] list, Partner item)
        {
            var result = new List<Partner>(list ?? new Partner[0]) { item };
            return result.ToArray();
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader")]
    public class Partner
    {
        public PartnerIdentification Identifier { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("ContactInformation")]
        public ContactInformation[] ContactInformation { get; set; }

        public Partner()
        {
        }

        /// <param name="identifier">Posta kutusu/gönderici birim etiketi (urn:mail:...)</param>
        public Partner(string identifier)
        {
            Identifier = new PartnerIdentification { Value = identifier };
        }

        public void AddContactInformation(ContactInformation contactInformation)
        {
            var result = new List<ContactInformation>(ContactInformation ?? new ContactInformation[0]) { contactInformation };
            ContactInformation = result.ToArray();
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader")]
    public class PartnerIdentification
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Authority { get; set; }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader")]
    public class ContactInformation
    {
        public string Contact { get; set; }

        public ContactTypeIdentifierType ContactTypeIdentifier { get; set; }

        public ContactInformation()
        {
            Contact = string.Empty;
        }

        public ContactInformation(string contact, ContactTypeIdentifierType contactTypeIdentifier)
        {
            Contact = contact;
            ContactTypeIdentifier = contactTypeIdentifier;
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader")]
    public class DocumentIdentification
    {
        public string Standard { get; set; }

        public string TypeVersion { get; set; }

        public string InstanceIdentifier { get; set; }

        public Dorlevel.EFatura.Enums.EnvelopeType Type { get; set; }

        public DateTime CreationDateAndTime { get; set; }

        public DocumentIdentification()
        {
            Standard = "UBL-TR";
            TypeVersion = "1.2";
            InstanceIdentifier = Guid.NewGuid().ToString().ToUpperInvariant();
            CreationDateAndTime = DateTime.Now;
        }
    }
}
