/*
 * Queries foot-part master rows by ID or by series. It also lists the foot parts a user owns that
 * a character may wear, optionally checked against a game role and narrowed to items still flagged
 * new. Ownership is read from UserPossessionData, and wearability from the CharaFootEquipModel row
 * with the same seriesId. The queries are deferred, so these sources are read when the result is
 * enumerated.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;

namespace ChaseGame
{
    /// <summary>
    /// キャラごとに必要なパラメータを持っています
    /// </summary>
    public class CharaFootModel : MasterModelBase<CharaFootParam>
    {
        /// <summary>
        /// IDで検索
        /// </summary>
        public CharaFootParam FindById(string id)
        {
            return param.Find(_item => _item.id == id);
        }

        /// <summary>
        /// シリーズIDで検索
        /// </summary>
        public List<CharaFootParam> FindBySeriesId(string seriesId)
        {
            return param.FindAll(_item => _item.seriesId == seriesId);
        }

        /// <summary>
        /// 特定のキャラで装着可能な足パーツ一覧
        /// </summary>
        public IEnumerable<CharaFootParam> WherePossession(CharaFootEquipModel equip, UserPossessionData data, int charaID)
        {
            IEnumerable<CharaFootParam> list = param
                .Where(x => data.GetAccessaryPossession(x.id))
                .Where(x =>
                {
                    // A foot part without an equip row for its series is excluded; otherwise the
                    // character list, with 0 as a wildcard, decides.
                    CharaFootEquipParam equipParam = equip.Find(x.seriesId);
                    return equipParam != null ? equipParam.isEquipChara(charaID) : false;
                });

            return list;
        }

        /// <summary>
        /// 特定のキャラで装着可能な足パーツ一覧
        /// </summary>
        public IEnumerable<CharaFootParam> WherePossession(CharaFootEquipModel equip, UserPossessionData data, int charaID, GameConstants.Role role)
        {
            IEnumerable<CharaFootParam> list = param
                .Where(x => data.GetAccessaryPossession(x.id))
                .Where(x =>
                {
                    CharaFootEquipParam equipParam = equip.Find(x.seriesId);
                    if (equipParam != null)
                    {
                        // Hito pairs with Getter, Oni with Chaser, and Common with any role; a
                        // rule left at Invalid never passes, so such parts are excluded.
                        if ((equipParam.hitoOni == CharaEquipRole.Hito && role == GameConstants.Role.Getter) ||
                            (equipParam.hitoOni == CharaEquipRole.Oni && role == GameConstants.Role.Chaser) ||
                             equipParam.hitoOni == CharaEquipRole.Common)
                        {
                            return equipParam.isEquipChara(charaID);
                        }
                    }
                    return false;
                });

            return list;
        }

        /// <summary>
        /// Narrows the character-only filter to items the user data still marks as new.
        /// </summary>
        public IEnumerable<CharaFootParam> WhereNewPossession(CharaFootEquipModel equip, UserPossessionData data, int charaID)
        {
            IEnumerable<CharaFootParam> list = WherePossession(equip, data, charaID).Where(x => data.IsAccessaryNew(x.id));

            return list;
        }

        /// <summary>
        /// Narrows the role-aware filter to items still marked as new.
        /// </summary>
        public IEnumerable<CharaFootParam> WhereNewPossession(CharaFootEquipModel equip, UserPossessionData data, int charaID, GameConstants.Role role)
        {
            IEnumerable<CharaFootParam> list = WherePossession(equip, data, charaID, role).Where(x => data.IsAccessaryNew(x.id));

            return list;
        }
    }
}
