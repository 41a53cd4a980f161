/*
 * Resolves BGM master rows by ID, with a default fallback, and lists the tracks a user owns,
 * optionally only those marked new.
 */
using ChaseGame.UserData;
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame
{
    public class BGMItemModel : MasterModelBase<BGMItemParam>
    {
        public BGMItemParam GetBGMItemData(int bgmID)
        {
            // INVALID_ID (-1) means no track and returns null without a lookup. Any other unknown
            // ID, say 5, falls back to the DEFAULT_ID (101) row.
            if (bgmID == BGMItemParam.INVALID_ID)
            {
                return null;
            }
            BGMItemParam _param = param.FirstOrDefault(x => x.id == bgmID);
            if (_param == null)
            {
                _param = param.FirstOrDefault(x => x.id == BGMItemParam.DEFAULT_ID);
            }
            return _param;
        }
        public IEnumerable<BGMItemParam> WherePossession(UserPossessionData data)
        {
            IEnumerable<BGMItemParam> list = param.Where(x => data.GetBGMPossession(x.id));
            return list;
        }
        public IEnumerable<BGMItemParam> WhereNewPossession(UserPossessionData data)
        {
            IEnumerable<BGMItemParam> list = WherePossession(data).Where(x => data.IsBGMNew(x.id));
            return list;
        }
    }
}
