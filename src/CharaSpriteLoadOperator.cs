using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラスプライトロードオペレーションクラス
/// </summary>
public class CharaSpriteLoadOperator : ContentsAssetLoadOperator<IList<Sprite>>
{
    string m_SpriteName;
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="spriteName">スプライト名</param>
    public CharaSpriteLoadOperator(string spriteName)
    {
        // The name is kept and matched on every read of sprite, not once at load.
        m_SpriteName = spriteName;
    }
    /// <summary>
    /// プロパティ:スプライト取得
    /// </summary>
    public Sprite sprite { get { return ContentsAssetLoader.SearchSprite(resource, m_SpriteName); } }
}
