/*
 * Replaces every use of one named material under modelsRoot with a single shared copy, then plays
 * a list of addressable video clips into that copy's texture one after another. Start is a
 * coroutine that quits early for the -nomovie argument, for scenes whose name contains "Tutorial",
 * or when no material matches. Otherwise it loads each distinct clip key, creates one VideoPlayer
 * per key as each load completes, waits for all loads, and starts the first player. OnPlayFinish,
 * subscribed to each player's loopPointReached, hands the texture to the next player and wraps
 * back to index 0. OnDestroy unsubscribes the players and releases the loads and the texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Video;
using Debug = UnityEngine.Debug;

/// <summary>
/// ステージのムービーマテリアルを制御する
/// </summary>
public class StageMovieController : MonoBehaviour
{
	/// <summary>
	/// Filled by the load callbacks, one player per distinct RuntimeKey, so entries of videoList
	/// that repeat a key share one player.
	/// </summary>
	private Dictionary<object, VideoPlayer> vpList = new Dictionary<object, VideoPlayer>();

	[SerializeField]
	private GameObject modelsRoot;

	[SerializeField]
	private string replaceMaterialName;

	[SerializeField]
	private AssetReference[] videoList = null;

	/// <summary>
	/// One load operation per distinct key; the ContainsKey check keeps a repeated key from being
	/// loaded twice and from throwing on Add.
	/// </summary>
	private Dictionary<object, ContentsAssetLoadOperator<VideoClip>> videoAopList = new Dictionary<object, ContentsAssetLoadOperator<VideoClip>>();

	private RenderTexture m_Texture;
	private Material m_Material;
	/// <summary>
	/// Position in videoPlayerList of the only player currently writing into m_Texture.
	/// </summary>
	private int m_Index = 0;
	/// <summary>
	/// Also makes OnDestroy skip all cleanup.
	/// </summary>
	private bool isNoMovie = false;

	private VideoPlayer[] videoPlayerList = null;

	// Start is called before the first frame update
	IEnumerator Start()
	{
		this.isNoMovie = CommandLineArgument.IsExists("-nomovie", true);

		if (isNoMovie)
		{
			yield break;
		}

		// チュートリアルだったら無効とする
		{
			// IndexOf gives -1 when absent, so a match at any position, including 0, disables the
			// movie.
			int chk = gameObject.scene.name.IndexOf("Tutorial");
			if (0 <= chk)
			{
				Debug.Log($"チュートリアルはムービーマテリアル無効");
				isNoMovie = true;
				yield break;
			}
		}

		// 入れ替え対象マテリアルを探す
		{
			MeshRenderer[] rendererList = modelsRoot.GetComponentsInChildren<MeshRenderer>();
			foreach (var renderer in rendererList)
			{
				// The result array is built separately and assigned back whole at the end, because
				// changing elements of the array returned by materials does not update the
				// renderer.
				Material[] materialList = new Material[renderer.materials.Length];
				for (int i = 0; i < renderer.materials.Length; i++)
				{
					var material = renderer.materials[i];

					if (material.name.CompareTo(replaceMaterialName) == 0)
					{
						// Only the first match is cloned, and every matching slot on every
						// renderer gets that same clone, so one texture drives all of them.
						if (m_Material == null)
						{
							m_Material = Instantiate(material);
							m_Material.name = "Movie";
						}
						materialList[i] = m_Material;
					}
					else
					{
						materialList[i] = material;
					}
				}
				renderer.materials = materialList;
			}
		}

		// マテリアルが見つかった場合はビデオテクスチャを設定
		if (m_Material != null)
		{
			// 512x384 target with a 24-bit depth buffer, bound as both base and emission map.
			m_Texture = new RenderTexture(512, 384, 24);

			m_Material.SetTexture("_BaseMap", m_Texture);
			m_Material.SetTexture("_EmissionMap", m_Texture);
		}
		else
		{
			Debug.Log($"ムービーマテリアルなし");
			yield break;
		}

		for (int i = 0; i < videoList.Length; i++)
		{
			object key = videoList[i].RuntimeKey;

			// リソースシステムから取得
			if (!videoAopList.ContainsKey(key))
			{
				var aop = ContentsAssetLoader.LoadAssetsByKey<VideoClip>(key, true);
				// key is declared inside the loop, so each callback adds its player under its own
				// key.
				aop.completed += delegate (CallbackReceiver<object, VideoClip> _aop)
				{
					// ビデオプレイヤーの生成
					var vp = gameObject.AddComponent<VideoPlayer>();
					vp.source = VideoSource.VideoClip;
					vp.clip = _aop.result2;
					vp.playOnAwake = false;
					// The player does not start on its own and does not loop, so loopPointReached
					// fires at the clip's end and advances the chain.
					vp.waitForFirstFrame = true;
					vp.isLooping = false;
					vp.skipOnDrop = true;
					vp.playbackSpeed = 1.0f;
					vp.aspectRatio = VideoAspectRatio.FitHorizontally;
					vp.audioOutputMode = VideoAudioOutputMode.None;

					if (vpList != null)
					{
						vpList.Add(key, vp);
					}
				};
				videoAopList.Add(key, aop);
			}
		}

		foreach (var pair in videoAopList)
		{
			yield return pair.Value;
		}

		// 再生用の配列を作る
		videoPlayerList = new VideoPlayer[videoList.Length];
		for (int i = 0; i < videoList.Length; i++)
		{
			// Index i gets the player of entry i's key, so a repeated key puts the same player at
			// several indices.
			videoPlayerList[i] = vpList[videoList[i].RuntimeKey];
		}

		// コールバックの購読解除リストを作る
		HashSet<VideoPlayer> set = new HashSet<VideoPlayer>();

		// ビデオの設定
		foreach (var vp in videoPlayerList)
		{
			// プレイヤーの停止
			vp.Stop();

			// A player that appears at several indices is subscribed once, so OnPlayFinish runs
			// once per clip end.
			if (!set.Contains(vp))
			{
				vp.loopPointReached += OnPlayFinish;
				set.Add(vp);
			}
		}

		videoPlayerList[m_Index].targetTexture = m_Texture;
		videoPlayerList[m_Index].Play();
	}

	private void OnDestroy()
	{
		if (isNoMovie)
		{
			return;
		}

		// プレイヤーの解放
		if (videoPlayerList != null)
		{
			// A repeated player is unsubscribed more than once; removing a handler that is not
			// attached does nothing.
			foreach (var vp in videoPlayerList)
			{
				vp.targetTexture = null;
				vp.Stop();

				vp.loopPointReached -= OnPlayFinish;
			}
		}

		// アセットの解放
		foreach (var pair in videoAopList)
		{
			pair.Value.Release();
		}
		videoAopList = null;

		// テクスチャの削除
		if (m_Texture != null)
		{
			m_Texture.Release();
			m_Texture = null;
		}

		vpList.Clear();
	}

	/// <summary>
	/// With three players, index 2 becomes 3, which is not below Length, so it wraps to 0. The
	/// finished player is stopped and detached before the next one is attached. With a single
	/// player, the same player is detached, reattached and restarted, so the clip repeats.
	/// </summary>
	public void OnPlayFinish(VideoPlayer source)
	{
		this.m_Index++;
		if( this.videoPlayerList.Length <= this.m_Index )
		{
			this.m_Index = 0;
		}

		source.Stop();

		source.targetTexture = null;

		this.videoPlayerList[this.m_Index].targetTexture = this.m_Texture;
		this.videoPlayerList[this.m_Index].Play();
	}
}
