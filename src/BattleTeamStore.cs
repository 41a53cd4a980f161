/*
 * Tracks per-entry battle state for a chase match. Each BattleTeamMember holds one entry's team,
 * role, down state and killer. BattleTeamStore keeps those members alongside parallel per-entry
 * arrays for kills, assist points, kill combos and down totals, plus one shared remaining-down
 * counter. Server-side methods change this state and raise the On... callbacks. Client... methods
 * overwrite it with received values and raise callbacks only where a value actually changed.
 * ServerChangeRole, or the member-level ClientApply, must run before IsDownCountMax,
 * ServerSwapRole, ServerGetRole or ServerDirectChangeRespawnCount, since it creates the lastRoles
 * array those read.
 */
using System;
using System.Linq;
using UnityEngine;
using ChaseGame;
using static ChaseGame.GameConstants;

/// <summary>
/// Holds one entry's state; the entry number is fixed at construction and everything else changes
/// through the write-only Set... properties, the down methods or ClientApply.
/// </summary>
public class BattleTeamMember : IBattleTeamMember
{
        private BattleTeamDefs.EntryTeam team;
        private bool _isDown;
        private bool isClientPlayer = false;

        public int EntryNumber { get { return _entryNumber; } }
        private int _entryNumber = int.MinValue;
        private Role role = Role.Getter;
        /// <summary>
        /// Defaults to true, so every member counts as a friend until RenewTeamFriends runs; the
        /// killer number below stays int.MinValue until a down is recorded.
        /// </summary>
        private bool isClientFriend = true;
        private int _killerEntryNumber = int.MinValue;

        public BattleTeamMember(int entryNumber)
        {
                _entryNumber = entryNumber;
        }

        public BattleTeamDefs.EntryTeam SetTeam { set { Debug.Log(string.Format("{0} {1}", GetType(), value)); team = value; } }
        public BattleTeamDefs.EntryTeam Team { get { return team; } }

        /// <summary>
        /// The callback gets the old role, then the new one, before the field is written, so
        /// reading Role inside it still gives the old value; it fires on every assignment, even
        /// when the role does not change.
        /// </summary>
        public Role SetRole { set { OnChangeRole?.Invoke(role, value); role = value; } }
        public Role Role { get { return role; } }

        /// <summary>
        /// Chaser maps to Getter and any other role maps to Chaser.
        /// </summary>
        public Role NextRole { get { return role == Role.Chaser ? Role.Getter : Role.Chaser; } }

        public Action<Role, Role> OnChangeRole { get; set; }

        public bool SetFriend { set { isClientFriend = value; } }
        public bool IsClientFriend { get { return isClientFriend; } }
        public bool IsClientEnemy { get { return !isClientFriend; } }

        public void SetDown(int kEN)
        {
                IsDown = true;
                KillerEntryNumber = kEN;
        }

        /// <summary>
        /// Only clears the flag; KillerEntryNumber keeps the last killer.
        /// </summary>
        public void ResetDown()
        {
                IsDown = false;
        }

        public bool IsDown { get { return _isDown; } private set { _isDown = value; } }
        public int KillerEntryNumber { get { return _killerEntryNumber; } private set { _killerEntryNumber = value; } }

        public bool IsPlayer { get { return isClientPlayer; } set { isClientPlayer = value; } }


        /// <summary>
        /// クライアントデータに反映
        /// </summary>
        /// <param name="isD"></param>
        /// <param name="killerEntryNumber"></param>
        public bool ClientApply(bool isD, int killerEntryNumber)
        {
                // Returns true only when the down flag flips, e.g. false to true gives true and
                // true to true gives false; the killer number is overwritten either way.
                bool diff = !(IsDown == isD);
                if (diff)
                {
                        IsDown = isD;
                }
                KillerEntryNumber = killerEntryNumber;
                return diff;
        }
}

public class BattleTeamStore : IBattleTeamStore
{
        /// <summary>
        /// ServerAddAssistKillCount clamps assist points into 0..150, while
        /// ClientSetAssistKillCount stores received values unclamped.
        /// </summary>
        const int ASSIST_POINT_MAX = 150;
        /// <summary>
        /// Setting this also marks that member as the player, so the number must lie inside the
        /// member array.
        /// </summary>
        public int ClientPlayerEntryNumber { get { return clientPlayerEntryNumber; } set { clientPlayerEntryNumber = value; teamMembers[value].IsPlayer = true; } }
        private int clientPlayerEntryNumber = int.MinValue;

