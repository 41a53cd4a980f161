/*
 * Holds one BattlePlayerForUI per matching player, indexed by entry number and filled with
 * character, name, title and skill names when constructed. SetUiId must follow once the battle
 * units exist: it finds the client's entry, splits the units into the client's friends and
 * enemies, numbers their UIId and gives each seat its unit's transform. Dispose drops those
 * transforms and empties both lists.
 */
using System;
using System.Linq;
using ChaseGame;
using UnityEngine;

/// <summary>
/// UI data of every seat of the match, read from the matching data; SetUiId numbers them from the
/// client's side: the client 0, then its friends, then the enemies.
/// </summary>
public class BattlePlayerForUIDataStore : IBattlePlayerForUIDataStore
{
    private BattlePlayerForUI[] players;

    public BattlePlayerForUIDataStore(IMatchingDataStore matching)
    {
        var skills = MasterDataManager.GetInstance().SkillData;
        players = new BattlePlayerForUI[matching.Players.Length];
        for (int i = 0; i < players.Length; i++)
        {
            var pd = matching.Players[i].PlayerData;
            players[i] = new BattlePlayerForUI(i);
            players[i].SetCharacterId(pd.CharaId);
            players[i].SetPlayerName(pd.Name);
            players[i].SetPlayerTitle(pd.TitleId);
            // A skill id with no master entry leaves that skill name null.
            players[i].SetSkill(skills.GetSkillData(pd.USkillId)?.name, skills.GetSkillData(pd.CSkillId)?.name);
        }
    }

    public int ClientEntryNumber { get; private set; } = -1;
    public IBattlePlayerForUI[] Friends { get; private set; } = new IBattlePlayerForUI[0];
    public IBattlePlayerForUI[] Enemies { get; private set; } = new IBattlePlayerForUI[0];

    public IBattlePlayerForUI BattlePlayerForUI(int entryNumber) => 0 <= entryNumber && entryNumber < players.Length ? players[entryNumber] : null;

    public void SetUiId(IBattlePlayerUnitRoot iBPUR)
    {
        ClientEntryNumber = iBPUR.ClientBattlePlayerUnit()?.EntryNumber ?? -1;
        // Ordering by a bool puts false first, so the client leads; OrderBy is stable, so the rest
        // keep their unit order, e.g. units 0,1,2,3 with client 2 give 2,0,1,3.
        var units = iBPUR.BattlePlayerUnits.OrderBy(u => u.EntryNumber != ClientEntryNumber).ToArray();
        // Each unit's entry number indexes players, so it must lie below the matching player
        // count.
        Friends = units.Where(u => u.TeamMember.IsClientFriend).Select(u => players[u.EntryNumber]).ToArray();
        Enemies = units.Where(u => !u.TeamMember.IsClientFriend).Select(u => players[u.EntryNumber]).ToArray();
        int id = 0;
        // Friends take ids from 0 and enemies continue after them: with client 2, friend 3 and
        // enemies 0 and 1, entries 2,3,0,1 get ids 0,1,2,3.
        foreach (BattlePlayerForUI p in Friends.Concat(Enemies)) p.UIId = id++;
        foreach (var u in units) players[u.EntryNumber].Transform = u.GameObject.transform;
    }

    public void Dispose()
    {
        foreach (var p in players) p.Dispose();
        Friends = Enemies = new IBattlePlayerForUI[0];
    }
}

/// <summary>One seat's UI data; the title is looked up in the title master.</summary>
public class BattlePlayerForUI : IBattlePlayerForUI
{
    public BattlePlayerForUI(int entryNumber)
    {
        EntryNumber = entryNumber;
    }

    public int EntryNumber { get; }
    public int UIId { get; set; } = -1;
    public int CharacterId { get; private set; }
    public string Skill1 { get; private set; }
    public string Skill2 { get; private set; }
    public string PlayerName { get; private set; }
    public ShogoParam PlayerTitle { get; private set; }
    public Transform Transform { get; set; }

    public void SetCharacterId(int id) => CharacterId = id;
    public void SetPlayerName(string pn) => PlayerName = pn;
    public void SetPlayerTitle(int titleID) => PlayerTitle = MasterDataManager.GetInstance().Shogo.GetShogoData(titleID);

    public void SetSkill(string skill1Name, string skill2Name)
    {
        Skill1 = skill1Name;
        Skill2 = skill2Name;
    }

    public void Dispose() => Transform = null;
}
