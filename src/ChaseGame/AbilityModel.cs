/*
 * Looks up ability master rows by ID and lists the abilities a user holds for a character,
 * optionally only the ones still marked new. The lists are lazy LINQ queries, so user data is read
 * only when they are enumerated.
 */
using ChaseGame.UserData;
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame
{
    public class AbilityModel : MasterModelBase<AbilityParam>
    {
        public const int NONE_ABILITY_ID = 1;
        /// <summary>
        /// An unknown ID falls back to the NONE_ABILITY_ID row; if that row is absent as well,
        /// FirstOrDefault returns null.
        /// </summary>
        public AbilityParam GetAbilityData(int abilityID)
        {
            AbilityParam _param = param.FirstOrDefault(x => x.abilityID == abilityID);
            if (_param == null)
            {
                _param = param.FirstOrDefault(x => x.abilityID == NONE_ABILITY_ID);
            }
            return _param;
        }
        public IEnumerable<AbilityParam> WherePossession(UserPossessionData data, CharaDataParam chara)
        {
            // A row qualifies in either of two ways: it is a Common-category ability listed in the
            // character's abilityIDs, or the user has mastered it, whatever its category.
            IEnumerable<AbilityParam> list = param.Where(x =>
                ( chara.abilityIDs.Contains(x.abilityID) && x.category == GameConstants.AbilityCategory.Common) ||
                data.IsAbilityMaster(x.abilityID));
            return list;
        }
        public IEnumerable<AbilityParam> WhereNewPossession(UserPossessionData data, CharaDataParam chara)
        {
            IEnumerable<AbilityParam> list = WherePossession(data, chara).Where(x => data.IsAbilityNew(x.abilityID));
            return list;
        }
    }
}
