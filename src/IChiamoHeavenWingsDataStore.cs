/// <summary>
/// Skill effect areas set up by Init, then toggled per acting entry number.
/// </summary>
public interface IChiamoHeavenWingsDataStore
{
	ISkillEffectArea[] ChiamoHeavenWingsEffects { get; }
	void Init(IGameMainDataStores iGMDS);
	void Activate(int actEntryNumber, IPlayerSkill playerSkill);
	void Deactivate(int actEntryNumber);
}
