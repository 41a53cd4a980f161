/*
 * Holds three ability-enable flags, all false at construction; Serialize returns 1 whatever they
 * hold, and Deserialize reads nothing.
 */
using UnityEngine;

using ChaseGame;

/// <summary>
/// アビリティに関する固有のデータ
/// </summary>
public class AbilitySyncData
{
    // 格納データ
    public bool[] abilityEnables;

    public AbilitySyncData()
    {
        abilityEnables = new bool[3];
    }

    public byte Serialize()
    {
        byte ret = 1;

        return ret;
    }

    public void Deserialize()
    {

    }
}
