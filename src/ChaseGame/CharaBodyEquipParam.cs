/*
 * Serializable equip rule for one body series, stating which role and which characters may wear
 * it.
 */
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame
{
    [global::System.Serializable]
    public class CharaBodyEquipParam
    {
        public CharaBodyEquipParam()
        {
            seriesId = "";
            hitoOni = CharaEquipRole.Invalid;
            equipCharacterList = new List<int>();
        }

        /// <summary>
        /// A 0 entry works as a wildcard: with the list {0}, isEquipChara(7) is true.
        /// </summary>
        public bool isEquipChara(int charaID)
        {
            return (equipCharacterList.Contains(charaID) || equipCharacterList.Contains(0));
        }

        /// <summary>
        /// Common matches every role, while Invalid, the constructor default, matches only Invalid.
        /// </summary>
        public bool isEquipRole(CharaEquipRole role)
        {
            return (this.hitoOni == role || this.hitoOni == CharaEquipRole.Common);
        }

        public string seriesId;                         //ユニークID
        public CharaEquipRole hitoOni;                  //人か鬼か
        public List<int> equipCharacterList;            //装備可能キャラ
    }
}
