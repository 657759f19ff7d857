/*
 * Database providers with explicit values: MsSql is 0, Oracle is 2 and Postgre is 4.
 */
using System.ComponentModel.DataAnnotations;
using Dorlevel.Framework.SsoService.SsoContracts.Enums;

namespace TalroVia.Models
{
    public enum DbProviderType
    {
        MsSql = 0,

        Oracle = 2,

        Postgre = 4
    }
}
