/*
 * Three positions: trpSelect is 0, trpWhere is 1 and trpOrder is 2.
 */
namespace TalroVia.Models
{
    public enum TopRowPos
    {
        trpSelect,
        trpWhere,
        trpOrder
    }
}
