/// <summary>
/// Binds one entry number to the item rules. It reads the held item id from the item store and
/// passes the can-use, use and activate calls to the item judgement for that entry.
/// </summary>
public class PlayerItemUseCase : IPlayerItemUseCase
{
    private IGameMainDataStores gameMainDataStores;
    private int entryNumber = int.MinValue;

    public PlayerItemUseCase(int en, IGameMainDataStores iGMDS)
    {
        entryNumber = en;
        gameMainDataStores = iGMDS;
    }

    public int PossessItemId => gameMainDataStores.ItemDataStore.GetPlayerPossessItem(entryNumber);
    public bool CanUse()
    {
        return gameMainDataStores.RuleJudgements.ItemJudgement.CanUseItem(entryNumber);
    }

    public void UseItem()
    {
        gameMainDataStores.RuleJudgements.ItemJudgement.UseItem(entryNumber);
    }

    public void Activate(int activatedId)
    {
        gameMainDataStores.RuleJudgements.ItemJudgement.Activate(entryNumber, activatedId);
    }
}
