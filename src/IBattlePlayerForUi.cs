/*
 * Holds the UI-facing data of one player (entry number, UI id, character id, name, title and two
 * skill names), written through the Set methods and read back through properties.
 */
using System;
using ChaseGame;
using UnityEngine;

/// <summary> プレイヤーIDとキャラクターIDを紐づける </summary>
public interface IBattlePlayerForUI : IDisposable
{
	int EntryNumber { get; }
	int UIId { get; }
	int CharacterId { get; }
	string Skill1 { get; }
	string Skill2 { get; }
	void SetCharacterId(int id);
	string PlayerName { get; }
	ShogoParam PlayerTitle { get; }
	void SetPlayerName(string pn);
	void SetPlayerTitle(int titleID);
	void SetSkill(string skill1Name, string skill2Name);
	Transform Transform { get; }
}
