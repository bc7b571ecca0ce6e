/*
 * Three cell kinds: Normal, Enemy and Null.
 */
namespace CellularWarfare
{
    public enum CellType
    {
        Normal, Enemy, Null
    };
}
