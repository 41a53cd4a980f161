/*
 * Relays quick-chat presses between server and clients as per-player counters. Each entry number
 * owns eight chat slots, each with a chaser chat ID, a getter chat ID and a press counter. On the
 * server a pressed slot bumps its counter by one, and snapshots copy the counters. Clients apply
 * them back, so a press is recognised as a counter that differs from the stored one. Every
 * accepted change raises OnBattleChat with the ID matching the player's current role, then blocks
 * that player's chat for one second.
 */
using System;
using System.Threading.Tasks;
using ChaseGame;
using UnityEngine;



/// <summary>
/// チャットプレイヤー
/// </summary>
public class ChatPlayer : IDisposable
{
    /// <summary>
    /// チャットのインプット回数
    /// </summary>
    public int[] InputCount { get; set; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ChatPlayer()
    {
        // One press counter per chat slot; snapshots carry the count, not a flag.
        this.InputCount = new int[8];
    }

    public void Dispose()
    {
        this.InputCount = null;
    }
}

/// <summary>
/// チャットストア
/// </summary>
public class ChatStore : IChatStore
{
    /// <summary>
    /// プレイヤーごとの変数
    /// </summary>
    private class ChatByPlayer : IDisposable
    {
        /// <summary>
        /// 鬼側のチャットID
        /// </summary>
        public int[] ChaserChatIds = new int[8];

        /// <summary>
        /// 逃げ側のチャットID
        /// </summary>
        public int[] GetterChatIds = new int[8];

        /// <summary>
        /// チャットのチェック数
        /// </summary>
        public ChatPlayer ChatPlayer { get; set; }

        /// <summary>
        /// セッティングはやったか
        /// </summary>
        public bool IsFinishSetting;

        /// <summary>
        /// チャット使用可能
        /// </summary>
        public bool isChatEnables;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ChatByPlayer()
        {
            this.ChatPlayer= new ChatPlayer();
            this.IsFinishSetting = false;
            // Chat starts enabled; apply and waitChatAble toggle this flag afterwards.
            this.isChatEnables = true;
        }

        public void Dispose()
        {
            this.GetterChatIds = null;
            this.ChaserChatIds = null;
            this.IsFinishSetting = false;

            if (this.ChatPlayer!= null)
            {
                ChatPlayer.Dispose();
                ChatPlayer= null;
            }
        }
    }

    /// <summary>
    /// プレイヤーごとの変数
    /// </summary>
    private ChatByPlayer[] byPlayers;

    /// <summary>
    /// 部屋のプレイヤー情報
    /// </summary>
    private IBattleTeamStore battleTeamStore;

