// Stand-in of the spring bone plug-in (Unity.Animations.SpringBones): bones keep their spring state fields, which the code copies by reflection; the manager holds freeze and ground settings. No spring motion is simulated.
using UnityEngine;

namespace Unity.Animations.SpringBones
{
	public partial class SpringBone : MonoBehaviour
	{
		public float radius = 0.05f;

		float springLength;
		Vector3 currTipPos, prevTipPos;
		float[] lengthsToLimitTargets = new float[0];
		Vector3 boneAxis = new Vector3(-1f, 0f, 0f);
		Quaternion initialLocalRotation = Quaternion.identity, actualLocalRotation = Quaternion.identity, skinAnimationLocalRotation = Quaternion.identity,
			localRotation = Quaternion.identity, outLocalRotation = Quaternion.identity, parentRotation = Quaternion.identity, rotation = Quaternion.identity;
		Matrix4x4 localToWorld = Matrix4x4.identity;
		Vector3 pivotForward, pivotRight, pivotUp, position;

		void Awake()
		{
			initialLocalRotation = actualLocalRotation = skinAnimationLocalRotation = localRotation = transform.localRotation;
			var child = transform.childCount > 0 ? transform.GetChild(0) : null;
			if (child != null) boneAxis = child.localPosition.normalized;
			InitializeSpringLengthAndTipPosition();
		}

		/// <summary>Measures the spring from the bone to its tip and puts the tip, now and before, at rest.</summary>
		void InitializeSpringLengthAndTipPosition()
		{
			var child = transform.childCount > 0 ? transform.GetChild(0) : null;
			springLength = child != null ? Vector3.Distance(transform.position, child.position) : 0f;
			currTipPos = prevTipPos = transform.position + transform.rotation * boneAxis * springLength;
			position = transform.position;
			rotation = transform.rotation;
			parentRotation = transform.parent != null ? transform.parent.rotation : Quaternion.identity;
		}
	}

	public partial class SpringManager : MonoBehaviour
	{
		public bool freeze;
		public bool collideWithGround = true;
		public float groundHeight;
		public SpringBone[] springBones = new SpringBone[0];
	}
}
