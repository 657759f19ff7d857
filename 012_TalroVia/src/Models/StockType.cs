/*
 * Stock kinds, where Material is 0 and Service is 1.
 */
using System.ComponentModel.DataAnnotations;

namespace TalroVia.Models
{
    public enum StockType
    {
        Material,

        Service
    }
}
