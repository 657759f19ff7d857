/*
 * Login kinds with implicit values: Domain is 0 and Normal is 1.
 */
namespace Dorlevel.Framework.SsoService.SsoContracts.Enums
{
    public enum LoginType
    {
        Domain,
        Normal
    }
}
