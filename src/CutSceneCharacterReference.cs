/*
 * Exposes an inspector-set array of Transforms for cut-scene code to read.
 */
using UnityEngine;


public class CutSceneCharacterReference : MonoBehaviour
{
    [SerializeField]
    public Transform[] referenceTransform;
}
