using UnityEngine;

namespace Katana
{
    /// <summary>
    /// 整列コンテナのインターフェース
    /// コンポーネントにつけるインターフェース
    /// </summary>
    public interface IAlignedContainer
    {
        /// <summary>
        /// ヘッダー最初の隙間
        /// </summary>
        float HeaderPadding { get; }

        /// <summary>
        /// フッター最後の隙間
        /// </summary>
        float FooterPadding { get; }

        /// <summary>
        /// 間隔
        /// </summary>
        float Spacing { get; }

        /// <summary>
        /// 1アイテムの歩数
        /// </summary>
        float Stride { get; }

        /// <summary>
        /// スクロール方向に対して何個並べるか
        /// </summary>
        int ScrollOrientedCount { get; }
    }
}