        /// <summary>
        /// Indexed by entry number; the per-entry arrays below share the same index and length.
        /// </summary>
        private IBattleTeamMember[] teamMembers;
        private ChaseGame.GameConstants.Role[] lastRoles;
        private int[] serverKillCount;
        private int[] serverAssistKillCount;
        private int[] serverKill3ComboCount;
        /// <summary>
        /// Kills since the last role change, counted only for downs not flagged isDownCom;
        /// ServerChangeRole turns runs of 3 or more into serverKill3ComboCount and then zeroes
        /// them.
        /// </summary>
        private int[] serverKillCombo;
        /// <summary>
        /// A single remaining-down counter for the whole match, not one per team; its starting
        /// value comes from whichever team holds the Getter role.
        /// </summary>
        private DownCount downCount;
        private int[] totalDownCount;
        private int[] totalDownCountNonFullCharge;
        /// <summary>
        /// Per-team default remaining downs; index 0 is passed to DownCount as TeamA's value and
        /// index 1 as TeamB's.
        /// </summary>
        private int[] DirectDownRemain;

        public BattleTeamStore(int entryNumberMax)
        {
                teamMembers = new IBattleTeamMember[entryNumberMax];
                for (int i = 0; i < teamMembers.Length; i++)
                {
                        teamMembers[i] = new BattleTeamMember(i);
                }
                serverKillCount = new int[entryNumberMax];
                serverAssistKillCount = new int[entryNumberMax];
                serverKill3ComboCount = new int[entryNumberMax];
                serverKillCombo = new int[entryNumberMax];
                downCount = new DownCount(3, 3);
                totalDownCount = new int[teamMembers.Length];
                totalDownCountNonFullCharge = new int[teamMembers.Length];
                DirectDownRemain = new int[] { 3, 3 };
        }

        /// <summary>
        /// サーバー側状態でのチーム等の変更通知
        /// </summary>
        public Action<BattleTeamStore> OnServerChangeTeamRole { get; set; }

        /// <summary> ロビー内でのロール切り替えの通知 </summary>
        public Action<int, ChaseGame.GameConstants.Role> OnServerChangeLobbyRole { get; set; }
        public Action<int> OnServerChangeCustomize { get; set; }

        public Action<int, ChaseGame.GameConstants.Role> OnClientApplyRole { get; set; }

        public Action<int, int, int> OnDown { get; set; }
        public Action<int> OnResetDown { get; set; }

        public BattleTeamDefs.EntryTeam SecondAttackTeam { get; private set; }

        /// <summary>
        /// プレイヤーエントリー番号からメンバー情報を返す
        /// 負の番号の場合は先頭のメンバーを返す
        /// </summary>
        /// <param name="entryNumber">0～5</param>
        /// <returns></returns>
        public IBattleTeamMember Member(int entryNumber)
        {
                // Negative numbers fall back to entry 0; numbers at or above the array length
                // still throw.
                if (entryNumber < 0)
                {
                        entryNumber = 0;
                }
                return teamMembers[entryNumber];
        }

        public IBattleTeamMember[] Members
        {
                get { return teamMembers; }
        }

        /// <summary> 残りダウン回数 </summary>
        public int DownRemain => downCount.Remain;

        /// <summary>
        /// サーバー側でチームの設定をする
        /// </summary>
        /// <param name="entryNumber"></param>
        /// <param name="t"></param>
        public void SetTeam(int entryNumber, BattleTeamDefs.EntryTeam t)
        {
                teamMembers[entryNumber].SetTeam = t;
        }

        /// <summary>
        /// サーバー側でセカンドアタックチームを設定する
        /// </summary>
        /// <param name="sat"></param>
        public void ServerSetSecondAttackTeam(BattleTeamDefs.EntryTeam sat)
        {
                SecondAttackTeam = sat;
        }

