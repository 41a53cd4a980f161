/*
 * Serializable trophy record with season, color, name and asset paths, plus a model class adding
 * no members to MasterModelBase.
 */
using System;

namespace ChaseGame
{
    /// <summary>
    /// トロフィーマスタデータ
    /// </summary>
    [Serializable()]
    public class TrophyParam
    {
        public string id;
        public int season;
        public TrophyColor color;
        public string name;
        public string spriteAsset;
        public string modelAsset;
    }

    /// <summary>
    /// トロフィーマスタモデル
    /// </summary>
    public class TrophyModel : MasterModelBase<TrophyParam>
    {
    }

}
