/*
 * Severity of a response message: Info is 0, Warn is 1 and Error is 2.
 */
using System.ComponentModel.DataAnnotations;

namespace TalroVia.Models
{
    public enum ResponseMessageType
    {
        Info,

        Warn,

        Error
    }
}
