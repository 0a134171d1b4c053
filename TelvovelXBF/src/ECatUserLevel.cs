/*
 * Numbered user levels; 1 is skipped, and the values are not bit flags.
 */
namespace Telvovel.XBF
{
    public enum ECatUserLevel
    {
        None = 0,
        Anonymous = 2,
        SalesOffice = 3,
        Privileged = 4,
        Engineering = 5,
        OrdinaryUser = 6,
        Quoting = 7,
        Distributor = 8
    }
}
