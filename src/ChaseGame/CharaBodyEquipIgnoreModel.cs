/*
 * Master model holding CharaBodyEquipIgnoreParam rows, with no lookup methods of its own.
 */
namespace ChaseGame
{
    public class CharaBodyEquipIgnoreModel : MasterModelBase<CharaBodyEquipIgnoreParam>
    {
    }
}
