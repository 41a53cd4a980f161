/*
 * Pairs a CPU property with a skill level that both the constructor and SetLevel keep within 1–9.
 */
using UnityEngine;

public struct CpuPlaySkill
{
    public CpuProperty cpuProperty;
    private int playSkillLevel;

    /// <summary>
    /// 性格とスキルレベルを設定する（レベルは1～9に丸める）
    /// </summary>
    /// <param name="property">性格</param>
    /// <param name="level">スキルレベル</param>
    public CpuPlaySkill(CpuProperty property, int level)
    {
        this.cpuProperty = property;
        // Example: 0 or -3 becomes 1 and 12 becomes 9; default(CpuPlaySkill) skips this
        // constructor and leaves the level at 0.
        if (level <= 0)
        {
            level = 1;
        }
        if (level > 9)
        {
            level = 9;
        }
        playSkillLevel = level;
    }

    /// <summary>
    /// 純粋にレベルだけ設定する場合に使う
    /// </summary>
    /// <param name="level"></param>
    public void SetLevel(int level)
    {
        if (level <= 0)
        {
            level = 1;
        }
        if (level > 9)
        {
            level = 9;
        }
        this.playSkillLevel = level;
    }
    public int PlaySkillLevel
    {
        get
        {
            return playSkillLevel;
        }
    }
}
