/*
 * Describes one login session exchanged with the SSO service: who logged in, from which
 * application, process, machine and address, and when. It also holds authentication state, company
 * and branch context, and an OAuth token. Every property except FromWings is a [DataMember].
 * FromWings is worked out from AppName on each read, so it is not sent, and the receiver
 * recomputes it from the AppName it got.
 */
using System;
using System.Runtime.Serialization;

namespace Dorlevel.Framework.SsoService.SsoContracts.DTO;

[DataContract]
	public class LoginDTO
	{
		[DataMember]
		public int UserId { get; set; }
		[DataMember]
		public string UId { get; set; }
		[DataMember]
		public string Username { get; set; }
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Password { get; set; }
		[DataMember]
		public DateTime LoginDate { get; set; }
		[DataMember]
		public DateTime LastActivityDate { get; set; }
		/// <summary>
		/// CPU usage readings travel as strings, so any comparison or arithmetic on them needs
		/// parsing first.
		/// </summary>
		[DataMember]
		public string CPUUsageNow { get; set; }
		[DataMember]
		public string CPUUsageBefore { get; set; }
		/// <summary>
		/// Pid, AppId and UId together identify a session, and RemoveLoginRequest sends the same
		/// three fields.
		/// </summary>
		[DataMember]
		public int Pid { get; set; }
		[DataMember]
		public int AppId { get; set; }
		[DataMember]
		public string AppName { get; set; }
		[DataMember]
		public bool IsAuthenticated { get; set; }
		[DataMember]
		public string UserSid { get; set; }
		/// <summary>
		/// CheckLoginRequest sends RemoveLoginSessionName alongside UId and AppId to look a login
		/// up.
		/// </summary>
		[DataMember]
		public string RemoteSessionName { get; set; }

		[DataMember]
		public bool PasswordEncrypted { get; set; }
		[DataMember] public string ComputerName { get; set; }
		[DataMember] public string IpAddress { get; set; }
		[DataMember] public string AppVersion { get; set; }
		[DataMember] public bool IsHash { get; set; }
		/// <summary>
		/// MobilREST tarafından login olan
		/// </summary>
		[DataMember]
		public bool IsRest { get; set; }
		/// <summary>
		/// 0 dorlevel user
		/// 1 domain user
		/// </summary>
		[DataMember]
		public int UserType { get; set; }
		/// <summary>
		/// Wings'ten mi geldi?
		/// </summary>
		public bool FromWings => !String.IsNullOrEmpty(AppName) && (AppName.Equals("EphesusWeb", StringComparison.InvariantCultureIgnoreCase) || AppName.Equals("NETDEMIRWEB", StringComparison.InvariantCultureIgnoreCase) || AppName.Equals("NDIWEB", StringComparison.InvariantCultureIgnoreCase));
		/// <summary>
		/// Kullanıcı hangi firmaya bağlandıysa
		/// </summary>
		[DataMember]
		public string Company { get; set; }
		/// <summary>
		/// BranchCode is a string here but an int in KullanpDTO, and GroupCode below is an int here
		/// but a string there.
		/// </summary>
		[DataMember]
		public string BranchCode { get; set; }
		[DataMember]
		public bool LogUsage { get; set; }
		[DataMember]
		public int GroupCode { get; set; }
		[DataMember]
		public string IdmUserId { get; set; } //Idm'deki kullanici
											  /// <summary>
											  /// Oauth login için sso tarafında oluşturulan token bilgisi
											  /// </summary>
		[DataMember]
		public string TokenValue { get; set; }
	}
