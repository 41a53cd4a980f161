/*
 * Categories a BGM item can belong to; zero means none.
 */
namespace ChaseGame
{
    public enum BGMItemCategory
    {
        NONE = 0,
        DEFAULT = 1,
        SDVX_COLABO = 2,
        IIDX_COLABO = 3,
        GACHA = 4,
        EVENT = 5,
        SHOP = 6,
    }
}
