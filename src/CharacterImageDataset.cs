using UnityEngine;

/// <summary>
/// One character's UI image set ("Character/{dir}/ui_{character}.asset": portrait, sticker and
/// their placement). The code only loads it and hands it to CharacterImage; its art is not read.
/// </summary>
public class CharacterImageDataset : ScriptableObject
{
}
