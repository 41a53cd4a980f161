// Stand-in of the Addressables package's asset references (UnityEngine.AddressableAssets.AssetReference*): an address kept as a serialized key, loaded through Addressables.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
	[Serializable]
	public partial class AssetReference
	{
		[SerializeField] protected internal string m_AssetGUID = "";
		[SerializeField] string m_SubObjectName;
		public AssetReference() { }
		public AssetReference(string guid) { m_AssetGUID = guid ?? ""; }
		public virtual object RuntimeKey => string.IsNullOrEmpty(m_SubObjectName) ? m_AssetGUID : $"{m_AssetGUID}[{m_SubObjectName}]";
		/// <summary>
		/// Each call starts a new load and keeps no handle; the package's AssetReference stores it
		/// and logs an error when loaded twice.
		/// </summary>
		public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() => Addressables.LoadAssetAsync<TObject>(RuntimeKey);
		public AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null) => Addressables.InstantiateAsync(RuntimeKey, parent);
		public void ReleaseInstance(GameObject obj) => Addressables.ReleaseInstance(obj);
		public override string ToString() => RuntimeKey?.ToString() ?? "";
	}
	[Serializable] public partial class AssetReferenceT<TObject> : AssetReference where TObject : Object
	{
		public AssetReferenceT(string guid) : base(guid) { }
		public AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
	}
	[Serializable] public partial class AssetReferenceGameObject : AssetReferenceT<GameObject> { public AssetReferenceGameObject(string guid) : base(guid) { } }
}
