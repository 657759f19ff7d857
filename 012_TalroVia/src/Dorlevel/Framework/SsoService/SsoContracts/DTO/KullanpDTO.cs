/*
 * Carries one application-local user record through the SSO service contract. It holds company,
 * branch, user identity, SSO link, application, group and contact fields. Every property is marked
 * [DataMember], so each one travels with the data contract serializer.
 */
using System;
using System.Runtime.Serialization;

namespace Dorlevel.Framework.SsoService.SsoContracts.DTO;

/// <summary>
/// The data contract serializer reads the [DataMember] attributes, while [Serializable] also lets
/// serializers that work on fields handle the class.
/// </summary>
[Serializable]
[DataContract]
public class KullanpDTO
{
    [DataMember]
    public string Company{ get; set; }   
    /// <summary>
    /// BranchCode is an int here and GroupCode is a string, while LoginDTO types them the other way
    /// round, so copying between the two needs a conversion.
    /// </summary>
    [DataMember]
    public int BranchCode{ get; set; }
    [DataMember]
    public string BranchName{ get; set; }
    [DataMember]
    public int UserNo{ get; set; }
    [DataMember]
    public string UserName{ get; set; }
    [DataMember]
    public string NameSurname{ get; set; }
    [DataMember]
    public string Password{ get; set; }
    [DataMember]
    public bool IsPasswordDecrypted{ get; set; }
    [DataMember]
    public string RowGuid{ get; set; }
    [DataMember]
    public int SsoUserId{ get; set; }
    [DataMember]
    public string SsoUser{ get; set; }
    [DataMember]
    public string AppName { get; set; }
    [DataMember]
    public int AppId { get; set; }

    [DataMember]
    public bool Selected { get; set; }
    [DataMember]
    public bool IsPrimary { get; set; }
    /// <summary>
    /// This flag is nullable, so a record can leave the admin flag unset instead of reporting
    /// false.
    /// </summary>
    [DataMember]
    public bool? SirketAdmin { get; set; }

    [DataMember]
    public bool LimitedInternetUser { get; set; }
    [DataMember]
    public string EmailAdress { get; set; }
    [DataMember]
    public string GroupCode { get; set; }
    [DataMember]
    public string GroupName { get; set; }
    /// <summary>
    /// Kartvizit için
    /// </summary>
    [DataMember]
    public string DomainUsername { get; set; }
    [DataMember]
    public string CardId { get; set; }
    [DataMember]
    public string MobilePhone {get; set; }
}
