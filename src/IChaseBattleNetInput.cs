/// <summary>
/// Extends battle input with an update from a networked player input and the current game phase.
/// </summary>
public interface IChaseBattleNetInput: IChaseBattleInput
{
	void netInputUpdate(NetworkingPlayerInput pInput, GameMainPhaseDefine.Phase phase);
}
