/*
 * Maps the four-letter category prefixes of item identifiers to ItemCategory values and back; one
 * dictionary serves both directions.
 */
using System.Collections.Generic;

using ChaseGame;

/// <summary>
/// アイテムカテゴリー。
/// ※identifierから読み込んで使っているもの。
/// </summary>
public static class ItemCategorySupport
{
	public const string Body = "BODY";
	public const string HeadAccessory = "HEAD";
	public const string Shoes = "SHOE";
	public const string Others = "OTHR";
	public const string Weapon = "WEAP";
	public const string Fragment = "FRAG";
	public const string Skill = "SKIL";
	public const string Ability = "ABIL";
	public const string Consumable = "CONS";
	public const string Chat = "CHAT";
	public const string Omake = "NULL";
	public const string Gear = "GEAR";
	public const string Emote = "EMOT";
	public const string Shogo = "SHOG";
	public const string BGM = "BGMU";
	public const string TROPHY = "TROP";

	public static ItemCategory ToItemCategory(this string key)
	{
		// Any prefix not in the table gives Invalid; BaseID.GetCategory guards against null before
		// calling this.
		if (ItemCategorySupport.relations.TryGetValue(key, out ItemCategory retval))
			return retval;
		return ItemCategory.Invalid;
	}

	/// <summary>
	/// The reverse lookup scans the pairs in order and returns the first key whose value matches. A
	/// category with no entry, such as Invalid, gives an empty string.
	/// </summary>
	public static string CategoryToString(ItemCategory category)
	{
		foreach (var relation in ItemCategorySupport.relations)
		{
			if (relation.Value == category)
				return relation.Key;
		}
		return "";
	}

	/// <summary>
	/// Each category appears once, so parsing and building agree in both directions. A new category
	/// needs a constant and an entry here to work with both. Lookups are case-sensitive.
	/// </summary>
	private static readonly IReadOnlyDictionary<string, ItemCategory> relations = new Dictionary<string, ItemCategory>() {
		{ ItemCategorySupport.Body, ItemCategory.CustomizeBody },
		{ ItemCategorySupport.HeadAccessory, ItemCategory.CustomizeHeadAcc },
		{ ItemCategorySupport.Shoes, ItemCategory.CustomizeShoes },
		{ ItemCategorySupport.Others, ItemCategory.CustomizeOther },
		{ ItemCategorySupport.Weapon, ItemCategory.CustomizeWeapon },
		{ ItemCategorySupport.Fragment, ItemCategory.Fragment },
		{ ItemCategorySupport.Skill, ItemCategory.Skill },
		{ ItemCategorySupport.Ability, ItemCategory.Ability },
		{ ItemCategorySupport.Consumable, ItemCategory.Consumable },
		{ ItemCategorySupport.Chat, ItemCategory.Chat },
		{ ItemCategorySupport.Omake, ItemCategory.LoseOmake },
		{ ItemCategorySupport.Gear, ItemCategory.Gear },
		{ ItemCategorySupport.Emote, ItemCategory.Emote },
		{ ItemCategorySupport.Shogo, ItemCategory.Shogo },
		{ ItemCategorySupport.BGM, ItemCategory.BGM },
		{ ItemCategorySupport.TROPHY, ItemCategory.TROPHY },
	};
}