        /// <summary>
        /// Records one down: the killer's kill count and the victim's down totals grow, the shared
        /// counter drops (never below 0), and OnDown receives killer, victim and the count left,
        /// e.g. Remain 3 gives 2. isDownCom downs still count as kills but do not extend the
        /// killer's combo.
        /// </summary>
        public void ServerDown(int killerEntryNumber, int entryNumber, bool isDownCom, bool isDownTeamFullCharge)
        {
                serverKillCount[killerEntryNumber]++;
                teamMembers[entryNumber].SetDown(killerEntryNumber);
                totalDownCount[entryNumber]++;
                // This total counts only downs where the downed team was not at full charge.
                if (!isDownTeamFullCharge)
                {
                        totalDownCountNonFullCharge[entryNumber]++;
                }

                if (!isDownCom)
                {
                        serverKillCombo[killerEntryNumber]++;
                }
                Debug.Log(string.Format("{0} ServerDown {1} {2} {3}  => {4}", GetType(), killerEntryNumber, entryNumber, isDownCom, serverKillCombo[killerEntryNumber]));
                downCount.Down();
                OnDown?.Invoke(killerEntryNumber, entryNumber, downCount.Remain);
        }

        public int ServerDownCount(int entryNumber)
        {
                return totalDownCount[entryNumber];
        }

        /// <summary>
        /// The Client... setters write received numbers straight into the arrays the Server...
        /// getters read, without range checks.
        /// </summary>
        public void ClientSetDownCount(int entryNumber, int count)
        {
                totalDownCount[entryNumber] = count;
        }

        public int ServerDownCountNonFullCharge(int entryNumber)
        {
                return totalDownCountNonFullCharge[entryNumber];
        }

        public void ClientSetDownCountNonFullCharge(int entryNumber, int count)
        {
                totalDownCountNonFullCharge[entryNumber] = count;
        }

        public int ServerKillCount(int entryNumber)
        {
                return serverKillCount[entryNumber];
        }

        public void ClientSetKillCount(int entryNumber, int killCount)
        {
                serverKillCount[entryNumber] = killCount;
        }

        public int ServerAssistKillCount(int entryNumber)
        {
                return serverAssistKillCount[entryNumber];
        }

        /// <summary>
        /// e.g. 140 plus 20 gives 160 and is clamped to 150; 10 plus -30 gives -20 and is clamped
        /// to 0.
        /// </summary>
        public void ServerAddAssistKillCount(int entryNumber, int addVal)
        {
                serverAssistKillCount[entryNumber] += addVal;
                if (serverAssistKillCount[entryNumber] < 0)
                {
                        serverAssistKillCount[entryNumber] = 0;
                }
                if (ASSIST_POINT_MAX < serverAssistKillCount[entryNumber])
                {
                        serverAssistKillCount[entryNumber] = ASSIST_POINT_MAX;
                }
        }

        public void ClientSetAssistKillCount(int entryNumber, int assistKillCount)
        {
                serverAssistKillCount[entryNumber] = assistKillCount;
        }

        public int ServerKill3ComboCount(int entryNumber)
        {
                return serverKill3ComboCount[entryNumber];
        }

        public void ClientSetKill3ComboCount(int entryNumber, int count)
        {
                serverKill3ComboCount[entryNumber] = count;
        }

        /// <summary>
        /// Clears one member's down flag and notifies; the shared down counter is untouched.
        /// </summary>
        public void ServerGetterRespawned(int entryNumber)
        {
                teamMembers[entryNumber].ResetDown();
                OnResetDown?.Invoke(entryNumber);
        }

        /// <summary>
        /// True when the shared counter still equals the Getter team's full default, meaning no
        /// down since the last reset; the Getter team is TeamA if lastRoles says so, otherwise
        /// TeamB. With defaults {3,5} and TeamB as Getter, Remain 5 gives true and 4 gives false.
        /// </summary>
        public bool IsDownCountMax()
        {
                var et = lastRoles[(int)BattleTeamDefs.EntryTeam.TeamA] == Role.Getter ? BattleTeamDefs.EntryTeam.TeamA : BattleTeamDefs.EntryTeam.TeamB;
                return downCount.Remain == DirectDownRemain[(int)et];
        }

