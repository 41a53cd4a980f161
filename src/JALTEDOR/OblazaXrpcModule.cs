/*
 * Holds the shared members of the partial OblazaXrpcModule. AddModule registers the player, system
 * and game method names with CYNEBEX.AvsEa3Xrpc. GetLocationId reads the location id that most
 * requests send, IsDevelopEnv caches the result of a product-domain query in two static flags, and
 * the CompareSoftIdCode overloads compare soft id strings.
 */
using System;
using System.Text;
using static JALTEDOR.OblazaXrpcModuleTypes;

namespace JALTEDOR
{
	/// <summary>
	///  ゲームとUJK-WEBの通信のひな型
	/// </summary>
	/// <exception cref="OperationNotSupportedException">
	///  CYNEBEXモジュールが導入されていないと使用できない
	/// </exception> 
	public static partial class OblazaXrpcModule
	{
		//------------------------------------------------------
		//
		// モジュール情報
		//
		//------------------------------------------------------

		/// <summary>
		///  oblaza-webからレスポンスデータが取得できるモジュールを
		///  登録します。
		///  Avsに対してモジュールを登録するため、
		///  ゲーム起動後の初期化処理などで
		///  一度だけ呼び出す必要があります。
		/// </summary>
		/// <returns>なし</returns>
		/// <exception cref="OperationNotSupportedException">
		///  CYNEBEXモジュールが導入されていないと使用できない
		/// </exception> 
		public static void AddModule()
		{
			// XRPC モジュール
			CYNEBEX.AvsEa3Xrpc.Ea3XrpcAddModule("player", "local", new string[]{
			"dataLoad",
			"dataSave",
			"checkIn",
			"checkOut",
			"drawChaseGacha",
			"getRanking",
			"getNowRank",});
			
			// The system list holds the dataLoad and dataSave names too; they are separate from
			// the player module's entries of the same name.
			CYNEBEX.AvsEa3Xrpc.Ea3XrpcAddModule("system", "local", new string[]{
			"dataLoad",
			"dataSave",
			"getGachaSchedule",
			"pcbBoot",
			"setPcbUpdateStatus",
			"reportAssetDownloadProgress"
			});

			// XRPC モジュール
			CYNEBEX.AvsEa3Xrpc.Ea3XrpcAddModule("game", "local", new string[]{
			"matchMake",
			"saveResult",
			"getRankUpData",
			});

		}

		/// <summary>
		/// 基板情報
		/// </summary>
		/// <returns>基板情報</returns>
		public static string GetLocationId()
		{
			// Capacity is 32 here, against 64 in the GetFacilityString helpers, and the query's
			// return value is not checked before the builder's text is returned.
			StringBuilder str = new StringBuilder(32);
			CYNEBEX.AvsEa3.Ea3QueryFacilityPathString(CYNEBEX.AvsEa3.FACILITY_PATH_STRING.LOCATION_ID, str, str.Capacity);
			return str.ToString();
		}

		static bool s_Called = false;
		static bool s_isDevelop = false;

		static bool IsDevelopEnv()
		{
			// s_Called is set only after a non-negative query, so a failed query is retried on the
			// next call and false is returned in the meantime.
			if(s_Called) return s_isDevelop;

			int tmp;
			if (CYNEBEX.AvsEa3.Ea3QueryServicesProductDomain(out tmp) >= 0) {
				// A domain value of 0 is treated as the development environment; any other value
				// is not.
				s_isDevelop = tmp == 0;
				s_Called = true;
			}
			return s_isDevelop;
		}


       //---バージョン比較用関数
        public static int CompareSoftIdCode(string a, string b)
        {
            // string.CompareTo compares by culture rules, not numerically, so "10" sorts before
            // "9"; a null a throws NullReferenceException.
            return a.CompareTo(b);

        }
        public static int CompareSoftIdCode(string b)
        {
            // The single-argument overload puts the machine's own soft id on the left, so a
            // positive result means it sorts after b.
            string a = CYNEBEX.Avs.GetSoftIdCode();
            return CompareSoftIdCode(a, b);

        }

	}

}
