/*
 * Holds a CPU's per-behaviour skill levels and thinking speed, filled by one of three setters.
 * Each CpuPlaySkill clamps its level to 1–9, but CpuThinkSpeedLevel is stored as given.
 */
using ChaseGame;
using System;
using UnityEngine;

public struct CpuPersonalityData
{
    public CpuPlaySkill HitoEscapeAttack { get; set; }
    public CpuPlaySkill HitoCollectKey { get; set; }

    public CpuPlaySkill HitoUseItem { get; set; }


    public CpuPlaySkill OniDefence { get; set; }
    public CpuPlaySkill OniChase { get; set; }
    public CpuPlaySkill OniUseSkill { get; set; }

    public int CpuThinkSpeedLevel { get; set; }

    /// <summary>
    /// Being struct methods, these setters change only the instance they are called on, so calling
    /// them on a copy leaves the original unchanged.
    /// </summary>
    public void SetParam(int baseLv,int escapeLv,int collectLv,int useItemLv,int chaseLv,int defenceLv,int useSkillLv)
    {
        // All six behaviours share the Normal property and differ only in level.
        CpuProperty normal = CpuProperty.Normal;
        this.HitoEscapeAttack = new CpuPlaySkill(normal, escapeLv);
        this.HitoCollectKey = new CpuPlaySkill(normal, collectLv);
        this.HitoUseItem = new CpuPlaySkill(normal, useItemLv);
        this.OniChase = new CpuPlaySkill(normal, chaseLv);
        this.OniDefence = new CpuPlaySkill(normal, defenceLv);
        this.OniUseSkill = new CpuPlaySkill(normal, useSkillLv);
        this.CpuThinkSpeedLevel = baseLv;
    }

    /// <summary>
    /// 全項目を固定レベル4で設定する
    /// </summary>
    public void SetRandomParam()
    {
        int lv = 4;
        CpuProperty normal = CpuProperty.Normal;
        this.HitoEscapeAttack = new CpuPlaySkill(normal, lv);
        this.HitoCollectKey = new CpuPlaySkill(normal, lv);
        this.HitoUseItem = new CpuPlaySkill(normal, lv);
        this.OniChase = new CpuPlaySkill(normal, lv);
        this.OniDefence = new CpuPlaySkill(normal, lv);
        this.OniUseSkill = new CpuPlaySkill(normal, lv);
        this.CpuThinkSpeedLevel = lv;
    }
    /// <summary>
    /// チュートリアル用の性格とランダムなレベルを設定し、思考速度は10にする
    /// </summary>
    public void SetTutorialParam()
    {
        // Integer Random.Range excludes the maximum, so lv is 1 to 9.
        int lv = UnityEngine.Random.Range(1, 10);
        CpuProperty tutorial = CpuProperty.Tutorial;
        this.HitoEscapeAttack = new CpuPlaySkill(tutorial, lv);
        this.HitoCollectKey = new CpuPlaySkill(tutorial, lv);
        this.OniChase = new CpuPlaySkill(tutorial, lv);
        this.OniDefence = new CpuPlaySkill(tutorial, lv);
        // HitoUseItem and OniUseSkill are not assigned here and keep whatever values they held
        // before.
        this.CpuThinkSpeedLevel = 10;
    }
}
