using ChaseGame;

/// <summary> 呪いの鎌の入れ物 </summary>
public interface IAilesMauditasDataStore
{
	/// <summary>呪いの鎌エフェクト配列</summary>
	ISkillEffectArea[] SkillEffectAreas { get; }

	/// <summary>初期化</summary>
	void Init(IGameMainDataStores IGMDS);

	/// <summary> 起動 </summary>
	void Activate(int actEntryNumber, float size, GameConstants.SkillType type);

	/// <summary> 非起動 </summary>
	void Deactivate(int actEntryNumber);
}
