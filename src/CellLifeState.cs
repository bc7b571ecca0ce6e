/*
 * Four cell life states: birth, survival, death and remaining dead.
 */
namespace CellularWarfare
{
    public enum CellLifeState
    {
        Birth, Survival, Death, RemainDead
    };
}
