using System.Linq;

namespace ChaseGame
{
    /// <summary>
    /// 各キャラの誕生日データ
    /// </summary>
    [global::System.Serializable]
    public class BirthdayDataParam
    {
        public string id;                 //キーワード
        public int chara_id;              //キャラID
        public string comment1;           //喋るセリフ（１）
        public string comment2;           //喋るセリフ（２）
        public string reward1;            //報酬アイテム１
        public string reward2;            //報酬アイテム２
        public string reward3;            //報酬アイテム３
    }

    /// <summary>
    /// 誕生日データを制御するクラス
    /// </summary>
    public class BirthdayDataModel : MasterModelBase<BirthdayDataParam>
    {
        /// <summary>
        /// id(string)をキーにしてデータを検索
        /// </summary>
        /// 見つからない場合はnullを返す
        public BirthdayDataParam Find(string id)
        {
            // A row whose id is null makes CompareTo throw a NullReferenceException. Matching is
            // culture-sensitive, unlike ==.
            return param.FirstOrDefault(x => x.id.CompareTo(id) == 0);
        }
    }
}
