/*
 * Serializable sample user-data record with two string fields and one 32-bit integer.
 */
using System;
using UnityEngine;
using CYNEBEX;
using ChaseGame;

namespace JALTEDOR
{
	/// <summary>
	/// ユーザーデータ（JSON）のサンプルクラス
	/// </summary>
	[Serializable]
	public class UserDataJsonSample_systemdata
	{
		public string data1;
		public string data2;
		public Int32 data3;
	}


}
