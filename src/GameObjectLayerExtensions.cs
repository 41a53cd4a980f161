using UnityEngine;

/// <summary>
/// Layer helpers for GameObject trees.
/// </summary>
public static class GameObjectLayerExtensions
{
    /// <summary>Puts the object and every descendant (inactive ones too) on the layer.</summary>
    public static void SetLayerRecursively(this GameObject gameObject, int layer)
    {
        if (gameObject == null) return;
        gameObject.layer = layer;
        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetLayerRecursively(layer);
        }
    }
}
