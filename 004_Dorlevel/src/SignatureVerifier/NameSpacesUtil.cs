using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SignatureVerifier
{
    /// <summary>
    /// Clase que identifica utilidades para los NameSpaces.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NameSpacesUtil
    {
        public const string wsseUri = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";

        /// <summary>
        /// Identifica el tipo del NameSpace con los URI válidos.
        /// </summary>
        public enum NsType { XMLDSig = 1, XAdES = 2, Oasis = 3, WSSE=4 };

        /// <summary>
        /// Estructura que indentifica los datos de un namespace.
        /// </summary>
        public struct NsDef
        {
            public NsType nsType;
        }

        private static Dictionary<string, NsDef> validURIs;

        static NameSpacesUtil()
        {
            Dictionary<string, NsDef> auxiliar = new Dictionary<string, NsDef>();
            auxiliar.Add("http://www.w3.org/2000/09/xmldsig#",new NsDef(){nsType=NsType.XMLDSig});
            auxiliar.Add("http://uri.etsi.org/01903/v1.3.2#", new NsDef() { nsType = NsType.XAdES });
            auxiliar.Add("urn:oasis:names:tc:dss:1.0:core:schema", new NsDef() { nsType = NsType.Oasis });
            auxiliar.Add(wsseUri, new NsDef() { nsType = NsType.WSSE });

            validURIs = auxiliar;
        }

        /// <summary>
        /// Añadir los NameSpaces al manejador y clasificarlos por tipo.
        /// </summary>
        /// <param name="nsMgr">Manejador de los NameSpace</param>
        /// <param name="nsList">Lista de NameSpace</param>
        public void AddDsNameSpaces(XmlNamespaceManager nsMgr, List<NameSpaceInfo> nsList)
        {
            cleanNameSpaces();
            int n = 0;
            List<string> addedPrefixes = new List<string>();

            foreach (NameSpaceInfo ns in nsList)
            {
                if (addedPrefixes.Contains(ns.name) || ns.name == "")
                {
                    string prefixed = "xs_ns_virtual_" + n.ToString();
                    n++;
                    ns.name = prefixed;
                    nsMgr.AddNamespace(ns.name, ns.URI);
                }
                else
                {
                    nsMgr.AddNamespace(ns.name, ns.URI);
                    addedPrefixes.Add(ns.name);
                }
                if (!isValidDSNameSpaceURI(ns.URI))
                    continue;
                updateNameSpaces(ns);
            }
        }

        #region Listas ya entendidas por este software
        public List<NameSpaceInfo> signatureNS = new List<NameSpaceInfo>();
        public List<NameSpaceInfo> extensionNS = new List<NameSpaceInfo>();
        public List<NameSpaceInfo> oasisNS = new List<NameSpaceInfo>();
        public List<NameSpaceInfo> wsseNS = new List<NameSpaceInfo>();
        #endregion

        /// <summary>
        /// Comprueba si un node esta dentro del NameSpace de XMLDSig.
        /// </summary>
        /// <param name="nodeInObject">Nodo de la etiqueta del objeto.</param>
        /// <returns>Es XMLDSig.</returns>
        internal bool checkInSignNS(XmlNode nodeInObject)
        {
            if (nodeInObject == null)
                return false;
            if (validURIs.ContainsKey(nodeInObject.NamespaceURI))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Limpiar los namespaces.
        /// </summary>
        private void cleanNameSpaces()
        {
            signatureNS.Clear();
            extensionNS.Clear();
            oasisNS.Clear();
            wsseNS.Clear();
        }

        /// <summary>
        /// Comprobar si una URI es válida.
        /// </summary>
        /// <param name="p">URI</param>
        /// <returns>Es válida?</returns>
        private bool isValidDSNameSpaceURI(string p)
        {
            if (validURIs.ContainsKey(p))
                return true;
            else
                return false; ;
        }

        /// <summary>
        /// Buscar los Namespace de un XML.
        /// </summary>
        /// <param name="contentXML">Contenido en un XmlDocument.</param>
        /// <returns>Lista de Namespaces</returns>
        public List<NameSpaceInfo> searchNameSpaces(XmlDocument contentXML)
        {
            XmlNode root = contentXML.DocumentElement;
            List<NameSpaceInfo> ns = new List<NameSpaceInfo>();
            searchNSRecursive(root, "", ns);
            return ns;
        }

        /// <summary>
        /// Busqueda de namespaces recursiva.
        /// </summary>
        /// <param name="node">Nodo XML.</param>
        /// <param name="path">Camino del nodo en al aplicación.</param>
        /// <param name="ns">Namespaces encontrados.</param>
        private void searchNSRecursive(XmlNode node, string path, List<NameSpaceInfo> ns)
        {
            if (node.NodeType == XmlNodeType.Element)
            {
                foreach (XmlAttribute attr in node.Attributes)
                {
                    if (attr.Prefix != "xmlns" && !(attr.Prefix == "" && attr.LocalName == "xmlns"))
                        continue;
                    ns.Add(new NameSpaceInfo(path + "/" + node.Name, attr.Value, attr.LocalName == "xmlns" ? "" : attr.LocalName, attr));
                }
            }

            if (node.NodeType == XmlNodeType.Element)
                path += "/" + node.Name;

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Attribute && node.NodeType == XmlNodeType.Element)
                    continue;
                searchNSRecursive(child, path, ns);
            }
        }

        /// <summary>
        /// Actualizar los Namespaces.
        /// </summary>
        /// <param name="ns"></param>
        private void updateNameSpaces(NameSpaceInfo ns)
        {
            if (validURIs.ContainsKey(ns.URI))
            {
                switch (validURIs[ns.URI].nsType)
                {
                    case NsType.XMLDSig:
                        signatureNS.Add(ns);
                        break;
                    case NsType.XAdES:
                        extensionNS.Add(ns);
                        break;
                    case NsType.Oasis:
                        oasisNS.Add(ns);
                        break;
                    case NsType.WSSE:
                        wsseNS.Add(ns);
                        break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Clase que identifica un NameSpace.
        /// </summary>
        public class NameSpaceInfo
        {

            public NameSpaceInfo() { }

            public NameSpaceInfo(string path, string URL, string name, XmlAttribute reference)
            {
                this.path = path;
                this.URI = URL;
                this.name = name;
                this.reference = reference;
            }

            public string path;
            public string URI;
            public string name;
            public XmlAttribute reference;
        }
    }
}
