/// <summary>
/// The two model forms a battle unit switches between in ChangeModelType.
/// </summary>
public class BattlePlayerUnitDefines
{
    public enum ModelType
    {
        Hito,
        Oni,
    }
}
