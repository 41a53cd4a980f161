using UnityEngine;

namespace Katana
{
    /// <summary>
    /// GameObject extension helpers.
    /// </summary>
    public static class GameObjectSupport
    {
        /// <summary>The component of type T on the object, added first when there is none.</summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }
    }
}
