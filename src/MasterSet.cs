/*
 * A ScriptableObject that groups the game's master data models into one asset, created from the
 * editor menu ScriptableObjects/MasterSet. Each field points to one model asset assigned in the
 * Inspector. Code reads tables through these field names, so renaming a field breaks both its
 * callers and the stored reference.
 */
using UnityEngine;

using ChaseGame;

// データリストまとめ用
[CreateAssetMenu(fileName = "MasterSet", menuName = "ScriptableObjects/MasterSet", order = 1)]
public class MasterSet : ScriptableObject
{
    /// <summary>
    /// Public fields are serialized by Unity already; the attribute only states it, and removing it
    /// changes nothing.
    /// </summary>
    [SerializeField]
    public ChaseGame.AbilityModel AbilityData;

    [SerializeField]
    public ChaseGame.BattleItemModel BattleItem;

    [SerializeField]
    public ChaseGame.CharaBodyModel CharaBody;

    [SerializeField]
    public ChaseGame.CharaBodyEquipModel CharaBodyEquip;

    [SerializeField]
    public ChaseGame.CharaDataModel CharaData;

    [SerializeField]
    public ChaseGame.CharaFootModel CharaFoot;

    [SerializeField]
    public ChaseGame.CharaFootEquipModel CharaFootEquip;

    [SerializeField]
    public ChaseGame.CharaHeadModel CharaHead;

    [SerializeField]
    public ChaseGame.CharaHeadAccModel CharaHeadAcc;

    [SerializeField]
    public ChaseGame.CharaHeadAccEquipModel CharaHeadAccEquip;

    [SerializeField]
    public ChaseGame.CharaOthersModel CharaOthers;

    [SerializeField]
    public ChaseGame.CharaOthersEquipModel CharaOthersEquip;

    [SerializeField]
    public ChaseGame.CharaWeaponModel CharaWeapon;

    [SerializeField]
    public ChaseGame.CharaWeaponEquipModel CharaWeaponEquip;

    /// <summary>
    /// This field name starts in lowercase, unlike the others; callers must use this exact
    /// spelling.
    /// </summary>
    [SerializeField]
    public ChaseGame.AdditionalGachaItemModel additionalGachaItem;

    [SerializeField]
    public ChaseGame.ChatDataModel Chat;

    [SerializeField]
    public ChaseGame.ChatDefaultPresetDataModel ChatDefaultPreset;

    [SerializeField]
    public ChaseGame.ComParameterModel ComParameter;

    [SerializeField]
    public ChaseGame.ConsumeItemModel ConsumeItem;

    /// <summary>
    /// The field name differs from its type name, so look it up as EXPTable.
    /// </summary>
    [SerializeField]
    public ChaseGame.ExperiencePointModel EXPTable;

    [SerializeField]
    public ChaseGame.MedalDataModel Medal;

    [SerializeField]
    public ChaseGame.SkillDataModel SkillData;

    [SerializeField]
    public ChaseGame.TipsModel Tips;

    [SerializeField]
    public ChaseGame.BalloonTipsModel BalloonTips;


    /// <summary>
    /// Each added table needs a field here and an assigned asset in the MasterSet asset, or it
    /// reads as null.
    /// </summary>
    [SerializeField]
    public ChaseGame.EmoteModel Emote;

    [SerializeField]
    public ChaseGame.ShogoModel Shogo;

    [SerializeField]
    public ChaseGame.BGMItemModel Bgm;

    [SerializeField]
    public ChaseGame.LevelBonusModel LevelBonus;

    [SerializeField]
    public ChaseGame.StageDataModel StageData;

    [SerializeField]
    public ChaseGame.BirthdayDataModel BirthdayData;

    [SerializeField]
    public ChaseGame.SakasamaTowerModel SakasamaTowerData;

    [SerializeField]
    public ChaseGame.TrophyModel Trophy;

    [SerializeField]
    public ChaseGame.MissionModel Mission;

    [SerializeField]
    public ChaseGame.MissionRewardModel MissionReward;
}
