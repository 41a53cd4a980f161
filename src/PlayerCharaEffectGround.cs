/*
 * Each frame, keeps the object under the player on the nearest Floor surface within RayDistance
 * below it and tilts it to match that surface's normal. If there is no such surface, it is moved
 * to local y -100.
 */
using UnityEngine;

public class PlayerCharaEffectGround : MonoBehaviour
{
	[SerializeField]
	private float RayDistance = 1.5f;
	private const float HightOffset = 0.1f;

	private void Update()
	{
		// 地面との間にあるオブジェクトのタイプのうち、Floorのタイプを持ち、距離が近いものに対してエフェクトを生成
		Vector3 localPos = gameObject.transform.localPosition;
		// y is reset to 0.1 first so the ray starts from the same height each frame. A hit at
		// distance 0.4 then gives local y 0.1 - 0.4 = -0.3.
		localPos.y = HightOffset;
		gameObject.transform.localPosition = localPos;

		bool isHitGround = false;
		var result = Physics.RaycastAll(this.transform.position, Vector3.down, RayDistance);
		var chachedNormalHsit = new Quaternion();
		if (result.Length > 0)
		{
			float chachedDistnace = float.MaxValue;
			foreach (var one in result)
			{
				var attr = StageObjectAttribute.FindStageObjectAttribute(one.collider.gameObject);
				if (attr != null)
				{
					if (attr.type == StageObjectType.Floor)
					{
						if (chachedDistnace > one.distance)
						{
							chachedDistnace = one.distance;
							chachedNormalHsit.SetFromToRotation(Vector3.up, one.normal);
						}
						isHitGround = true;
					}
				}
			}

			if (isHitGround)
			{
				localPos.y -= chachedDistnace;
				gameObject.transform.localPosition = localPos;

				var rot = chachedNormalHsit.eulerAngles;
				transform.eulerAngles = rot;
			}
			else
			{
				localPos.y = -100f;
				gameObject.transform.localPosition = localPos;
			}
		}
		else
		{
			localPos.y = -100f;
			gameObject.transform.localPosition = localPos;
		}
	}
}
