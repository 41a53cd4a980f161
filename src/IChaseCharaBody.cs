using UnityEngine;

/// <summary> 位置や速度の情報 </summary>
public interface IChaseCharaBody
{
	/// <summary> Transform.position </summary>
	Vector3 position { get; }

	/// <summary> 速度 </summary>
	Vector3 velocity { get; }

	/// <summary> Transform.rotation </summary>
	Quaternion rotation { get; }

	/// <summary>
	/// The object this body belongs to.
	/// </summary>
	GameObject gameObject { get; }
}
