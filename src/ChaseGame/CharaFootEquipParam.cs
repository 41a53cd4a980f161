/*
 * Serializable equip rule for one foot-part series, stating which role and which characters may
 * wear it.
 */
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame
{
    [global::System.Serializable]
    public class CharaFootEquipParam
    {
        public CharaFootEquipParam()
        {
            seriesId = "";
            hitoOni = CharaEquipRole.Invalid;
            equipCharacterList = new List<int>();
        }

        /// <summary>
        /// A 0 entry in the list admits every character; otherwise the exact charaID must be
        /// listed.
        /// </summary>
        public bool isEquipChara(int charaID)
        {
            return (equipCharacterList.Contains(charaID) || equipCharacterList.Contains(0));
        }

        /// <summary>
        /// Common accepts any role; otherwise hitoOni must equal the given role exactly.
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
