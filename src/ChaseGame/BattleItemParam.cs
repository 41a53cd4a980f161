/*
 * Serializable battle item row. The constructor sets id to 0 and every string field to an empty
 * string, so a new instance has no null strings.
 */
namespace ChaseGame
{
    [global::System.Serializable]
    public class BattleItemParam
    {
        public BattleItemParam()
        {
            id = 0;
            name = "";
            icon = "";
            model = "";
            explain = "";
        }
        public int id;                          //ID
        public string name;                     //名前
        public string icon;                     //アイコン[エディット用に書いています]
        public string model;                    //モデル
        public string explain;                  //説明
    }
}
