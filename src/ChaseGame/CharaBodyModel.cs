/*
 * Queries body part master rows by ID or by series. It also lists the bodies a user owns that a
 * given character may wear, optionally checked against a game role and narrowed to items still
 * marked new. Ownership comes from UserPossessionData, and wearability comes from the
 * CharaBodyEquipModel row that shares the body's seriesId. The results are deferred LINQ queries,
 * so both sources are read at enumeration time.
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
    public class CharaBodyModel : MasterModelBase<CharaBodyParam>
    {
        /// <summary>
        /// IDで検索
        /// </summary>
        public CharaBodyParam FindById(string id)
        {
            return param.Find(_item => _item.id == id);
        }

        /// <summary>
        /// シリーズIDで検索
        /// </summary>
        public List<CharaBodyParam> FindBySeriesId(string seriesId)
        {
            return param.FindAll(_item => _item.seriesId == seriesId);
        }

        /// <summary>
        /// 特定のキャラで装着可能なボディ一覧
        /// </summary>
        public IEnumerable<CharaBodyParam> WherePossession(CharaBodyEquipModel equip, UserPossessionData data, int charaID)
        {
            IEnumerable<CharaBodyParam> list = param
                .Where(x => data.GetAccessaryPossession(x.id))
                .Where(x =>
                {
                    // A body whose series has no equip row is dropped; otherwise the row's
                    // character list, with 0 as a wildcard, decides.
                    CharaBodyEquipParam equipParam = equip.Find(x.seriesId);
                    bool ret = equipParam != null ? equipParam.isEquipChara(charaID) : false;
                    return ret;
                });

            return list;
        }

        /// <summary>
        /// 特定のキャラで装着可能なボディ一覧
        /// </summary>
        public IEnumerable<CharaBodyParam> WherePossession(CharaBodyEquipModel equip, UserPossessionData data, int charaID, GameConstants.Role role)
        {
            IEnumerable<CharaBodyParam> list = param
                .Where(x => data.GetAccessaryPossession(x.id))
                .Where(x =>
                {
                    CharaBodyEquipParam equipParam = equip.Find(x.seriesId);
                    if (equipParam != null)
                    {
                        // Hito rules fit only the Getter role, Oni rules only Chaser, and Common
                        // rules any role; Invalid rules never pass. Only after this check is the
                        // character list consulted.
                        if ((equipParam.hitoOni == CharaEquipRole.Hito && role == GameConstants.Role.Getter) ||
                            (equipParam.hitoOni == CharaEquipRole.Oni && role == GameConstants.Role.Chaser) ||
                             equipParam.hitoOni == CharaEquipRole.Common)
                        {
                            bool ret = equipParam != null ? equipParam.isEquipChara(charaID) : false;
                            return ret;
                        }
                    }
                    return false;
                });

            return list;
        }

        /// <summary>
        /// 特定のキャラで新規装着可能なボディ一覧
        /// </summary>
        public IEnumerable<CharaBodyParam> WhereNewPossession(CharaBodyEquipModel equip, UserPossessionData data, int charaID)
        {
            // Uses the same character filter as the three-argument WherePossession, keeping only
            // items the user data still flags as new.
            IEnumerable<CharaBodyParam> list = WherePossession(equip, data, charaID).Where(x => data.IsAccessaryNew(x.id));

            return list;
        }

        /// <summary>
        /// 特定のキャラで新規装着可能なボディ一覧
        /// </summary>
        public IEnumerable<CharaBodyParam> WhereNewPossession(CharaBodyEquipModel equip, UserPossessionData data, int charaID, GameConstants.Role role)
        {
            // Adds the new-item flag on top of the role-aware filter.
            IEnumerable<CharaBodyParam> list = WherePossession(equip, data, charaID, role).Where(x => data.IsAccessaryNew(x.id));

            return list;
        }
    }
}
