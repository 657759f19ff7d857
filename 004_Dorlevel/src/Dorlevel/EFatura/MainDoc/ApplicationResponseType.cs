using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Dorlevel.EFatura.Utility;
using Dorlevel.EFatura.Interface;
using System.Linq;
using Dorlevel.EFatura.Enums;

namespace Dorlevel.EFatura.MainDoc
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.57.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2")]
    [System.Xml.Serialization.XmlRootAttribute("ApplicationResponse", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2", IsNullable = false)]
    public class ApplicationResponseType : BaseElement, IXmlSerializerNamespace
    {

        private System.Collections.Generic.List<Dorlevel.EFatura.Common.DocumentResponseType> documentResponseField;
        
        private Dorlevel.EFatura.Common.UBLVersionIDType uBLVersionIDField;

        private Dorlevel.EFatura.Common.CustomizationIDType customizationIDField;

        private Dorlevel.EFatura.Common.ProfileIDType profileIDField;

        private Dorlevel.EFatura.Common.IDType idField;

        private Dorlevel.EFatura.Common.UUIDType uUIDField;

        private Dorlevel.EFatura.Common.IssueDateType issueDateField;

        private Dorlevel.EFatura.Common.IssueTimeType issueTimeField;

        private Dorlevel.EFatura.Common.NoteType[] noteField;
        
        private Dorlevel.EFatura.Common.SignatureType[] signatureField;

        private Dorlevel.EFatura.Common.PartyType senderPartyField;

        private Dorlevel.EFatura.Common.PartyType receiverPartyField;

        [System.Xml.Serialization.XmlAttributeAttribute("schemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string xsiSchemaLocation = "urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2  ../xsd/maindoc/UBLTR-ApplicationResponse-2.0.xsd";

        [System.Xml.Serialization.XmlElementAttribute(Namespace ="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.UBLVersionIDType UBLVersionID
        {
            get
            {
                return this.uBLVersionIDField;
            }
            set
            {
                this.uBLVersionIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.CustomizationIDType CustomizationID
        {
            get
            {
                return this.customizationIDField;
            }
            set
            {
                this.customizationIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.ProfileIDType ProfileID
        {
            get
            {
                return this.profileIDField;
            }
            set
            {
                this.profileIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.IDType ID
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.UUIDType UUID
        {
            get
            {
                return this.uUIDField;
            }
            set
            {
                this.uUIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.IssueDateType IssueDate
        {
            get
            {
                return this.issueDateField;
            }
            set
            {
                this.issueDateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.IssueTimeType IssueTime
        {
            get
            {
                return this.issueTimeField;
            }
            set
            {
                this.issueTimeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Note", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public Dorlevel.EFatura.Common.NoteType[] Note
        {
            get
            {
                return this.noteField;
            }
            set
            {
                this.noteField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Signature", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public Dorlevel.EFatura.Common.SignatureType[] Signature
        {
            get
            {
                return this.signatureField;
            }
            set
            {
                this.signatureField = value;
            }
        }


        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public Dorlevel.EFatura.Common.PartyType SenderParty
        {
            get
            {
                return this.senderPartyField;
            }
            set
            {
                this.senderPartyField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public Dorlevel.EFatura.Common.PartyType ReceiverParty
        {
            get
            {
                return this.receiverPartyField;
            }
            set
            {
                this.receiverPartyField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("DocumentResponse", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
        public Dorlevel.EFatura.Common.DocumentResponseType[] DocumentResponse
        {
            get
            {
                if (this.documentResponseField == null) return null;
                return this.documentResponseField.ToArray();
            }
            set
            {
                this.documentResponseField = value == null ? null : new System.Collections.Generic.List<Dorlevel.EFatura.Common.DocumentResponseType>(value);
            }
        }


        public ApplicationResponseType() :base()
        {
            this.UBLExtensions = new EFatura.Common.UBLExtensionsType[] { new EFatura.Common.UBLExtensionsType() };
            this.UBLVersionID = new EFatura.Common.UBLVersionIDType();
            this.CustomizationID = new EFatura.Common.CustomizationIDType();
            this.ProfileID = new EFatura.Common.ProfileIDType("UBL-TR-PROFILE-1");
            this.ID = new EFatura.Common.IDType() { Value = System.Guid.NewGuid().ToString() };
            this.UUID = new EFatura.Common.UUIDType() { Value = System.Guid.NewGuid().ToString() };
            this.IssueDate = new EFatura.Common.IssueDateType() { Value = System.DateTime.Today };
            this.IssueTime = new EFatura.Common.IssueTimeType() { Value = System.DateTime.Now };
            

        }
        public void AddDocumentResponse(Dorlevel.EFatura.Common.DocumentResponseType item)
        {
            if (documentResponseField == null)
            {
                documentResponseField = new System.Collections.Generic.List<Common.DocumentResponseType>();
            }
            if(item.DocumentReference==null)
                item.DocumentReference = new Common.DocumentReferenceType(global::EFatura.XSLT_Resource.appResponse.StringToUTF8ByteArray(), Guid.NewGuid().ToString() + ".xslt");
            else
            {
                item.DocumentReference.Attachment = new Common.AttachmentType();
                item.DocumentReference.Attachment.EmbeddedDocumentBinaryObject = new Common.EmbeddedDocumentBinaryObjectType();
                item.DocumentReference.Attachment.EmbeddedDocumentBinaryObject.Value = global::EFatura.XSLT_Resource.appResponse.StringToUTF8ByteArray();
                item.DocumentReference.Attachment.EmbeddedDocumentBinaryObject.filename = Guid.NewGuid().ToString() + ".xslt";
                item.DocumentReference.Attachment.EmbeddedDocumentBinaryObject.mimeCode = global::EFatura.Utility.EnumExtensions.GetXmlEnumDescription(BinaryObjectMimeCodeContentType.applicationxml);
                item.DocumentReference.Attachment.EmbeddedDocumentBinaryObject.encodingCode = "Base64";
                item.DocumentReference.Attachment.EmbeddedDocumentBinaryObject.characterSetCode = "UTF-8";
            }
            documentResponseField.Add(item);
        }

        public string GetReferenceId()
        {
            if (documentResponseField != null && documentResponseField.Any()
                && documentResponseField[0].DocumentReference != null && documentResponseField[0].DocumentReference.ID != null)
                return documentResponseField[0].DocumentReference.ID.Value;
            return "";
        }

        public string GetResponseCode()
        {
            if (documentResponseField != null && documentResponseField.Any()
                && documentResponseField[0].LineResponse != null && documentResponseField[0].LineResponse.Any()
                && documentResponseField[0].LineResponse[0].Response != null && documentResponseField[0].LineResponse[0].Response.Any())
                return documentResponseField[0].LineResponse[0].Response[0].ResponseCode.Value;
            return "";
        }
        public string GetApplicationResponseCode()
        {
            if (documentResponseField != null && documentResponseField.Any()
                && documentResponseField[0].Response != null && documentResponseField[0].Response.ResponseCode!=null) 
                return documentResponseField[0].Response.ResponseCode.Value;
            return "";
        }
        public string GetResponseDesc()
        {
            if (documentResponseField != null && documentResponseField.Any()
                && documentResponseField[0].LineResponse != null && documentResponseField[0].LineResponse.Any()
                && documentResponseField[0].LineResponse[0].Response != null && documentResponseField[0].LineResponse[0].Response.Any())
                return documentResponseField[0].LineResponse[0].Response[0].Description.DefaultIfEmpty(new Common.DescriptionType() { Value =string.Empty }).First().Value;
            return "";
        }
        public override Enums.ElementType GetElementType()
        {
            return ElementType.etApplicationResponse;
        }

        public System.Xml.Serialization.XmlSerializerNamespaces GetNamespaces()
        {
            var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
            ns.Add("", "urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2");
            ns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            ns.Add("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");
            ns.Add("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            ns.Add("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            ns.Add("xades", "http://uri.etsi.org/01903/v1.3.2#");
            ns.Add("ds", "http://www.w3.org/2000/09/xmldsig#");
            return ns;
        }
    }
}
