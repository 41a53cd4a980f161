/*
 * Master model of body equip rules, looked up by series ID through Find.
 */
namespace ChaseGame
{
    public class CharaBodyEquipModel : MasterModelBase<CharaBodyEquipParam>
    {
        public CharaBodyEquipParam Find(string seriesId)
        {
            return param.Find(_item => _item.seriesId == seriesId);
        }
    }
}
