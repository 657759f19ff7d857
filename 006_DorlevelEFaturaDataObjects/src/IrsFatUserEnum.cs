/*
 * Two user kinds: userEfat, which is the default (0), and userEIrs (1).
 */
namespace Dorlevel.EFatura.DataObjects
{
    public enum IrsFatUserEnum
    {
        userEfat,
        
        userEIrs,
    }
}
