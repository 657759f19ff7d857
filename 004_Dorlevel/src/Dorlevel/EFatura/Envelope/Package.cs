using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Dorlevel.EFatura.Enums;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using EFatura.Utility;

namespace Dorlevel.EFatura.Envelope
{
    /// <summary>
    /// Zarfın ef:Package bölümü: türüne göre gruplanmış belgeler
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.efatura.gov.tr/package-namespace")]
    public class Package
    {
        [System.Xml.Serialization.XmlElementAttribute("Elements", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PackageElements[] Elements { get; set; }

        /// <summary>
        /// Belgenin xml metnini türünün grubuna ekler
        /// </summary>
        public void AddElement(string xml, ElementType elementType)
        {
            var typeName = elementType.GetXmlEnumDescription();
            var group = (Elements ?? new PackageElements[0]).FirstOrDefault(t => t.ElementType == typeName);
            if (group == null)
            {
                group = new PackageElements { ElementType = typeName, ElementList = new PackageElementList() };
                Elements = new List<PackageElements>(Elements ?? new PackageElements[0]) { group }.ToArray();
            }

            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(xml);
            group.ElementList.Any = new List<XmlElement>(group.ElementList.Any ?? new XmlElement[0]) { doc.DocumentElement }.ToArray();
            group.ElementCount = group.ElementList.Any.Length;
        }

        /// <summary>
        /// Paketteki belgeleri türlerine göre nesneye çevirir; her belgenin XmlContent'i zarftaki metnidir
        /// </summary>
        public List<BaseElement> ParseElements()
        {
            var result = new List<BaseElement>();
            if (Elements == null)
                return result;

            foreach (var group in Elements.Where(t => t.ElementList != null && t.ElementList.Any != null))
            {
                var type = GetDocumentType(EnumExtensions.GetXmlEnumFromString<ElementType>(group.ElementType));
                if (type == null)
                    continue;

                foreach (var element in group.ElementList.Any)
                {
                    var item = (BaseElement)Serialization.DeSerializeObject(element.OuterXml, type);
                    item.XmlContent = element.OuterXml;
                    result.Add(item);
                }
            }
            return result;
        }

        private static Type GetDocumentType(ElementType elementType)
        {
            switch (elementType)
            {
                case ElementType.etInvoice:
                    return typeof(InvoiceType);
                case ElementType.etApplicationResponse:
                    return typeof(ApplicationResponseType);
                case ElementType.etDespatchAdvice:
                    return typeof(DespatchAdviceType);
                case ElementType.etReceiptAdvice:
                    return typeof(ReceiptAdviceType);
                default:
                    return null;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.efatura.gov.tr/package-namespace")]
    public class PackageElements
    {
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ElementType { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int ElementCount { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PackageElementList ElementList { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.efatura.gov.tr/package-namespace")]
    public class PackageElementList
    {
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public XmlElement[] Any { get; set; }
    }
}
