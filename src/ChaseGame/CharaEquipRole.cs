/*
 * Role a character item can be equipped under; zero forbids equipping.
 */
namespace ChaseGame
{
    public enum CharaEquipRole
    {
        Invalid = 0, // 装備不可

        Hito = 1,    // Hito装備(Hito/Commonにのみ)
        Oni = 2,     // Oni装備(Oni/Commonにのみ)
        Common = 3,  // ひとかOniの片方だけ装備可能(Hito/Commonにのみ)
    }
}
