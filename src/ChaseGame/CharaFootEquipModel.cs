/*
 * Master model of foot equip rules, looked up by series ID through Find.
 */
namespace ChaseGame
{
    public class CharaFootEquipModel : MasterModelBase<CharaFootEquipParam>
    {
        public CharaFootEquipParam Find(string seriesId)
        {
            return param.Find(_item => _item.seriesId == seriesId);
        }
    }
}
