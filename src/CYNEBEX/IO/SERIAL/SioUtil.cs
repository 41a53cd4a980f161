using System;
using System.Threading;
using UnityEngine;

namespace CYNEBEX.IO.SERIAL{
	/// <summary>
	/// シリアル通信ユーティリティクラス.
	/// </summary>
	public static class SioUtil{
		/// <summary>
		/// Callback.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public static void Callback(this Action callback){
			// Exceptions from the callback are logged and swallowed so they never reach the
			// caller.
			try{
				// A null callback is silently skipped.
				if(null!=callback){
					callback();
				}
			}catch(Exception e){
				Debug.LogException(e);
			}
		}
		
		/// <summary>
		/// Callback.
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="data">Data.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static void Callback<T>(this Action<T> callback,T data){
			try{
				if(null!=callback){
					callback(data);
				}
			}catch(Exception e){
				Debug.LogException(e);
			}
		}
		
		/// <summary>
		/// Callback.
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="data1">Data1.</param>
		/// <param name="data2">Data2.</param>
		public static void Callback<T1,T2>(Action<T1,T2> callback,T1 data1,T2 data2){
			try{
				if(null!=callback){
					callback(data1,data2);
				}
			}catch(Exception e){
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// 条件式がtrueである間待機する.
		/// </summary>
		public static void WaitWhile(Func<bool> check){
			while(check()){
				// Sleeps about 1 ms per poll to avoid a busy spin; actual delay depends on the
				// timer resolution.
				Thread.Sleep(1);
			}
		}
	}
}
