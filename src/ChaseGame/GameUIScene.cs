/*
 * Waits, checking once per frame, until the scene named GameUI is loaded. It then destroys every
 * root object of that scene that carries a Camera or Light, and keeps the root named Canvas as
 * m_canvas.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace ChaseGame
{
    public class GameUIScene : MonoBehaviour
    {
        private Transform m_canvas;

        private IEnumerator Start()
        {
            Scene targetScene;

            do
            {
                yield return null;
                targetScene = SceneManager.GetSceneByName("GameUI");
            }
            while (targetScene.IsValid() == false);

            foreach (var root in targetScene.GetRootGameObjects())
            {
                if (root.GetComponent<Camera>() != null || root.GetComponent<Light>() != null)
                {
                    Destroy(root);
                }

                if (root.name == "Canvas")
                {
                    m_canvas = root.transform;
                }
            }
        }
    }
}