    /// <summary>
    /// チャットを反映した時
    /// デリゲートです、「チャットが終わった時のコールバック」です
    /// </summary>
    public Action<int, int> OnBattleChat { get; set; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="IBTS">バトルプレイヤーストア</param>
    public ChatStore(IBattleTeamStore IBTS)
    {
        battleTeamStore = IBTS;

        // プレイヤーの分だけ、プレイヤーごとの変数クラスを用意します
        byPlayers = new ChatByPlayer[battleTeamStore.Members.Length];
        // One state object per team member, indexed by entry number, so entry numbers must lie
        // within the member count fixed here.
        for (int i = 0; i < byPlayers.Length; ++i)
        {
            byPlayers[i] = new ChatByPlayer();
        }
    }

    /// <summary>
    /// 破棄
    /// </summary>
    public void Dispose()
    {
        if (byPlayers != null)
        {
            // プレイヤーの分だけ、プレイヤーごとの変数クラスを破棄します
            for (int i = 0; i < byPlayers.Length; ++i)
            {
                byPlayers[i].Dispose();
                byPlayers[i] = null;
            }
            byPlayers = null;
        }

        battleTeamStore = null;
    }

    /// <summary>
    /// チャットのチェックIDを設定します（鬼側、逃げ側）
    /// </summary>
    /// <param name="entryNumber">プレイヤーのエントリー番号（何番目か）</param>
    /// <param name="indexChatIds">選択したチャットの位置（上、下とか）</param>
    /// <param name="chaserChatId">鬼側のチャットID</param>
    /// <param name="getterChatId">逃げ側のチャットID</param>
    public void SetChatId(int entryNumber, int indexChatIds, int chaserChatId, int getterChatId)
    {
        // indexChatIds must be 0..7; any single call marks the player as set up, even if other
        // slots are still unassigned.
        var bp = this.byPlayers[entryNumber];
        bp.ChaserChatIds[indexChatIds] = chaserChatId;
        bp.GetterChatIds[indexChatIds] = getterChatId;
        bp.IsFinishSetting = true;
    }

    /// <summary>
    /// チャットのチェックIDを設定したか
    /// </summary>
    /// <param name="entryNumber">プレイヤーのエントリー番号（何番目か）</param>
    /// <returns>true:設定が終わっている</returns>
    public bool IsFinishSettingChatId(int entryNumber)
    {
        var bp = this.byPlayers[entryNumber];
        return bp.IsFinishSetting;
    }

    /// <summary>
    /// プレイヤーのインプット
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="networkingPlayerInput"></param>
    public void OnPlayerInputFixedUpdate(int entryNumber, NetworkingPlayerInput networkingPlayerInput)
    {
        if (networkingPlayerInput != null)
        {
            var bp = this.byPlayers[entryNumber];

            // Each pressed slot is applied with the stored count plus one. After the first
            // accepted press the player is blocked, so later pressed slots in the same input are
            // dropped.
            for (int i = 0; i < networkingPlayerInput.IsChatOn.Length; ++i)
            {

                if (networkingPlayerInput.IsChatOn[i] && bp.isChatEnables) // ボタンを押したら
                {
                    this.apply(entryNumber, i, bp.ChatPlayer.InputCount[i] + 1); // 押した通知を出す
                }
            }
        }
    }

    /// <summary>
    /// スナップショット作成
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="outChatPlayer"></param>
    public void ServerCollectWorldSnapshot(int entryNumber, ChatPlayer outChatPlayer)
    {
        // サーバー側で送信データを作っています
        Array.Copy(byPlayers[entryNumber].ChatPlayer.InputCount,
            outChatPlayer.InputCount, outChatPlayer.InputCount.Length);
    }

    /// <summary>
    /// チャットを反映
    /// </summary>
    /// <param name="entryNumber">プレイヤーのエントリー番号（何番目か）</param>
    /// <param name="applyChatPlayer"></param>
    public void ClientApply(int entryNumber, ChatPlayer applyChatPlayer)
    {
        // クライアント側でチャットを反映する処理です
        for (int i = 0; i < applyChatPlayer.InputCount.Length; ++i)
        {
            // Counters are absolute, so a slot whose count already matches does nothing, and only
            // changed slots raise the event.
            this.apply(entryNumber, i, applyChatPlayer.InputCount[i]);
        }
    }

    /// <summary>
    /// チャットを反映
    /// </summary>
    /// <param name="entryNumber">プレイヤーのエントリー番号（何番目か）</param>
    /// <param name="indexChatIds">選択したチャットの位置（上、下とか）</param>
    /// <param name="inputCount"></param>
    private void apply(int entryNumber, int indexChatIds, int inputCount)
    {
        var bp = this.byPlayers[entryNumber];
        int[] arrInputCount = bp.ChatPlayer.InputCount;
        // A change that arrives while the player is blocked is not stored, so a later snapshot
        // carrying the same count is applied once the block ends.
        if (arrInputCount[indexChatIds] != inputCount && bp.isChatEnables)
        {
            // The async method runs synchronously up to its delay, so the flag is already false
            // when this call returns; the block lifts about one second later.
            this.waitChatAble(entryNumber);
            arrInputCount[indexChatIds] = inputCount;
            Debug.Log($"{this.GetType()} chat apply en:{entryNumber} idx:{indexChatIds} count:{arrInputCount[indexChatIds]}");
            // The role is read at the moment of applying, so the chosen ID follows the player's
            // current role.
            var role = this.battleTeamStore.Member(entryNumber).Role; // ロールを取得(鬼側、人間側)
            this.OnBattleChat?.Invoke(entryNumber,
                role == GameConstants.Role.Chaser ? bp.ChaserChatIds[indexChatIds] : bp.GetterChatIds[indexChatIds]);
        }
    }

    /// <summary>
    /// Touches only the flag; the delay keeps chat off for one second counted from the accepted
    /// press.
    /// </summary>
    private async Task waitChatAble(int entryNumber)
    {
        var bp = this.byPlayers[entryNumber];
        bp.isChatEnables = false;
        await Task.Delay(1000);
        bp.isChatEnables = true;
    }
}
