using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.Enums;
using Dorlevel.EFatura.Interface;
using Dorlevel.EFatura.Utility;

namespace Dorlevel.EFatura.MainDoc
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.57.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:ReceiptAdvice-2")]
    [System.Xml.Serialization.XmlRootAttribute("ReceiptAdvice", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:ReceiptAdvice-2", IsNullable = false)]
    public partial class ReceiptAdviceType : BaseElement, IXmlSerializerNamespace
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.UBLVersionIDType UBLVersionID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.CustomizationIDType CustomizationID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.ProfileIDType ProfileID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.IDType ID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.CopyIndicatorType CopyIndicator { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.UUIDType UUID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.IssueDateType IssueDate { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.IssueTimeType IssueTime { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.ReceiptAdviceTypeCodeType ReceiptAdviceTypeCode { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Note", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.NoteType[] Note { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.LineCountNumericType LineCountNumeric { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("DespatchDocumentReference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public Dorlevel.EFatura.Common.DocumentReferenceType[] DespatchDocumentReference { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Signature", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public Dorlevel.EFatura.Common.SignatureType[] Signature { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public Dorlevel.EFatura.Common.CustomerPartyType DeliveryCustomerParty { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public Dorlevel.EFatura.Common.SupplierPartyType DespatchSupplierParty { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public Dorlevel.EFatura.Common.ShipmentType Shipment { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("ReceiptLine", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public Dorlevel.EFatura.Common.ReceiptLineType[] ReceiptLine { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("schemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string xsiSchemaLocation = "urn:oasis:names:specification:ubl:schema:xsd:ReceiptAdvice-2 ../xsdrt/maindoc/UBL-ReceiptAdvice-2.1.xsd";

        public ReceiptAdviceType() : base()
        {
            this.UBLExtensions = new Dorlevel.EFatura.Common.UBLExtensionsType[] { new Dorlevel.EFatura.Common.UBLExtensionsType() };
            this.UBLVersionID = new Dorlevel.EFatura.Common.UBLVersionIDType { Value = "2.1" };
            this.CustomizationID = new Dorlevel.EFatura.Common.CustomizationIDType { Value = "TR1.2" };
            this.UUID = new Dorlevel.EFatura.Common.UUIDType { Value = System.Guid.NewGuid().ToString() };
            this.IssueDate = new Dorlevel.EFatura.Common.IssueDateType { Value = System.DateTime.Today };
        }

        public override ElementType GetElementType()
        {
            return ElementType.etReceiptAdvice;
        }

        public System.Xml.Serialization.XmlSerializerNamespaces GetNamespaces()
        {
            var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
            ns.Add("", "urn:oasis:names:specification:ubl:schema:xsd:ReceiptAdvice-2");
            ns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            ns.Add("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");
            ns.Add("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            ns.Add("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            ns.Add("xades", "http://uri.etsi.org/01903/v1.3.2#");
            ns.Add("ds", "http://www.w3.org/2000/09/xmldsig#");
            return ns;
        }

        /// <summary>
        /// Yanıtlanan irsaliyenin numarası (DespatchDocumentReference/ID)
        /// </summary>
        public string GetReferenceId()
        {
            if (this.DespatchDocumentReference != null && this.DespatchDocumentReference.Any() && this.DespatchDocumentReference[0].ID != null)
                return this.DespatchDocumentReference[0].ID.Value;
            return "";
        }
    }
}
