/*
 * Master model of head accessory equip rules, looked up by series ID through Find.
 */
namespace ChaseGame
{
    public class CharaHeadAccEquipModel : MasterModelBase<CharaHeadAccEquipParam>
    {
        public CharaHeadAccEquipParam Find(string seriesId)
        {
            return param.Find(_item => _item.seriesId == seriesId);
        }
    }
}
