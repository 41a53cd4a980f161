/// <summary>
/// Binds one entry number to the key-power rule judgement, which is taken once from the data stores
/// at construction. It passes the can-charge query and the charge, cancel, auto-charge and
/// cancel-auto-charge calls to that judgement for the entry.
/// </summary>
public class PlayerKeyPowerChargeUseCase : IPlayerKeyPowerChargeUseCase
{
    private IRuleJudgements ruleJudgements;
    private int entryNumber = int.MinValue;

    public PlayerKeyPowerChargeUseCase(int en, IGameMainDataStores iGMDS)
    {
        entryNumber = en;
        ruleJudgements = iGMDS.RuleJudgements;
    }
    public bool CanCharge()
    {
        return ruleJudgements.PlayerKeyPowerRuleJudgement.CanCharge(entryNumber);
    }

    public void TryCharge()
    {
        ruleJudgements.PlayerKeyPowerRuleJudgement.TryCharge(entryNumber);
    }

    public void TryCancel()
    {
        ruleJudgements.PlayerKeyPowerRuleJudgement.TryCancel(entryNumber);
    }

    public void TryAutoCharge()
    {
        ruleJudgements.PlayerKeyPowerRuleJudgement.TryAutoCharge(entryNumber);
    }

    public void TryCancelAutoCharge()
    {
        ruleJudgements.PlayerKeyPowerRuleJudgement.TryCancelAutoCharge(entryNumber);
    }
}
