using System;
using System.Linq.Expressions;
using ChaseGame.UserData;
using UnityEngine;

/// <summary>
/// デザイン。
/// </summary>
[System.Serializable]
public class CharacterModelCustomize : ICloneable<CharacterModelCustomize>
{
	/// <summary>
	/// 人胴体アクセサリ ID。
	/// </summary>
	public string	idHitoBody;
	/// <summary>
	/// 人頭アクセサリ ID。
	/// </summary>
	public string	idHitoHeadAcc;
	/// <summary>
	/// 人足アクセサリ ID。
	/// </summary>
	public string	idHitoShoes;
	/// <summary>
	/// 人そのほかアクセサリ ID。
	/// </summary>
	public string	idHitoOthers;

	/// <summary>
	/// 鬼胴体アクセサリ ID。
	/// </summary>
	public string	idOniBody;
	/// <summary>
	/// 鬼頭アクセサリ ID。
	/// </summary>
	public string	idOniHeadAcc;
	/// <summary>
	/// 鬼足アクセサリ ID。
	/// </summary>
	public string	idOniShoes;
	/// <summary>
	/// 鬼そのほかアクセサリ ID。
	/// </summary>
	public string	idOniOthers;
	/// <summary>
	/// 鬼が持つ武器アクセサリ。
	/// </summary>
	public string	idOniWeapon;

	/// <summary>
	/// 複製する。
	/// </summary>
	/// <returns></returns>
	public CharacterModelCustomize Clone()
	{
		// Strings are immutable, so copying the references yields an independent copy.
		return new CharacterModelCustomize
		{
			idHitoBody			= this.idHitoBody,
			idHitoHeadAcc		= this.idHitoHeadAcc,
			idHitoShoes			= this.idHitoShoes,
			idHitoOthers		= this.idHitoOthers,

			idOniBody			= this.idOniBody,
			idOniHeadAcc		= this.idOniHeadAcc,
			idOniShoes			= this.idOniShoes,
			idOniOthers			= this.idOniOthers,
			idOniWeapon			= this.idOniWeapon,
		};
	}

	/// <summary>
	/// 一致比較。
	/// </summary>
	/// <param name="data"></param>
	/// <returns>一致したとき</returns>
	public bool Equals(CharacterModelCustomize data)
	{
		// Compares strings by value; a null data throws.
		if(	( idHitoBody == data.idHitoBody )
		 && ( idHitoHeadAcc == data.idHitoHeadAcc )
		 && ( idHitoShoes == data.idHitoShoes )
		 && ( idHitoOthers == data.idHitoOthers )

		 && ( idOniBody == data.idOniBody )
		 && ( idOniHeadAcc == data.idOniHeadAcc )
		 && ( idOniShoes == data.idOniShoes )
		 && ( idOniOthers == data.idOniOthers )
		 && ( idOniWeapon == data.idOniWeapon ) )
		 {
			return true;
		 }

		 return false;
	}

	/// <summary>
	/// 多分全部ある。
	/// </summary>
	/// <param name="configure"></param>
	/// <returns></returns>
	public static explicit operator CharacterModelCustomize(UserCustomizeCharaData configure)
	{
		// A null source gives null, not an empty design.
		if( configure == null )
		{
			return null;
		}

		// Maps the foot IDs to the shoes fields and weaponAccessaryId to idOniWeapon.
		return new CharacterModelCustomize
		{
			idHitoBody			= configure.HitoBodyAccessaryId,
			idHitoHeadAcc		= configure.HitoHeadAccessaryId,
			idHitoShoes			= configure.HitoFootAccessaryId,
			idHitoOthers		= configure.HitoOthersAccessaryId,

			idOniBody			= configure.OniBodyAccessaryId,
			idOniHeadAcc		= configure.OniHeadAccessaryId,
			idOniShoes			= configure.OniFootAccessaryId,
			idOniOthers			= configure.OniOthersAccessaryId,
			idOniWeapon			= configure.weaponAccessaryId
		};
	}
}
