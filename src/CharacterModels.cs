/*
 * Holds the instantiated human and oni character models and their optional pets, and controls
 * their visibility, teardown and spring-bone physics. The constructor records the renderers of
 * each model and its pet that are enabled at that moment, one list per side; the two visibility
 * methods toggle these lists and Dispose clears them. The static helpers work on any GameObject.
 * They use reflection handles to non-public SpringBone members, cached once per type, to
 * reinitialize spring state after a position change or an unfreeze, and to copy spring state
 * between two hierarchies by bone name.
 */
using System.Collections.Generic;
using System.Reflection;
using Unity.Animations.SpringBones;
using UnityEngine;

/// <summary>
/// 各キャラクターモデル + アクセサリ
/// </summary>
public class CharacterModels : System.IDisposable
{
	/// <summary>
	/// SpringBone 再初期化メソッド
	/// </summary>
	private static readonly MethodInfo springBoneMethod_InitializeSpringLengthAndTipPosition
		= typeof(SpringBone).GetMethod("InitializeSpringLengthAndTipPosition"
										, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod);

	/// <summary>
	/// SpringBone フィールドインスタンス
	/// </summary>
	private static readonly FieldInfo[] springBoneFields = new FieldInfo[]{ typeof(SpringBone).GetField("springLength"                 , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("currTipPos"                    , BindingFlags.Instance | BindingFlags.NonPublic)	// ← 速度情報の保存とか
																		  , typeof(SpringBone).GetField("prevTipPos"                    , BindingFlags.Instance | BindingFlags.NonPublic)	// ← 速度情報の保存とか
																		  , typeof(SpringBone).GetField("lengthsToLimitTargets"         , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("boneAxis"                      , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("initialLocalRotation"          , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("actualLocalRotation"           , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("skinAnimationLocalRotation"    , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("localRotation"                 , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("localToWorld"                  , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("outLocalRotation"              , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("parentRotation"                , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("pivotForward"                  , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("pivotRight"                    , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("pivotUp"                       , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("position"                      , BindingFlags.Instance | BindingFlags.NonPublic)
																		  , typeof(SpringBone).GetField("rotation"                      , BindingFlags.Instance | BindingFlags.NonPublic) };

	/// <summary>
	/// 人のモデル
	/// </summary>
	public GameObject HitoModel { get; }

	/// <summary>
	/// 鬼のモデル
	/// </summary>
	public GameObject OniModel { get; }

	/// <summary>
	/// 人のペットモデル
	/// </summary>
	public GameObject HitoPet { get; }

	/// <summary>
	/// 鬼のペットモデル
	/// </summary>
	public GameObject OniPet { get; }

	/// <summary>
	/// サーバー用に加工する。
	/// </summary>
	public void SetServerMode()
	{
		// Only the two main models are processed; the pet models keep their spring and face
		// components.
		this.SetServerMode(this.HitoModel);
		this.SetServerMode(this.OniModel);
	}

	/// <summary>
	/// サーバー用に加工する。
	/// </summary>
	private void SetServerMode(GameObject obj)
	{
		// Unity's null comparison is also true for a destroyed object, so after Dispose both
		// models are skipped here.
		if( obj == null )
		{
			return;
		}

		// SpringBone
		var bones = obj.GetComponentsInChildren<SpringBone>();
		// Object.Destroy removes components at the end of the current frame, so they still exist
		// for the rest of this frame.
		foreach (var bone in bones)
		{
			Object.Destroy(bone);
		}

		// SpringManager
		var managers = obj.GetComponentsInChildren<SpringManager>();
		foreach (var manager in managers)
		{
			Object.Destroy(manager);
		}
		
		// 表情
		var faceAnims = obj.GetComponentsInChildren<CharacterFaceAnim>();
		foreach (var faceAnim in faceAnims)
		{
			Object.Destroy(faceAnim);
		}
	}

	/// <summary>
	/// 座標を書き換える時の後処理。
	/// </summary>
	/// <param name="obj"></param>
	public static void WarpPositionPostPrecess(GameObject obj)
	{
		// This loop only logs, when a ground-colliding manager's ground height is above the
		// object's root position; nothing is moved.
		var managers = obj.GetComponentsInChildren<SpringManager>();
		foreach (var manager in managers)
		{
			if (manager.collideWithGround && obj.transform.position.y < manager.groundHeight)
			{
				Debug.LogWarning($"groundHeightよりも下に居る {obj.transform.position}");
			}
		}
		var bones = obj.GetComponentsInChildren<SpringBone>();
		foreach (var bone in bones)
		{
			// Calls SpringBone's non-public InitializeSpringLengthAndTipPosition with no arguments
			// on every bone under obj, so each bone's spring state is rebuilt for the new
			// position.
			CharacterModels.springBoneMethod_InitializeSpringLengthAndTipPosition.Invoke(bone, null);
		}
	}
	
	/// <summary>
	/// Sets freeze on every SpringManager under obj; unfreezing also runs WarpPositionPostPrecess,
	/// so every bone's spring state is reinitialized when physics resumes.
	/// </summary>
	public static void SetSpringBoneFreeze(GameObject obj, bool freeze)
	{
		var managers = obj.GetComponentsInChildren<SpringManager>();
		foreach (var manager in managers)
		{
			manager.freeze = freeze;
		}

		if(!freeze)
		{
			CharacterModels.WarpPositionPostPrecess(obj);
		}
	}

	/// <summary>
	/// SpringBone のコンポーネント情報をコピーする。
	/// </summary>
	/// <param name="cloned"></param>
	/// <param name="original"></param>
	public static void SpringBoneCopy(GameObject cloned, GameObject original)
	{
		// Bones are matched by name, not by hierarchy position: each cloned bone copies from the
		// first original whose name compares equal, so if several originals share a name only the
		// first is ever used as a source.
		var originalSpringBones = original.GetComponentsInChildren<SpringBone>();
		var springBones = cloned.GetComponentsInChildren<SpringBone>();
		for (int i = 0; i < springBones.Length; ++i)
		{
			var sb = springBones[i];
			var originalSb = System.Array.Find( originalSpringBones, (_sb) => _sb.name.CompareTo(sb.name) == 0);

			if(originalSb == null)
			{
				// 名前がなかったらコピーしない。
				continue;
			}

			// リフレクションで該当フィールド値をコピー。
			foreach( var it in CharacterModels.springBoneFields )
			{
				// Each of the 17 cached private fields, including both tip positions, is read from
				// the original and written to the clone.
				it.SetValue(sb, it.GetValue(originalSb));
			}
		}
	}

	/// <summary>
	/// リソース
	/// </summary>
	readonly System.IDisposable m_resources;

	/// <summary>
	/// 破棄されたか
	/// </summary>
	public bool IsDisposed { get; private set; }

	/// <summary>
	/// 破棄する。
	/// </summary>
	public void Dispose()
	{
		// Repeated calls return here, so models are destroyed and resources disposed at most once.
		if (this.IsDisposed)
		{
			return;
		}

		// Unity's bool conversion is false for null or destroyed objects, so absent pets are
		// skipped.
		if (this.HitoModel)
		{
			Object.Destroy(this.HitoModel);
		}

		if(this.OniModel)
		{
			Object.Destroy(this.OniModel);
		}
		if(this.HitoPet)
		{
			Object.Destroy(this.HitoPet);
		}

		if(this.OniPet)
		{
			Object.Destroy(this.OniPet);
		}

		// resources is disposed without a null check, so the constructor must receive a non-null
		// value.
		m_resources.Dispose();

		// Dropping the lists makes later SetHitoRendererEnabled and SetOniRendererEnabled calls do
		// nothing.
		hitoRenderer?.Clear();
		hitoRenderer = null;

		oniRenderer?.Clear();
		oniRenderer = null;

		this.IsDisposed = true;
	}

	/// <summary>
	/// 人モデルを表示。非表示切り替え
	/// </summary>
	/// <param name="enabled"></param>
	public void SetHitoRendererEnabled(bool enabled)
	{
		// Only renderers that were enabled at construction are in the list; ones disabled then are
		// never switched on here.
		if(hitoRenderer != null)
		{
			foreach(var it in hitoRenderer)
			{
				it.enabled = enabled;
			}
		}
	}

	/// <summary>
	/// 鬼モデルを表示。非表示切り替え
	/// </summary>
	/// <param name="enablded"></param>
	public void SetOniRendererEnabled(bool enablded)
	{
		if(oniRenderer != null)
		{
			foreach (var it in oniRenderer)
			{
				it.enabled = enablded;
			}
		}
	}

	/// <summary>
	/// Renderers of the human model plus its pet, and of the oni model plus its pet; null after
	/// Dispose.
	/// </summary>
	private List<Renderer> hitoRenderer;
	private List<Renderer> oniRenderer;

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="hitoPrefab"></param>
	/// <param name="oniPrefab"></param>
	/// <param name="resources"></param>
	public CharacterModels(GameObject hitoPrefab, GameObject oniPrefab, GameObject hitoPetPrefab, GameObject oniPetPrefab, System.IDisposable resources)
	{
		this.HitoModel = hitoPrefab;
		this.OniModel = oniPrefab;
		this.HitoPet = hitoPetPrefab;
		this.OniPet = oniPetPrefab;
		this.IsDisposed = false;
		m_resources = resources;
		
		hitoRenderer = new List<Renderer>();
		// HitoModel and OniModel are used without a null check, so both must be non-null; only the
		// pets are optional.
		foreach ( var it in this.HitoModel.GetComponentsInChildren<Renderer>() )
		{
			// Renderers already disabled are left out, so toggling visibility back on restores the
			// originally visible set.
			if (it.enabled) { hitoRenderer.Add(it); }
		}
		if (this.HitoPet != null)
		{
			foreach ( var it in this.HitoPet.GetComponentsInChildren<Renderer>() )
			{
				if (it.enabled) { hitoRenderer.Add(it); }
			}
		}

		oniRenderer = new List<Renderer>();
		foreach ( var it in this.OniModel.GetComponentsInChildren<Renderer>() )
		{
			if (it.enabled) { oniRenderer.Add(it); }
		}
		if (this.OniPet != null)
		{
			foreach ( var it in this.OniPet.GetComponentsInChildren<Renderer>() )
			{
				if (it.enabled) { oniRenderer.Add(it); }
			}
		}
	}
}
