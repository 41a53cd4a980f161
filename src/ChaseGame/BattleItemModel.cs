/*
 * Master model for battle items; FindById returns the first param entry whose id equals the given
 * value.
 */
namespace ChaseGame
{
    /// <summary>
    /// キャラごとに必要なパラメータを持っています
    /// </summary>
    public class BattleItemModel : MasterModelBase<BattleItemParam>
    {
        /// <summary>
        /// 指定したIDのバトルアイテムを取得する
        /// </summary>
        public BattleItemParam FindById(int id)
        {
            return param.Find(_item => _item.id == id);
        }
    }
}
