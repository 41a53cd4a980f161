/*
 * Generic singleton base for MonoBehaviours: Instance finds an existing T in the scene or creates
 * a new GameObject for one, runs initialize once and caches it; Awake destroys extra components
 * and OnDestroy clears the cache.
 */
using UnityEngine;

/// <summary>
/// シーンを跨いで存在できるクラステンプレート
/// </summary>
/// <typeparam name="T"></typeparam>
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
	protected static T instance;
	/// <summary>
	/// シーン跨ぎで存在するインスタンス
	/// </summary>
	public static T Instance
	{
		get
		{
			return init();
		}
	}

	/// <summary>
	/// インスタンスがシーン上に存在しているかどうか
	/// </summary>
	public static bool isInstanceExists
	{
		get
		{
			return instance != null;
		}
	}

	// 初期化
	private static T init()
	{
		if (instance == null)
		{
			// シーン上から探す
			T find = FindObjectOfType(typeof(T)) as T;
			if (find == null)
			{
				// いなければ生成
				var go = new GameObject(typeof(T).Name);
				find = go.AddComponent<T>();
			}

			// initialize runs only while bInitialized is still false, so overrides must call the
			// base to mark the object initialized.
			if (find != null && !find.bInitialized)
			{
				// 初期化していなければ初期化
				find.initialize();
			}

			instance = find;
		}
		return instance;
	}

	protected bool bInitialized;
	/// <summary>
	/// 初期化実装
	/// </summary>
	protected virtual void initialize()
	{
		bInitialized = true;
	}

	protected virtual void Awake()
	{
		// 自分以外のインスタンスがシーン中に存在していたら消す
		if (instance != null && instance != this)
		{
			// Only this component is destroyed; its GameObject stays.
			Destroy(this);
			return;
		}
		// 初期化
		init();
	}

	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
