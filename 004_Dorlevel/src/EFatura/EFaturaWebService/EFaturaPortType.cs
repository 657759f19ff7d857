using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;
#pragma warning disable 1591
namespace EFatura.EFaturaWebService
{
    // Client of GİB's e-Fatura web service (EFaturaPortType): sendDocument and getApplicationResponse.

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://gib.gov.tr/vedop3/eFatura")]
    public partial class base64Binary
    {
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.w3.org/2005/05/xmlmime")]
        public string contentType { get; set; }

        [System.Xml.Serialization.XmlTextAttribute(DataType = "base64Binary")]
        public byte[] Value { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://gib.gov.tr/vedop3/eFatura")]
    public partial class documentType
    {
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public string fileName { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)]
        public base64Binary binaryData { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)]
        public string hash { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://gib.gov.tr/vedop3/eFatura")]
    public partial class documentReturnType
    {
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public string msg { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)]
        public string hash { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://gib.gov.tr/vedop3/eFatura")]
    public partial class getAppRespRequestType
    {
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public string instanceIdentifier { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://gib.gov.tr/vedop3/eFatura")]
    public partial class getAppRespResponseType
    {
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public string applicationResponse { get; set; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://gib.gov.tr/vedop3/eFatura", ConfigurationName = "EFaturaWebService.EFaturaPortType")]
    public interface EFaturaPortType
    {
        [System.ServiceModel.OperationContractAttribute(Action = "sendDocument", ReplyAction = "*")]
        [System.ServiceModel.FaultContractAttribute(typeof(EFaturaFaultType), Action = "sendDocument", Name = "EFaturaFault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        sendDocumentResponse sendDocument(sendDocumentRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "getApplicationResponse", ReplyAction = "*")]
        [System.ServiceModel.FaultContractAttribute(typeof(EFaturaFaultType), Action = "getApplicationResponse", Name = "EFaturaFault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        getApplicationResponseResponse getApplicationResponse(getApplicationResponseRequest request);
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class sendDocumentRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://gib.gov.tr/vedop3/eFatura", Order = 0)]
        public documentType documentRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class sendDocumentResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://gib.gov.tr/vedop3/eFatura", Order = 0)]
        public documentReturnType documentResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getApplicationResponseRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://gib.gov.tr/vedop3/eFatura", Order = 0)]
        public getAppRespRequestType getAppRespRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getApplicationResponseResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://gib.gov.tr/vedop3/eFatura", Order = 0)]
        public getAppRespResponseType getAppRespResponse;
    }

    public partial class EFaturaPortTypeClient : System.ServiceModel.ClientBase<EFaturaPortType>, EFaturaPortType
    {
        public EFaturaPortTypeClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        sendDocumentResponse EFaturaPortType.sendDocument(sendDocumentRequest request)
        {
            return base.Channel.sendDocument(request);
        }

        public documentReturnType sendDocument(documentType documentRequest)
        {
            return ((EFaturaPortType)this).sendDocument(new sendDocumentRequest { documentRequest = documentRequest }).documentResponse;
        }

        getApplicationResponseResponse EFaturaPortType.getApplicationResponse(getApplicationResponseRequest request)
        {
            return base.Channel.getApplicationResponse(request);
        }

        public getAppRespResponseType getApplicationResponse(getAppRespRequestType getAppRespRequest)
        {
            return ((EFaturaPortType)this).getApplicationResponse(new getApplicationResponseRequest { getAppRespRequest = getAppRespRequest }).getAppRespResponse;
        }
    }
}
