/*
 * Defines the shapes XmlSerializer maps to and from for a user list (UserList, User, Documents,
 * UserDocument, Alias), plus a flat FatIrsUser record that carries no XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dorlevel.EFatura.DataObjects
{
	[Serializable]
	public class User
    {
        /// <summary>
        /// No attribute: XmlSerializer uses the property name, so the element is still
        /// &lt;Alias&gt;.
        /// </summary>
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

        [XmlElement("Documents")]
        public Documents Documents { get; set; }
    }

    public class Documents
    {
        /// <summary>
        /// XmlElement on a list writes each item as a sibling &lt;Document&gt; element with no
        /// wrapping list element.
        /// </summary>
        [XmlElement("Document")]
        public List<UserDocument> DocumentList { get; set; }
    }

    public class UserDocument
    {
        /// <summary>
        /// Each &lt;Alias&gt; child of &lt;Document&gt; becomes one Alias item, kept in document
        /// order.
        /// </summary>
        [XmlElement("Alias")]
        public List<Alias> Aliases { get; set; }

        /// <summary>
        /// Read from the type attribute of &lt;Document&gt;, not from a child element.
        /// </summary>
        [XmlAttribute("type")]
        public string Type { get; set; }
    }

    public class Alias
    {
        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("CreationTime")]
        public string CreationTime { get; set; }

        [XmlElement("DeletionTime")]
        public string DeletionTime { get; set; }
    }

    /// <summary>
    /// Root element &lt;UserList&gt; holds the &lt;User&gt; elements directly as repeated children.
    /// </summary>
    [XmlRoot("UserList")]
	[Serializable]
	public class UserList
	{
		[XmlElement("User")]
		public User[] Users;
    }

    public class FatIrsUserList
    {
        public FatIrsUser[] FatIrsUsers;
    }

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
