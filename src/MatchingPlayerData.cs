using System.Linq;
using ChaseGame;
using ChaseGame.UserData;

/// <summary>
/// A matched player: the cabinet's player from its own data, or a CPU seat from a row of the COM
/// parameter master.
/// </summary>
public class MatchingPlayerData : IMatchingPlayerDataStore.IMatchingPlayerData
{
    /// <summary>The cabinet's player: its name, selected character and that character's title, design, skills, abilities and chats.</summary>
    public MatchingPlayerData(XrpcDataManager data)
    {
        var cc = data.CharaCustomize;
        var pd = data.PossessionData;
        IsHuman = true;
        Name = data.UserCustomize.Name;
        HideName = data.UserCustomize.GetHideNameBattleMyself();
        MatchingRank = data.UserPlay.MatchingRank;
        CharaId = data.UserCustomize.SelectCharacterID;
        TitleId = cc.GetShogoID(CharaId);
        Customize = cc.GetModelParameter(CharaId);
        USkillId = cc.GetUniqueSkillID(CharaId);
        CSkillId = cc.GetSkillID(CharaId);
        USkillLevel = pd.GetSkillLevel(USkillId);
        CSkillLevel = pd.GetSkillLevel(CSkillId);
        UAbilityId = cc.GetAbilityID(CharaId, 1);
        CAbility1Id = cc.GetAbilityID(CharaId, 2);
        CAbility2Id = cc.GetAbilityID(CharaId, 3);
        UAbilityLevel = pd.GetAbilityLevel(UAbilityId);
        CAbility1Level = pd.GetAbilityLevel(CAbility1Id);
        CAbility2Level = pd.GetAbilityLevel(CAbility2Id);
        ChaserChatIds = Enumerable.Range(0, GameConstants.CHAT_SET_MAX).Select(i => cc.GetChatID(CharaId, GameConstants.Role.Chaser, i)).ToArray();
        GetterChatIds = Enumerable.Range(0, GameConstants.CHAT_SET_MAX).Select(i => cc.GetChatID(CharaId, GameConstants.Role.Getter, i)).ToArray();
    }

    /// <summary>A CPU seat (ComId is the row's id, never 0); its unique skill is its character's, its title the default one, its design the default and it has no chats.</summary>
    public MatchingPlayerData(ComParameterParam com)
    {
        ComId = (ushort)com.id;
        Name = com.playerName;
        MatchingRank = com.matchingRank;
        CharaId = com.charaId;
        TitleId = GameConstants.HidePlayerTitleID;
        USkillId = MasterDataManager.GetInstance().CharaData.GetCharaData(CharaId).skillIDs[0];
        USkillLevel = com.uniqueSkillLv;
        CSkillId = com.commonSkillId;
        CSkillLevel = com.commonSkillLv;
        UAbilityId = com.ability1Id;
        CAbility1Id = com.ability2Id;
        CAbility2Id = com.ability3Id;
        UAbilityLevel = com.ability1Lv;
        CAbility1Level = com.ability2Lv;
        CAbility2Level = com.ability3Lv;
        ChaserChatIds = Enumerable.Repeat(-1, GameConstants.CHAT_SET_MAX).ToArray();
        GetterChatIds = Enumerable.Repeat(-1, GameConstants.CHAT_SET_MAX).ToArray();
    }

    public string GroupId { get; } = "";
    public GameConstants.MatchingRank MatchingRank { get; }
    public int Power { get; }
    public int CharaId { get; }
    public string Name { get; }
    public bool HideName { get; }
    public bool IsHuman { get; }
    public int TitleId { get; }
    public CharacterModelCustomize Customize { get; }
    public int USkillId { get; }
    public int CSkillId { get; }
    public int USkillLevel { get; }
    public int CSkillLevel { get; }
    public int UAbilityId { get; }
    public int CAbility1Id { get; }
    public int CAbility2Id { get; }
    public int UAbilityLevel { get; }
    public int CAbility1Level { get; }
    public int CAbility2Level { get; }
    public int[] ChaserChatIds { get; }
    public int[] GetterChatIds { get; }
    public ushort ComId { get; }
    public bool IsBurst { get; }
}
