/*
 * Copies the parent camera's field of view each frame after updates, so this child camera matches
 * the main view.
 */
using UnityEngine;

public class PlayerInfoCamera : MonoBehaviour
{
    private Camera camMain;
    private Camera camThis;

    void Start()
    {
        camMain = this.transform.parent.GetComponent<Camera>();
        camThis = GetComponent<Camera>();
    }

    void LateUpdate()
    {
        if (camMain != null && camThis != null)
        {
            camThis.fieldOfView = camMain.fieldOfView;
        }
    }
}
