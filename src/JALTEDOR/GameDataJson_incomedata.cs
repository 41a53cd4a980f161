using System;
using UnityEngine;

namespace JALTEDOR
{
    /// <summary>
    /// Field names are the JSON keys of the incomedata record; renaming one changes what the server
    /// receives.
    /// </summary>
    [Serializable]
    public class GameDataJson_incomedata
    {
        /// <summary>
        /// コイン投入数
        /// </summary>
        public int credit;
        /// <summary>
        /// コインの料金
        /// </summary>
        public int credit_price;
        /// <summary>
        /// ぱせりカード投入料金
        /// </summary>
        public int paseli;
        /// <summary>
        /// ゲームプレイ回数
        /// </summary>
        public int play_num;
        /// <summary>
        /// ガチャボタン回数
        /// </summary>
        public int gacha_num;
        /// <summary>
        /// コンティニュー回数
        /// </summary>
        public int continue_num;
        /// <summary>
        /// ゲームオーバー延長回数
        /// </summary>
        public int extention_num;
        /// <summary>
        /// Filled from the caller's coin2credit argument without change.
        /// </summary>
        public int coin2credit;
        public int up2credit;
    }
}
