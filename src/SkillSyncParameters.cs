/*
 * Packs a player's skill sync state into one ulong and unpacks it again: two gauge bytes, five
 * active-skill bytes and one unused byte. SkillSyncParameters separately quantises one rate into a
 * single byte.
 */
using ChaseGame;
using UnityEngine;
using System;
using UnityEngine.Events;

public class SkillSyncActives
{
    public GameConstants.Skill CurrentSkill;

    //スキルごとに0-100のゲージ現在量
    public int[] SkillGauges;
    public GameConstants.Skill[] ActiveSkills;
    //スキルの状態 0-3:State
    public PlayerSkillState.State[] SkillStates;
    //スキルごとの発動ID 0-15:カウント
    public int[] SkillActiveIds;
    //スキルごとの有効性
    public bool[] SkillEnableIds;
    public byte ActiveSkillParam;

    private byte[] tmpActiveSkillSerialize;

    public SkillSyncActives()
    {
        this.SkillGauges = new int[2];
        // 8 bytes, minus 2 gauge bytes, minus 1 spare byte, leaves 5 active-skill slots.
        var anotherNum = (8 - this.SkillGauges.Length - 1);
        this.ActiveSkills = new GameConstants.Skill[anotherNum];
        this.SkillStates = new PlayerSkillState.State[anotherNum];
        this.SkillActiveIds = new int[anotherNum];
        this.SkillEnableIds = new bool[this.SkillActiveIds.Length];
        this.tmpActiveSkillSerialize = new byte[8];
    }

    public ulong Serialize()
    {
        Array.Clear(this.tmpActiveSkillSerialize, 0, this.tmpActiveSkillSerialize.Length);
        int setData = 0;
        for (int idx = 0; idx < this.SkillGauges.Length; idx++)
        {
            // Each gauge keeps its low 7 bits, and the top bit flags the current skill; for
            // example, a gauge of 100 on the current skill gives 0xE4.
            setData = (byte)(this.SkillGauges[idx] & 0b0111_1111);
            setData |= (byte)(this.CurrentSkill == (GameConstants.Skill)idx ? 0b1000_0000 : 0);
            this.tmpActiveSkillSerialize[idx] = (byte)setData;
        }

        if (this.ActiveSkills != null)
        {
            setData = 0;
            for (int idx = 0; idx < this.ActiveSkills.Length; idx++)
            {
                // Bit 0 says whether a skill is set, bits 1-2 hold the state, bits 3-6 the
                // activation id and bit 7 the enable flag. For example, a set skill in state 2
                // with id 5, enabled, gives 1 + 4 + 40 + 128 = 173.
                setData = this.ActiveSkills[idx] == 0 ? 0 : 1;
                setData |= ((int)this.SkillStates[idx] & 0b11) << 1;
                setData |= (this.SkillActiveIds[idx] & 0b1111) << 3;
                setData |= this.SkillEnableIds[idx] ? 0b1000_0000 : 0;
                this.tmpActiveSkillSerialize[this.SkillGauges.Length + idx] = (byte)setData;
            }
        }
        // Byte 7 stays zero from the clear above; the byte order follows BitConverter.
        return BitConverter.ToUInt64(this.tmpActiveSkillSerialize, 0);
    }

    public void Deserialize(ulong ulSkill)
    {
        byte[] ary = BitConverter.GetBytes(ulSkill);
        for (int idx = 0; idx < this.SkillGauges.Length; idx++)
        {
            this.SkillGauges[idx] = ary[idx] & 0b0111_1111;
            if ((ary[idx] & 0b1000_0000) != 0)
            {
                // If no gauge byte has its top bit set, CurrentSkill keeps its previous value.
                this.CurrentSkill = (GameConstants.Skill)idx;
            }
        }
        int data = 0;
        for (int idx = 0; idx < this.ActiveSkills.Length; idx++)
        {
            data = ary[this.SkillGauges.Length + idx];

            // Only the set/unset bit travels, so each slot comes back as skill value 0 or 1 rather
            // than the original skill.
            this.ActiveSkills[idx] = (GameConstants.Skill)((data & 0b01) == 0 ? 0 : 1);
            this.SkillStates[idx] = (PlayerSkillState.State)((data >> 1) & 0b11);
            this.SkillActiveIds[idx] = (data >> 3) & 0b1111;
            this.SkillEnableIds[idx] = (data >> 7) != 0 ? true : false;
        }
    }
}

public class SkillSyncParameters
{
    public float EnkiCursedRate { get; set; }

    public byte SerializeEnkiCursedRate()
    {
        // The rate is expected to be in 0..1; for example, 0.5 becomes 127 after truncation and
        // reads back as about 0.498.
        return (byte)(255f * this.EnkiCursedRate);
    }
    public void DeserializeEnkiCursedRate(byte bVal)
    {
        this.EnkiCursedRate = bVal / 255f;
    }
}
