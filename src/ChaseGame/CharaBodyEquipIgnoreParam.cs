/*
 * Serializable row pairing a long id with a list of character IDs; the constructor starts that
 * list empty rather than null.
 */
using System.Collections.Generic;

namespace ChaseGame
{
    [global::System.Serializable]
    public class CharaBodyEquipIgnoreParam
    {
        public CharaBodyEquipIgnoreParam()
        {
            id = 0;
            equipCharacterList = new List<int>();
        }
        public long id;               //ID
        public List<int> equipCharacterList;    //装備可能キャラ
    }
}
