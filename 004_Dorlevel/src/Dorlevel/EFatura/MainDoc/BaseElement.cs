/*
 * Common base for the serializable UBL document classes. Each subclass reports its document kind
 * through GetElementType, and all of them share the optional UBLExtensions element and a cached
 * XML text of the whole object.
 */
using Dorlevel.EFatura.Utility;
using System.Xml.Serialization;

namespace Dorlevel.EFatura.MainDoc
{
    [System.Serializable]
    public abstract class BaseElement
    {
        private Dorlevel.EFatura.Common.UBLExtensionsType[] uBLExtensionsField;

        private string fXmlContent;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string XmlContent
        {
            get
            {
                // Serializes on the first read and keeps the text, so later changes to the object
                // are not reflected until XmlContent is set to null.
                return fXmlContent ?? (fXmlContent = Serialization.SerializeObject(this));
            }
            set
            {
                fXmlContent = value;
            }
        }

        public abstract Dorlevel.EFatura.Enums.ElementType GetElementType();

        [System.Xml.Serialization.XmlElementAttribute("UBLExtensions", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2")]
        public Dorlevel.EFatura.Common.UBLExtensionsType[] UBLExtensions
        {
            get
            {
                return this.uBLExtensionsField;
            }
            set
            {
                this.uBLExtensionsField = value;
            }
        }
    }
}
