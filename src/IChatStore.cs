/*
 * Per-player chat state keyed by entry number: chat ids are set, input arrives each fixed update,
 * the server snapshots it into a ChatPlayer and clients apply that.
 */
using System;

public interface IChatStore : IDisposable
{
    void SetChatId(int entryNumber, int indexChatIds, int chaserChatId, int getterChatId);
    void OnPlayerInputFixedUpdate(int entryNumber, NetworkingPlayerInput networkingPlayerInput);
    void ServerCollectWorldSnapshot(int entryNumber, ChatPlayer outChatPlayer);
    void ClientApply(int entryNumber, ChatPlayer applyChatPlayer);
    bool IsFinishSettingChatId(int entryNumber);
    Action<int,int> OnBattleChat { get; set;}
}
