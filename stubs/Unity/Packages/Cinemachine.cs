// Stand-in of the Cinemachine package: a virtual camera holds its priority and targets; no camera is driven.
using UnityEngine;

namespace Cinemachine
{
	public abstract partial class CinemachineVirtualCameraBase : MonoBehaviour
	{
		public int Priority { get; set; } = 10;
		public virtual Transform Follow { get; set; }
		public virtual Transform LookAt { get; set; }
	}
	public partial class CinemachineVirtualCamera : CinemachineVirtualCameraBase { }
}