        /// <summary>
        /// Rebuilding the counter and calling Reset discards downs already counted and restarts at
        /// the Getter team's new default; e.g. from {3,3}, setting TeamB to 5 while TeamB is Getter
        /// gives Remain 5.
        /// </summary>
        public void ServerDirectChangeRespawnCount(BattleTeamDefs.EntryTeam team, int count)
        {
                DirectDownRemain[(int)team] = count;
                downCount = new DownCount(DirectDownRemain[0], DirectDownRemain[1]);
                downCount.Reset(ServerGetRole(BattleTeamDefs.EntryTeam.TeamA) == Role.Getter);
        }

        /// <summary>
        /// Order matters: roles are stored and assigned, downs cleared, combos settled and the
        /// counter reset before OnServerChangeTeamRole fires, so listeners see the finished state.
        /// </summary>
        public void ServerChangeRole(Role aRole, Role bRole)
        {
                Debug.Log(string.Format("{0} enter ServerChageRole {1} {2} ", GetType(), aRole, bRole));
                if (lastRoles == null)
                {
                        lastRoles = new Role[2];    // チーム数で作る
                }
                lastRoles[(int)BattleTeamDefs.EntryTeam.TeamA] = aRole;
                lastRoles[(int)BattleTeamDefs.EntryTeam.TeamB] = bRole;

                // 割り当て情報
                Debug.Log(string.Format("{0} reset down", GetType()));
                for (int i = 0; i < teamMembers.Length; i++)
                {
                        var member = teamMembers[i];
                        // Any member whose team is not TeamA takes bRole; each assignment fires
                        // that member's OnChangeRole.
                        if (member.Team == BattleTeamDefs.EntryTeam.TeamA)
                        {
                                member.SetRole = aRole;
                        }
                        else
                        {
                                member.SetRole = bRole;
                        }
                        // ダウン状態をリセット
                        member.ResetDown();
                        OnResetDown?.Invoke(i);
                }

                for (int i = 0; i < serverKillCombo.Length; i++)
                {
                        // e.g. a combo of 4 adds one to serverKill3ComboCount and a combo of 2
                        // adds nothing; both restart at 0.
                        if (3 <= serverKillCombo[i])
                        {
                                serverKill3ComboCount[i]++;
                                Debug.Log(string.Format("{0} kill3combo en:{1} combo:{2}", GetType(), i, serverKillCombo[i]));
                        }
                        serverKillCombo[i] = 0;
                }

                // ダウン残りカウントを初期値に戻す
                Debug.Log(string.Format("{0} reset down count", GetType()));
                // The counter returns to the default of whichever team is now Getter.
                downCount.Reset(aRole == Role.Getter);

                dump();

                OnServerChangeTeamRole?.Invoke(this);
                Debug.Log(string.Format("{0} leave ServerChageRole", GetType()));
        }

        public void ServerSwapRole()
        {
                // Swaps the stored roles and reruns the whole role change, so downs, combos and
                // the counter are reset too.
                ServerChangeRole(lastRoles[(int)BattleTeamDefs.EntryTeam.TeamB], lastRoles[(int)BattleTeamDefs.EntryTeam.TeamA]);
        }

        public Role ServerGetRole(BattleTeamDefs.EntryTeam team)
        {
                return lastRoles[(int)team];
        }

        /// <summary>
        /// クライアントデータに反映
        /// </summary>
        /// <param name="entryNumber"></param>
        /// <param name="et"></param>
        /// <param name="role"></param>
        /// <param name="isDowned"></param>
        /// <param name="kEN"></param>
        public void ClientApply(int entryNumber, BattleTeamDefs.EntryTeam et, Role role, bool isDowned, int kEN)
        {
                // Team is applied before role, so the role log shows the new team; callbacks fire
                // only for changed values, and a change in down state raises OnDown with the
                // current shared count or OnResetDown.
                IBattleTeamMember member = teamMembers[entryNumber];
                if (member.Team != et)
                {
                        member.SetTeam = et;
                        Debug.Log(string.Format("{0} ClientApply en:{1} team:{2}", GetType(), entryNumber, et));
                }
                if (member.Role != role)
                {
                        Debug.Log(string.Format("{0} ClientApply en:{1} team:{2} role:{3}->{4}", GetType(), entryNumber, member.Team, member.Role, role));
                        member.SetRole = role;
                        OnClientApplyRole?.Invoke(entryNumber, role);
                }

                if (member.ClientApply(isDowned, kEN))
                {
                        if (member.IsDown)
                        {
                                OnDown?.Invoke(kEN, entryNumber, DownRemain);
                        }
                        else
                        {
                                OnResetDown?.Invoke(entryNumber);
                        }
                }
                if (lastRoles == null)
                {
                        lastRoles = new Role[2];    // チーム数で作る
                }
                // Each team's role follows the last member applied for it; lastRoles is created
                // above if ServerChangeRole never ran on this side.
                lastRoles[(int)et] = role;
        }

