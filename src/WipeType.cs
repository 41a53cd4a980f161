/// <summary>
/// Screen wipe kinds; Black is zero, and None sits in the middle of the list at nine.
/// </summary>
public enum WipeType
{
    Black,
    White,
    CharacterSetting,
    Matching,
    Result,
    AnimOther,
    Tips,
    TipsHand,
    Gacha,
    None,
    ModeSelect,
    Tutorial,
    Shop,
    TeamSelect,
    Sakasama,
}
