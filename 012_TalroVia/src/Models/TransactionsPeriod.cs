using System.ComponentModel.DataAnnotations;

namespace TalroVia.Models
{
    /// <summary>
    /// Transaction windows numbered 0 to 4 in declared order, with Last10 first.
    /// </summary>
    public enum TransactionsPeriod
    {
        Last10,

        Today,

        Weekly,

        HalfMonth,

        Monthly
    }
}
