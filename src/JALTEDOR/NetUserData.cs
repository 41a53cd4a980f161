/*
 * Declares a play-data sample that JsonUtility can serialize, plus a NetUserData holder with
 * per-user fields, a login flag and an error flag.
 */
using System;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using UnityEngine;
using CYNEBEX;
using static JALTEDOR.OblazaXrpcModuleTypes;

namespace JALTEDOR
{
	[System.Serializable]
	public class UserDataJsonSample_playdata
	{
		public string name;
		public int rank;
		public int playcount;
	}

	public class NetUserData
	{
		string m_RefId;
		string m_name;
		int m_rank;
		int m_playcount;
		string m_gachaids;
		public bool isLoginAlready;

		public bool isError
		{
			get; set;
		}
	}
}