        public void ClientApply(int downRemain, BattleTeamDefs.EntryTeam sat)
        {
                // Values are written only when they differ; downRemain is taken as is, without the
                // 0 floor that Down keeps.
                if (downCount.Remain != downRemain)
                {
                        downCount.ClientApply(downRemain);
                        Debug.Log(string.Format("{0} downRemain:{1}", GetType(), downRemain));
                }
                if (SecondAttackTeam != sat)
                {
                        SecondAttackTeam = sat;
                        Debug.Log(string.Format("{0} SecondAttackTeam:{1}", GetType(), sat));
                }
        }

        /// <summary>
        /// Marks each member friend or enemy relative to the client player's team, and the player
        /// itself is always a friend. With no player set, entry 0's team is the reference and no
        /// index is forced, though entry 0 still matches its own team. IsEnemy and IsFriend read
        /// these flags.
        /// </summary>
        public void RenewTeamFriends()
        {
                int playerEntryNumber = clientPlayerEntryNumber;
                if (playerEntryNumber < 0)
                {
                        // デバッグ暫定対策
                        playerEntryNumber = 0;
                }
                IBattleTeamMember playerTeam = teamMembers[playerEntryNumber];
                foreach ((IBattleTeamMember teamMember, int index) in teamMembers.Select((teamMember, index) => (teamMember, index)))
                {
                        if (index == clientPlayerEntryNumber)
                        {
                                teamMember.SetFriend = true;
                        }
                        else
                        {
                                teamMember.SetFriend = teamMember.Team == playerTeam.Team;
                        }
                }
        }

        public bool IsEnemy(int targetEntryNumber)
        {
                return teamMembers[targetEntryNumber].IsClientEnemy;
        }

        public bool IsFriend(int targetEntryNumber)
        {
                return teamMembers[targetEntryNumber].IsClientFriend;
        }

        private void dump()
        {
                string msg = string.Format("{0} dump Roles \n", GetType());
                foreach (var member in teamMembers)
                {
                        msg += string.Format("{0}\n", member.Role);
                }
                Debug.Log(msg);
        }

        public void ServerChangeLobbyRole(int entryNumber)
        {
                IBattleTeamMember member = teamMembers[entryNumber];
                // Getter becomes Chaser and any other role becomes Getter; only this member
                // changes and no down or combo state is touched.
                var nextRole = member.Role == Role.Getter ? Role.Chaser : Role.Getter;
                member.SetRole = nextRole;
                OnServerChangeLobbyRole?.Invoke(entryNumber, nextRole);
        }

        public void ServerChangeCustomize(int entryNumber)
        {
                OnServerChangeCustomize?.Invoke(entryNumber);
        }

        /// <summary>
        /// Remain starts at 3 whatever defaults are given, and changes only through Down, Reset and
        /// ClientApply.
        /// </summary>
        private class DownCount
        {
                public DownCount(int teamAdr, int teamBdr)
                {
                        defaultRemain[0] = teamAdr;
                        defaultRemain[1] = teamBdr;
                        Remain = 3;
                }
                public int Remain { get; private set; }
                private int[] defaultRemain = new int[] { 3, 3 };
                public void ClientApply(int remain)
                {
                        Remain = remain;
                }

                public void Down()
                {
                        if (0 < Remain)
                        {
                                Remain--;
                        }
                }

                public void Reset(bool isTeamARoleGetter)
                {
                        // e.g. defaults {3,5}: TeamA as Getter gives 3, otherwise 5.
                        Remain = isTeamARoleGetter ? defaultRemain[0] : defaultRemain[1];
                }
        }
}
