using System;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;

using Dorlevel.Framework.Utils.Extensions;

namespace Dorlevel.Framework.Mail.Common
{
	/// <summary>
	/// Attachment.
	/// </summary>
	[Serializable]
    [DataContract(Name = "attachment", Namespace = "http://www.dorlevel.com.tr/Common")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class AttachmentInfo
    {
		#region Fields
		string _fileName;
		#endregion

		#region Properties

		[DataMember(Name = "name")]
		public string Name { get; set; }

        [DataMember(Name = "content")]
		public byte[] Content { get; set; }

        [DataMember(Name = "isInline")]
        public bool IsInline { get; set; }

        [DataMember(Name = "inlineContentId")]
        public string InlineContentId { get; set; }

        [IgnoreDataMember]
        public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Creates new instance of attachment.
		/// </summary>
		public AttachmentInfo()
		{
		}

		/// <summary>
		/// Creates new instance of attachment.
		/// </summary>
		public AttachmentInfo(string fileName)
		{
			FileName = fileName;
			SetAttachmentContent(fileName);
		}

		/// <summary>
		/// Creates new instance of attachment.
		/// </summary>
		public AttachmentInfo(string fileName, bool loadContent)
		{
			FileName = fileName;
			if (loadContent is true)
			{
				SetAttachmentContent(fileName);
			}
		}

		/// <summary>
		/// Create new instance of attachment.
		/// </summary>
		public AttachmentInfo
		(
			string name,
			string fileName
		)
		{
			Name = name;
			FileName = fileName;
			SetAttachmentContent(fileName);
		}

        /// <summary>
        /// Create new instance of attachment.
        /// </summary>
        public AttachmentInfo
        (
            string name,
            byte[] content
        )
        {
            Name = name;
            Content = content;
        }

        /// <summary>
        /// Set attachment from file.
        /// </summary>
        /// <param name="fileName">File name</param>
        void SetAttachmentContent(string fileName)
		{
			if (Name.NotAssigned())
			{
				Name = Path.GetFileName(fileName);
			}
			Content = File.ReadAllBytes(fileName);
		}

		/// <summary>
		/// Loads attachment content from file.
		/// </summary>
		public void LoadContent()
		{
			if (FileName.NotAssigned())
			{
				throw new Exception("FileName not assigned");
			}
			SetAttachmentContent(FileName);
		}
		#endregion
	}
}
