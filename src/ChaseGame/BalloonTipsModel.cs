/*
 * Unity ScriptableObject asset holding a list of tip rows, each with an image path, title, text
 * and a spare type value. It keeps its own param list instead of deriving from MasterModelBase.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
    public class BalloonTipsModel : ScriptableObject
    {
        [global::System.Serializable]
        public class Param
        {
            public int id;                          //ID
            public string image_path;               //画像
            public string title;                    //小見出し
            public string info_text;                //説明文
            public int type;                        //汎用的なタイプ想定の予備領域
        }

        // リストの宣言
        public List<Param> param = new List<Param>();
    }
}
