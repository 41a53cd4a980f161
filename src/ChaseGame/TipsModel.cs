/*
 * Serializable tip record with an icon path, title, text and role, plus a model class that adds no
 * members of its own to MasterModelBase.
 */
using System;
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame
{
    [global::System.Serializable]
    public class TipsParam
    {
        public int   id;                // ＩＤ
        public string   icon_path;      // アイコン
        public string   title;          // タイトル
        public string   main_text;      // インフォメーションテキスト
        public GameConstants.Role role;           // 種別
    }

    public class TipsModel: MasterModelBase<TipsParam>
    {
    }

}
