/*
 * Shows the target while the escape gate is open and hides it while closed; it starts hidden.
 */
using UnityEngine;

public class EscapeButtonExtentionActivater : MonoBehaviour
{
    [SerializeField]
    GameObject target;

    [SerializeField]
    EscapeButton escapeButton;

    void Start() {
        escapeButton.OnGateOpen += () => target.SetActive(true);
        escapeButton.OnGateClose += () => target.SetActive(false);
        target.SetActive(false);
    }
}
