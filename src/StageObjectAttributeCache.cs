/*
 * Memoizes StageObjectAttribute lookups per GameObject. The cache lives on a GameObject created in
 * the active scene the first time Instance is read. Instance holds it only through a weak
 * reference and creates a new cache object whenever that reference yields no target.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// ステージオブジェクト属性キャッシュクラス
/// </summary>
public class StageObjectAttributeCache : MonoBehaviour
{
	private Dictionary<GameObject, StageObjectAttribute> cache = new Dictionary<GameObject, StageObjectAttribute>();

	/// <summary>
	/// Weak, so this static does not itself keep the cache alive; a new cache starts empty.
	/// </summary>
	private static WeakReference<StageObjectAttributeCache> instance;

	private static StageObjectAttributeCache CreateInstance()
	{
		var obj = new GameObject(nameof(StageObjectAttributeCache), typeof(StageObjectAttributeCache));
		var scene = SceneManager.GetActiveScene();
		SceneManager.MoveGameObjectToScene(obj, scene);
		return obj.GetComponent<StageObjectAttributeCache>();
	}

	public static StageObjectAttributeCache Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new WeakReference<StageObjectAttributeCache>(CreateInstance());
			}

			StageObjectAttributeCache holdvalue = null;
			if (!instance.TryGetTarget(out holdvalue))
			{
				holdvalue = CreateInstance();
				instance.SetTarget(holdvalue);
			}
			return holdvalue;
		}
	}

	/// <summary>
	/// A hit returns the stored value as is, including a stored null for an object with no
	/// attribute on itself or its parents, so misses are cached too. Entries are never removed, so
	/// components added or removed after the first lookup are not seen for that object.
	/// </summary>
	public StageObjectAttribute FindStageObjectAttribute(GameObject obj)
	{
		if (this.cache.ContainsKey(obj))
		{
			return this.cache[obj];
		}

		StageObjectAttribute attr = obj.GetComponent<StageObjectAttribute>();
		if (attr != null)
		{
			this.cache.Add(obj, attr);
			return attr;
		}

		var parent = obj.GetComponentInParent<StageObjectAttribute>();
		this.cache.Add(obj, parent);
		return this.cache[obj];
	}
}
