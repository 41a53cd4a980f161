/// <summary>
/// Item categories; Invalid is zero, then CustomizeBody at one through TROPHY at sixteen.
/// </summary>
public enum ItemCategory
{
    Invalid = 0,
    CustomizeBody,
    CustomizeHeadAcc,
    CustomizeShoes,
    CustomizeOther,
    CustomizeWeapon,
    Fragment,
    Skill,
    Ability,
    Consumable,
    Chat,
    LoseOmake,
    Gear,
    Emote,
    Shogo,
    BGM,
    TROPHY,
}
