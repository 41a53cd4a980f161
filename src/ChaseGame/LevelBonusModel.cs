/*
 * Holds the level-cap break bonus item granted to a character at a given level, looked up by both
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame
{
    /// <summary>
    /// マスタ：レベル限界突破ボーナスデータ
    /// </summary>
    [Serializable]
    public class LevelBonusParam
    {
        public int character;
        public int level;
        public string item;
    }

    /// <summary>
    /// ScriptableObject：レベル限界突破ボーナスデータ
    /// </summary>
    public class LevelBonusModel : MasterModelBase<LevelBonusParam>
    {
        public LevelBonusParam Query(int level, int character)
        {
            List<LevelBonusParam> l = param;
            // A null param yields null, as does no match; otherwise the first row matching both
            // values is returned.
            return l?.FirstOrDefault(e => e.character == character && e.level == level);
        }
    }
} // namespace ChaseGame
