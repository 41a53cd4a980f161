/*
 * Wraps the TsubakiInvide skill's shared data store. It initialises the store, activates it only
 * on the server, and relays its omen visibility changes to listeners.
 */
using System;

public class SkillDataStoreTsubakiInvide
{
    private IGameMainDataStores gameMainDataStores;
    public System.Action<int, bool> OnChangeDisplayOmenState { get; set; }

    public SkillDataStoreTsubakiInvide(IGameMainDataStores iGMDS)
    {
        this.gameMainDataStores = iGMDS;
        var dataStore = this.gameMainDataStores.SyncStageObjects.TsubakiInvideDataStore;
        dataStore.Init(iGMDS);
        // The relay reads OnChangeDisplayOmenState on each event, so handlers assigned after
        // construction still receive the entry number and enabled flag.
        dataStore.OnOmenEnable += (int en, bool enable) =>
        {
                this.OnChangeDisplayOmenState?.Invoke(en, enable);
        };

    }

    public void Activate(int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {
        if (isServer)
        {
            this.gameMainDataStores.SyncStageObjects.TsubakiInvideDataStore.Activate(actEntryNumber, playerSkill);
        }
    }

    public void Deactivate(int actEntryNumber)
    {
        this.gameMainDataStores.SyncStageObjects.TsubakiInvideDataStore.Deactivate(actEntryNumber);
    }

    public void Dispose()
    {
        this.gameMainDataStores = null;
    }
}
