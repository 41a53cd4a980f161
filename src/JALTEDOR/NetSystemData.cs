/*
 * Wraps server calls in Unity coroutines: each one resets isError, sends a request through
 * OblazaXrpcModule with a response helper's callback, waits on CoWaitForXrpcFinish, copies the
 * helper's error flag, and passes the parsed result to the caller's callback. isError is one
 * property shared by every coroutine on the instance, so running two at once leaves it holding
 * whichever wrote last. Callers should start a coroutine, let it finish, and then read isError.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using UnityEngine;
using UnityEngine.SceneManagement;
using CYNEBEX;
using static JALTEDOR.OblazaXrpcModuleTypes;

namespace JALTEDOR
{
	public class NetSystemData
	{
		/// <summary>
		/// Cleared at the start of each coroutine and set from the helper once the call ends.
		/// CoGetGachaSchedule also sets it when parsing throws. Only meaningful after the coroutine
		/// has completed.
		/// </summary>
		public bool isError
		{
			get; set;
		}

		/// <summary>
		/// ガチャスケジュールを取得
		/// </summary>
		public IEnumerator CoGetGachaSchedule( List<string> avoidList, Action<List<GachaScheduleData>> callback)
		{
			isError = false;
			// Created before the request so the callback always gets a non-null list, even when
			// the call fails.
			List<GachaScheduleData> gachaScheduleDataList = new List<GachaScheduleData>();


			XrpcResponseHelper<SystemGachaScheduleResponse> call = new XrpcResponseHelper<SystemGachaScheduleResponse>();
			OblazaXrpcModule.XrpcMethodGetGachaSchedule.Request(call.Callback, null);
			yield return call.CoWaitForXrpcFinish();
			isError = call.isError;

			// On a failed call, parsing is skipped but the callback below still runs with the
			// empty list, unlike the other coroutines, which return without calling back.
			if (!isError)
			{
				try
				{
                    foreach (var info in call.result.gacha_schedule)
                    {
                        var startTime = TimeConterter.ToLocalizedDateTime(info.starttime);
                        var endTime = TimeConterter.ToLocalizedDateTime(info.endtime);
                        Debug.Log("GachaSchedule: " + info.gachaid + ": " + info.gachatype + ": schedule: " + startTime.ToString() + " - " + endTime.ToString());
                        // A null avoidList filters nothing. A match is an exact gachaid string
                        // found by a linear IndexOf search, and matching entries are still logged
                        // above before being skipped.
                        if (avoidList != null && avoidList.IndexOf(info.gachaid) >= 0)
                        {
                            Debug.Log(string.Format("{0} avoid GachaSchedule: {1}", GetType(), info.gachaid));
                            continue;//回避タイムスケジュ
                        }

                        // omake is narrowed to float, and ToList copies omake_item into a new list
                        // owned by this entry.
                        GachaScheduleData gSData = new GachaScheduleData
                        {
                            gachaID = info.gachaid,
							gachaType = info.gachatype,
                            startTime = startTime,
                            endTime = endTime,
                            omakeRate = (float)info.omake,
                            omakeBaseIDs = info.omake_item.ToList()
                        };

                        gachaScheduleDataList.Add(gSData);
                    }
				}
				catch ( System.Exception ex )
				{
					Debug.LogWarning( ex );
					// An exception partway through the loop drops the entries already added, so
					// the callback gets either the full filtered list or an empty one, never a
					// partial one.
					gachaScheduleDataList.Clear();
					isError = true;
				}
			}

			// Runs on both success and failure; a null callback is skipped.
			callback?.Invoke( gachaScheduleDataList );
		}


		/// <summary>
		/// システムデータを取得
		/// </summary>
		public IEnumerator CoGetSystemData( Action<SystemAllData,Int64 > callback)
		{
			isError = false;

			XrpcResponseHelper<SystemDataResponse> call = new XrpcResponseHelper<SystemDataResponse>();
			// Unlike the other requests here, the response callback is the last argument.
			OblazaXrpcModule.XrpcMethodGetSystemData.Request( null, null, null, call.Callback);
			yield return call.CoWaitForXrpcFinish();

			// On failure the callback is never invoked, so the caller must check isError to tell a
			// failure apart from a call that never returned.
			if ( call.isError )
			{
				isError = true;
				yield break;
			}
			SystemAllData allData = new SystemAllData();
			// This clock reading survives only when json_data is empty, because every loop pass
			// below overwrites targettime.
			Int64 targettime = (Int64)CYNEBEX.Avs.ClockGet(CYNEBEX.AvsTypes.AVS_CLOCK.STBCLOCK);

			// Each entry is sorted by sysdatatype. Single-value fields keep the last matching
			// entry, while informations, loginBonusSheets, birthday and eventData collect one item
			// per entry. Unlike CoGetGachaSchedule, there is no try/catch here, so an exception
			// from JsonUtility.FromJson ends the coroutine before the callback.
			foreach (var json_data in call.result.json_data)
			{
				switch (json_data.sysdatatype)
				{
					// These types are recognised and deliberately left unparsed, so unlike unknown
					// types they produce no warning.
					case "test":
						break;
					case "chara_release":
						break;
					case "adjusttime":
						break;
					case "play_stage":
						allData.playStage = JsonUtility.FromJson<SystemPlayStageData>(json_data.jsondata);
						break;
					case "information":
						var info = JsonUtility.FromJson<SystemInformationData>(json_data.jsondata);
						// starttime and slotid come from the entry's envelope rather than its JSON
						// body, so they are copied onto the parsed object afterwards.
						info.start_date = json_data.starttime;
						info.slotid = json_data.slotid;
						allData.informations.Add(info);
						break;
					case "login_bonus":
						var bonusSheet = JsonUtility.FromJson<SystemLoginBonusSheet>(json_data.jsondata);
						// The envelope's slotid becomes the sheet's identifier, so several sheets
						// can be told apart.
						bonusSheet.start_date = json_data.starttime;
						bonusSheet.stop_date = json_data.stoptime;
						bonusSheet.identifier = json_data.slotid;
						allData.loginBonusSheets.Add(bonusSheet);
						break;
					case "skill":
						allData.skill = JsonUtility.FromJson<SystemSkillData>(json_data.jsondata);
                        break;
					case "shop_item":
						allData.shopItem = JsonUtility.FromJson<SystemShopItemData>(json_data.jsondata);
						break;
					case "rankingdata":
						allData.openRanking = JsonUtility.FromJson<SystemOpenRankingData>(json_data.jsondata);
						break;
					case "league":
						allData.league = JsonUtility.FromJson<SystemLeagueData>(json_data.jsondata);
						break;
					case "kakera_view":
						allData.kakeraView = JsonUtility.FromJson<SystemKakeraViewData>(json_data.jsondata);
						break;
					case "game_config":
						// game_config carries several unrelated blocks under one type, and slotid
						// picks which field a block fills.
						switch (json_data.slotid)
						{
							case "0":
								allData.gameConfig = JsonUtility.FromJson<SystemGameConfigData>(json_data.jsondata);
								break;
							case "contribution":
								allData.gameConfigContribution = JsonUtility.FromJson<SystemGameConfigContributionData>( json_data.jsondata );
								break;
							case "sakasama":
								allData.gameConfigSakasama = JsonUtility.FromJson<SystemGameConfigSakasamaData>( json_data.jsondata );
								break;
							case "practice":
								allData.gameConfigPractice = JsonUtility.FromJson<SystemGameConfigPracticeData>(json_data.jsondata);
								break;
							case "battle_item":
								allData.gameConfigBattleItem = JsonUtility.FromJson<SystemGameConfigBattleItemData>(json_data.jsondata);
								break;
							case "character":
								allData.gameConfigCharacter = JsonUtility.FromJson<SystemGameConfigCharacterData>(json_data.jsondata);
								break;
							default:
								Debug.LogWarning("not support sysdatatype(game_config) slotid(" + json_data.slotid + ")");
								break;
						}
						break;
					case "gacha_config":
						allData.gachaConfig = JsonUtility.FromJson<SystemGachaConfigData>(json_data.jsondata);
						break;
					case "birthday":
						var birthdayData = JsonUtility.FromJson<SystemBirthdayData>(json_data.jsondata);
						birthdayData.id = json_data.slotid;
						allData.birthday.Add(birthdayData);
						break;
					case "eventdata":
						// Stays null for an unknown slotid, which makes the null check below skip
						// the entry.
						SystemEventDataBase eventData = null;
						switch (json_data.slotid)
						{
							case "TALBETOR":
								eventData = JsonUtility.FromJson<SystemEventDataTALBETOR>(json_data.jsondata);
								break;
							case "2312FirstAnniversary":
								eventData = JsonUtility.FromJson<SystemEventDataFirstAnniversary>(json_data.jsondata);
								break;
							case "2301ekiden":
								eventData = JsonUtility.FromJson<SystemEventData2301ekiden>(json_data.jsondata);
								break;
							case "2302bingo":
								eventData = JsonUtility.FromJson<SystemEventData2302bingo>(json_data.jsondata);
								break;
							case "2303sakuramochi":
								eventData = JsonUtility.FromJson<SystemEventData2303sakuramochi>(json_data.jsondata);
								break;
							case "2304Tsubaki":
								eventData = JsonUtility.FromJson<SystemEventData2304Tsubaki>(json_data.jsondata);
								break;
							case "2305Treasure":
								eventData = JsonUtility.FromJson<SystemEventData2305Treasure>(json_data.jsondata);
								break;
							case "2306Wedding":
								eventData = JsonUtility.FromJson<SystemEventData2306Wedding>(json_data.jsondata);
								break;
							case "2307Kakigori":
								eventData = JsonUtility.FromJson<SystemEventData2307Kakigori>(json_data.jsondata);
								break;
							case "2307QMA":
								eventData = JsonUtility.FromJson<SystemEventData2307QMA>(json_data.jsondata);
								break;
							case "2308Matsuri":
								eventData = JsonUtility.FromJson<SystemEventData2308Matsuri>(json_data.jsondata);
								break;
							case "2309Idol":
								eventData = JsonUtility.FromJson<SystemEventData2309Idol>(json_data.jsondata);
								break;
							case "2309TALBETOR2023":
								eventData = JsonUtility.FromJson<SystemEventData2309TALBETOR2023>(json_data.jsondata);
								break;
							case "2310Halloween":
								eventData = JsonUtility.FromJson<SystemEventData2310Halloween>(json_data.jsondata);
								break;
							case "2311Yocchando":
								eventData = JsonUtility.FromJson<SystemEventData2311Yocchando>(json_data.jsondata);
								break;
							case "2312Christmas":
								eventData = JsonUtility.FromJson<SystemEventData2312Christmas>(json_data.jsondata);
								break;
							default:
								Debug.LogWarning("not support eventdata " + json_data.slotid);
								break;
							
						}
						if (eventData == null)
						{
							break;
						}
						// event_id and stoptime come from the envelope, and the entry is stored
						// under the same slotid that chose its concrete type.
						eventData.event_id = json_data.slotid;
						eventData.stoptime = json_data.stoptime;
						allData.eventData.Add(json_data.slotid, eventData);
						break;
					case "mode_select_config":
						allData.modeSelectConfig = JsonUtility.FromJson<SystemModeSelectConfigData>(json_data.jsondata);
						break;
					case "verification":
						// As with game_config, slotid selects which verification field the JSON
						// fills.
						switch (json_data.slotid)
						{
							case "":
								//サーバー動作検証用
								allData.verification = JsonUtility.FromJson<SystemVerificationData>(json_data.jsondata);
								break;
							case "spring_bone":
								//SpringBone設定
								allData.verificationSpringBone = JsonUtility.FromJson<SystemVerificationSpringBoneData>(json_data.jsondata); ;
								break;
							case "asset_loader":
								allData.verificationAssetLoader = JsonUtility.FromJson<SystemVerificationAssetLoaderData>(json_data.jsondata); ;
								break;
							default:
								Debug.LogWarning("not support verification " + json_data.slotid);
								break;
						}
						break;
					case "exp_bonus":
						//EXPボーナス期間設定
						allData.expBonus = JsonUtility.FromJson<SystemExpBonusData>(json_data.jsondata);
						break;
					// This writes the same field as game_config with slotid "practice", so
					// whichever of the two entries comes later in the list wins.
					case "practice":
						allData.gameConfigPractice = JsonUtility.FromJson<SystemGameConfigPracticeData>(json_data.jsondata);
						break;
					case "mission":
						//ミッション設定
						allData.mission = JsonUtility.FromJson<SystemMissionData>(json_data.jsondata);
						break;
					case "enable_chara":
						//裏面対応キャラ設定
						allData.enableCharacter = JsonUtility.FromJson<SystemEnableCharacter>(json_data.jsondata);
						break;
					default:
						Debug.LogWarning("not support sysdatatype " + json_data.sysdatatype);
						break;
				}
				// Taken from every entry in turn, so the callback receives the last entry's
				// targettime.
				targettime = json_data.targettime;
			}
			CallbackUtil.InvokeSafety( callback, allData, targettime );
		}

		/// <summary>
		/// テスト用のシステムデータを保存
		/// </summary>
		public IEnumerator CoSaveTest()
		{
			isError = false;
			UserDataJsonSample_systemdata json = new UserDataJsonSample_systemdata();
			json.data1 = "test";
			json.data2 = "";
			json.data3 = 1;

			XrpcResponseHelperSimple call = new XrpcResponseHelperSimple();
			// Sends a fixed sample object as JSON under sysdatatype "test", together with fixed
			// literal arguments. No response data is read, only the error flag.
			OblazaXrpcModule.XrpcMethodSetSystemData.Request("test", "PCBID", "0", 0, JsonUtility.ToJson(json), 0, call.Callback);
			yield return call.CoWaitForXrpcFinish();
			isError = call.isError;
			if ( call.isError )
				yield break;
			call = null;
		}

		/// <summary>
		/// ランキングデータを取得
		/// </summary>
		public IEnumerator CoGetRankingData(string ranking_id, Action<GetRankingResponse> callback)
		{
			isError = false;

			XrpcResponseHelper<GetRankingResponse> call = new XrpcResponseHelper<GetRankingResponse>();
			OblazaXrpcModule.XrpcMethodPlayerGetRanking.Request(ranking_id, call.Callback);
			yield return call.CoWaitForXrpcFinish();
			isError = call.isError;
			// On failure the callback is not invoked, and the raw response object is passed
			// through unchanged on success.
			if ( call.isError )
				yield break;

			CallbackUtil.InvokeSafety( callback, call.result );
		}
		/// <summary>
		/// Same pattern as CoGetRankingData: ref_id, ranking_id and score are forwarded to the
		/// request, and the callback runs only when the call succeeds.
		/// </summary>
		public IEnumerator CoGetNowRank(string ref_id, string ranking_id, int score, Action<GetNowRankResponse> callback)
		{
			isError = false;

			XrpcResponseHelper<GetNowRankResponse> call = new XrpcResponseHelper<GetNowRankResponse>();
			OblazaXrpcModule.XrpcMethodPlayerGetNowRank.Request(ref_id, ranking_id, score, call.Callback);
			yield return call.CoWaitForXrpcFinish();
			isError = call.isError;
			if ( call.isError )
				yield break;

			CallbackUtil.InvokeSafety( callback, call.result );

		}

	}
}
