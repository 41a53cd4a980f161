/*
 * Serializable row for one foot part, tied to its equip rule by seriesId. The constructor sets the
 * IDs and texts to empty strings, the name and reading to "unknown", and both enable and isDefault
 * to false.
 */
namespace ChaseGame
{
    [global::System.Serializable]
    public class CharaFootParam
    {
        public CharaFootParam()
        {
            id = "";
            seriesId = "";
            name = "unknown";
            phonetic = "unknown";
            explain = "";
            prefabHint = "";
            enable = false;
            isDefault = false;
        }

        public string id;               //ID
        public string seriesId;         //ユニークID
        public string name;             //パーツ名称
        public string phonetic;         //パーツ名称の読み方
        public string explain;          //説明文
        public string prefabHint;       //プレファブのヒント情報(流用情報表示用)
        public bool enable;             //表示するか否か
        public bool isDefault;          //初期装備など、デフォルト装備時に利用する
    }
}
