/*
 * Parses and builds 12-character item identifiers. Each one is a 4-letter category code followed
 * by an 8-digit data number, e.g. "GEAR00000003". ItemCategorySupport handles the category part in
 * both directions: ToItemCategory reads the prefix, and MakeIdentifier writes it back with the
 * number zero-padded. GetItemId and GetItemIdNo only guard against null or empty, so run
 * IsItemIdentifier first when the input may be malformed. GetCategoryLabel turns an identifier's
 * category into a Japanese display label, and only consumables read master data for it.
 */
using System.Linq;

using ChaseGame;
using GameConstants = ChaseGame.GameConstants;

/// <summary>
/// UJKEngine用の、基本ID機能。
/// 現状ではアイテムIDを扱うメソッドしかない。
/// </summary>
public static class BaseID
{
    /// <summary>
    /// アイテム識別子を識別する。
    /// アイテムの区切りはデータベース番号に依存するため、対象とはしない。
    /// </summary>
    public static bool IsItemIdentifier(this string id)
    {
        // Null or empty returns false before any Substring call can throw.
        if (string.IsNullOrEmpty(id))
            return false;

        // 12文字以外は識別子ではない
        if (id.Length != 12)
            return false;

        // 対象アイテムのカテゴリーのみ
        if (id.Substring(0, 4).ToItemCategory() == ItemCategory.Invalid)
            return false;

        // データナンバーは整数のみ
        if (!int.TryParse(id.Substring(4), out int result))
            return false;

        return true;
    }

    /// <summary>
    /// かけら(Fragments)を判定する。
    /// </summary>
    public static bool IsKakera(this string id)
    {
        // A null or empty id gives Invalid from GetCategory, so this returns false instead of
        // throwing.
        return id.GetCategory() == ItemCategory.Fragment;
    }

    /// <summary>
    /// アイテムカテゴリーを返す。アイテム識別子の先頭4文字が使われる。
    /// </summary>
    public static ItemCategory GetCategory(this string id)
    {
        if (string.IsNullOrEmpty(id))
            return ItemCategory.Invalid;

        // Only null and empty are guarded; a non-empty string shorter than 4 characters throws
        // ArgumentOutOfRangeException here.
        return id.Substring(0, 4).ToItemCategory();
    }

    /// <summary>
    /// アイテムIDを返す。アイテム識別子からデータナンバーを分離する。
    /// </summary>
    public static string GetItemId(this string id)
    {
        if (string.IsNullOrEmpty(id))
            return null;

        // Returns everything after the prefix, e.g. "BODY00012345" gives "00012345".
        return id.Substring(4);
    }

    /// <summary>
    /// データナンバーを整数で返す。
    /// </summary>
    public static int GetItemIdNo(this string id)
    {
        // Leading zeros vanish, e.g. "00012345" becomes 12345; int.Parse throws when GetItemId
        // returns null or the rest is not numeric.
        return int.Parse(id.GetItemId());
    }

    /// <summary>
    /// 識別子を返す。
    /// </summary>
    public static string GetIdentifier(this GameConstants.Gear gear)
    {
        // The enum's numeric value becomes the data number, so a gear value of 3 gives
        // "GEAR00000003".
        return ItemCategory.Gear.MakeIdentifier((int)gear);
    }

    /// <summary>
    /// 識別子を生成する。
    /// </summary>
    public static string MakeIdentifier(this ItemCategory category, int id)
    {
        // 8桁固定で0で埋める
        return $"{ItemCategorySupport.CategoryToString(category)}{id:D8}";
    }

    /// <summary>
    /// アイテムのラベルを返す。対象アイテムである事を確定させる為に、IDから「文字列」で戻す事はしない。
    /// </summary>
    public static string GetCategoryLabel(this string item)
    {
        ItemCategory category = item.GetCategory();
        switch (category)
        {
            case ItemCategory.Ability:
                return "アビリティ";

            case ItemCategory.Chat:
                return "チャット";

            case ItemCategory.Consumable:
                // The consumable label is the master-data name whose consumeItemID equals the data
                // number; it is null when no row matches.
                int itemId = item.GetItemIdNo();
                ConsumeItemParam param = MasterDataManager.GetInstance().ConsumeItem.param
                    .FirstOrDefault(e => e.consumeItemID == itemId);
                return param?.name;

            case ItemCategory.CustomizeBody:
            case ItemCategory.CustomizeHeadAcc:
            case ItemCategory.CustomizeShoes:
            case ItemCategory.CustomizeOther:
            case ItemCategory.CustomizeWeapon:
                return "ドレスアップパーツ";

            case ItemCategory.Emote:
                return "エモート";

            case ItemCategory.Fragment:
                return "カケラ";

            case ItemCategory.Gear:
                return "ギア";

            case ItemCategory.Shogo:
                return "称号";

            case ItemCategory.Skill:
                return "スキル";

            case ItemCategory.BGM:
                return "ＣＤ";

            case ItemCategory.TROPHY:
                return "トロフィー";

            // Invalid, LoseOmake and any category not listed above give null.
            default:
                return null;
        }
    }
}
