/// <summary>
/// Forwards the sakura mochi throw skill to the shared data store and initialises that store with
/// the game stores on construction; only activation is limited to the server.
/// </summary>
public class SkillDataStoreThrowSakuraMochi
{
    private IGameMainDataStores gameMainDataStores;

    public SkillDataStoreThrowSakuraMochi(IGameMainDataStores iGMDS)
    {
        this.gameMainDataStores = iGMDS;
        this.gameMainDataStores.SyncStageObjects.ThrowSakuraMochiDataStore.Init(iGMDS);
    }

    public void Activate(int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {
        if (isServer)
        {
            this.gameMainDataStores.SyncStageObjects.ThrowSakuraMochiDataStore.Activate(actEntryNumber, playerSkill);
        }
    }

    public void Deactivate(int actEntryNumber)
    {
        // Runs on the server and on clients alike, unlike Activate.
        this.gameMainDataStores.SyncStageObjects.ThrowSakuraMochiDataStore.Deactivate(actEntryNumber);
    }

    public void Dispose()
    {
        this.gameMainDataStores = null;
    }
}
