/*
 * Holds inspector-set surface properties for a stage object: its material kind, its type, and
 * flags for slower movement, blocked jumping, and passing over by jump or slide, all exposed
 * read-only. The static lookup goes through the shared cache.
 */
using UnityEngine;

public class StageObjectAttribute : MonoBehaviour
{
	[Header("このオブジェクトの材質")]
	[SerializeField]
	private StageObjectMaterial m_objectMaterialType;

	[Header("このオブジェクトのタイプ")]
	[SerializeField]
	private StageObjectType m_Type;

	[SerializeField]
	[Header("このオブジェクトに乗ると移動が遅くなる")]
	private bool m_SlowMove;

	[SerializeField]
	[Header("このオブジェクトに乗るとジャンプが出来なくなる")]
	private bool m_isNotJumpable;

	[SerializeField]
	[Header("ジャンプで超える事が出来る")]
	private bool m_isJumpThrough;

	[SerializeField]
	[Header("スライディングで超える事が出来る")]
	private bool m_isSlideThrough;

	public StageObjectMaterial materialType => this.m_objectMaterialType;
	public StageObjectType type => this.m_Type;

	public bool slowMove => this.m_SlowMove;

	public bool isNotJumpable => this.m_isNotJumpable;

	public bool isJumpThrough => this.m_isJumpThrough;

	public bool isSlideThrough => this.m_isSlideThrough;

	/// <summary>
	/// Returns the component on obj, or else the nearest one found by GetComponentInParent, or
	/// null; the answer is cached per object.
	/// </summary>
	public static StageObjectAttribute FindStageObjectAttribute(GameObject obj)
	{
		return StageObjectAttributeCache.Instance.FindStageObjectAttribute(obj);
	}
}
