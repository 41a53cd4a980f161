/*
 * Checks that an identifier is a dress-up part and splits its 8-digit data number: the last two
 * digits are the colour variation and the digits before them are the dress ID.
 */
using ChaseGame;

/// <summary>
/// アバターに関わるIDのフォーマットを定義する。
/// 色違いIDの操作方法をここから提供する。
/// </summary>
public static class CharaCustomizeID
{
	/// <summary>
	/// IDの妥当性をチェックする。
	/// </summary>
	public static bool IsValidFormat(string id)
	{
		// The format check comes first, so an id that passes can be given to the methods below
		// without GetItemIdNo throwing.
		if (!id.IsItemIdentifier())
			return false;

		ItemCategory category = id.GetCategory();
		switch (category)
		{
			case ItemCategory.CustomizeBody:
			case ItemCategory.CustomizeHeadAcc:
			case ItemCategory.CustomizeShoes:
			case ItemCategory.CustomizeOther:
			case ItemCategory.CustomizeWeapon:
				break;

			default:
				return false;
		}
		return true;
	}

	/// <summary>
	/// IDを基に色違いIDを返す。
	/// </summary>
	public static int GetColorVariationId(string id)
	{
		// For "BODY00012345" the data number is 12345, and 12345 % 100 gives 45.
		return id.GetItemIdNo() % 100;
	}

	/// <summary>
	/// 識別コードを基にキャラクタIDを返す。
	/// </summary>
	public static int GetDressId(string id)
	{
		// For the same id, 12345 / 100 gives 123 by integer division.
		return id.GetItemIdNo() / 100;
	}
}
