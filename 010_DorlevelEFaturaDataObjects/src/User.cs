/*
 * Classes shaped for XmlSerializer describe a list of registered users. A UserList root holds User
 * elements, each with identity fields, times and a Documents element that lists document types and
 * their aliases. All times are kept as strings exactly as they appear in the XML, with no parsing.
 * FatIrsUserList and FatIrsUser carry a flatter user record tagged with an IrsFatUserEnum value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dorlevel.EFatura.DataObjects
{
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class User
    {
        // Alias data
        public string Alias { get; set; }

        [XmlElement("AliasCreationTime")]
        public string AliasCreationTime { get; set; }

        [XmlElement("FirstCreationTime")]
        public string FirstCreationTime { get; set; }

        [XmlElement("Identifier")]
        public string Identifier { get; set; }

        [XmlElement("RegisterTime")]
        public string RegisterTime { get; set; }

        [XmlElement("Title")]
        public string Title { get; set; }

        [XmlElement("Type")]
        public string Type { get; set; }

        // Document types which user can use (such as Invoice, Waybill)
        [XmlElement("Documents")]
        public Documents Documents { get; set; }
    }

    // List of document types which user can use
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Documents
    {
        /// <summary>
        /// XmlElement on a list makes each entry a repeated Document element directly under
        /// Documents, with no extra wrapper; each entry's type attribute names the document kind.
        /// </summary>
        [XmlElement("Document")]
        public List<UserDocument> DocumentList { get; set; }
    }

    // UserDocument type has alias list
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UserDocument
    {
        [XmlElement("Alias")]
        public List<Alias> Aliases { get; set; }

        [XmlAttribute("type")]
        public string Type { get; set; }
    }

    // Alias class
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Alias
    {
        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("CreationTime")]
        public string CreationTime { get; set; }

        [XmlElement("DeletionTime")]
        public string DeletionTime { get; set; }
    }

    [Serializable()]
    [System.Xml.Serialization.XmlRoot("UserList")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UserList
    {
        /// <summary>
        /// A public field rather than a property; XmlSerializer handles both, and each User becomes
        /// a repeated User element under the UserList root.
        /// </summary>
        [System.Xml.Serialization.XmlElement("User")]
        public User[] Users;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class FatIrsUserList
    {
        /// <summary>
        /// Carries no XML attributes, so serializing it would use the default element names.
        /// </summary>
        public FatIrsUser[] FatIrsUsers;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class FatIrsUser
    {
        public string Alias { get; set; }
        public string Identifier { get; set; }
        public string RegisterTime { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public IrsFatUserEnum FatIrsUserType { get; set; }
    }
}
