/*
 * Per-player invincibility: the server updates it each fixed update, clients apply it, respawns
 * are reported, and OnChange signals changes.
 */
using System;

public interface IInvincibleTimeStore : IDisposable
{
    bool ServerGetEnabled(int entryNumber);
    void OnServerFixedUpdate();
    void ClientApply(int entryNumber, bool enabled);
	bool IsInvincible(int entryNumber);

	void OnRespawn(int entryNumber);
    Action<int, bool> OnChange { get; set; }
}
