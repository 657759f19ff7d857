using System.Runtime.Serialization;

namespace Dorlevel.Framework.SsoService.SsoContracts.DTO;

/// <summary>
/// An application's settings record. Settings is a JSON text that each caller reads into its own
/// model.
/// </summary>
[DataContract]
public class SsoAppSettingsDTO
{
    [DataMember]
    public int AppId { get; set; }
    [DataMember]
    public string Settings { get; set; }
}
