/*
 * When a collider tagged Player enters, fires the animator's ON trigger if one is assigned, and
 * plays the LabelBgm sound as a 3D effect at this object when the label is non-empty.
 */
using UnityEngine;

public class CommonStageObjectStagingEffect : MonoBehaviour
{
    [SerializeField]
    Animator animator;
    [SerializeField]
    string LabelBgm;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (this.animator != null)
            {
                this.animator?.SetTrigger("ON");
            }

            if ((this.LabelBgm != null) && (this.LabelBgm != string.Empty) )
            {
                UJKAudio.Play3DSfx(this.LabelBgm, gameObject);
            }
        }
    }
}
