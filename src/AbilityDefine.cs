/*
 * Gives each character's unique ability a plain int constant equal to its
 * GameConstants.AbilityType member, so code that keeps ability ids as ints can compare against
 * them without casting.
 */
using ChaseGame;

/// <summary>
/// キャラ固有アビリティのID（UK_0001 ～ UK_0013）。
/// </summary>
public static class AbilityDefine
{
    /// <summary>
    /// As consts, these values are copied into calling code when it compiles, so renumbering
    /// AbilityType needs those callers rebuilt.
    /// </summary>
    public const int UK_0001 = (int)GameConstants.AbilityType.KagikoUnique;
    public const int UK_0002 = (int)GameConstants.AbilityType.ChinonUnique;
    public const int UK_0003 = (int)GameConstants.AbilityType.MiyomiUnique;
    public const int UK_0004 = (int)GameConstants.AbilityType.PineUnique;
    public const int UK_0005 = (int)GameConstants.AbilityType.SadakoUnique;
    public const int UK_0006 = (int)GameConstants.AbilityType.KurehaUnique;
    public const int UK_0007 = (int)GameConstants.AbilityType.BotanUnique;
    public const int UK_0008 = (int)GameConstants.AbilityType.KururuUnique;
    public const int UK_0009 = (int)GameConstants.AbilityType.MirokuUnique;
    public const int UK_0010 = (int)GameConstants.AbilityType.ChiamoUnique;
    public const int UK_0011 = (int)GameConstants.AbilityType.MarariyaUnique;
    public const int UK_0012 = (int)GameConstants.AbilityType.TsubakiUnique;
    public const int UK_0013 = (int)GameConstants.AbilityType.JoukaUnique;
}
