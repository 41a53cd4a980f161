using UnityEngine;

/// <summary>
/// Marks the face of a character model; the facial expressions are played by the Animator on the
/// same object (PlayerCharaEmote drives it). A headless server removes it.
/// </summary>
[RequireComponent(typeof(Animator))]
public class CharacterFaceAnim : MonoBehaviour
{
}
