/*
 * Extension methods that show or hide UI objects through the first mechanism found: a Canvas's
 * enabled flag, else a CanvasGroup's alpha, raycast and interactable settings, else the
 * GameObject's active state. Each returns false for a null or destroyed target and true once it
 * has acted. Component overloads forward to their GameObject, while CanvasGroup overloads change
 * the group directly.
 */
using UnityEngine;

namespace ChaseGame
{
    public static class VisibleSupport
    {
        public static bool Activate(this GameObject gameObject)
        {
            // Unity's bool conversion is also false for destroyed objects, so those return false
            // instead of being touched.
            if (!gameObject)
            {
                return false;
            }

            // A Canvas takes priority, so an object with both a Canvas and a CanvasGroup only has
            // its Canvas toggled; the object itself stays active either way.
            var canvas = gameObject.GetComponent<Canvas>();
            if (canvas)
            {
                canvas.enabled = true;
                return true;
            }

            var canvasGroup = gameObject.GetComponent<CanvasGroup>();
            if (canvasGroup)
            {
                canvasGroup.alpha = 1f;
                canvasGroup.blocksRaycasts = true;
                canvasGroup.interactable = true;
                return true;
            }

            // Reached only when neither a Canvas nor a CanvasGroup is present, so only here does
            // the active state change.
            gameObject.SetActive(true);
            return true;
        }

        public static bool Deactivate(this GameObject gameObject)
        {
            if (!gameObject)
            {
                return false;
            }

            var canvas = gameObject.GetComponent<Canvas>();
            if (canvas)
            {
                canvas.enabled = false;
                return true;
            }

            var canvasGroup = gameObject.GetComponent<CanvasGroup>();
            if (canvasGroup)
            {
                // The object stays active but is fully transparent and ignores clicks and input.
                canvasGroup.alpha = 0f;
                canvasGroup.blocksRaycasts = false;
                canvasGroup.interactable = false;
                return true;
            }

            gameObject.SetActive(false);
            return true;
        }

        public static bool Activate(this Component component)
        {
            if (!component)
            {
                return false;
            }

            // Forwards to the GameObject overload, so the same Canvas, CanvasGroup, SetActive
            // priority applies.
            return Activate(component.gameObject);
        }

        public static bool Deactivate(this Component component)
        {
            if (!component)
            {
                return false;
            }

            return Deactivate(component.gameObject);
        }

        /// <summary>
        /// Acts on the group directly and never looks for a Canvas on the same object, unlike the
        /// GameObject overload.
        /// </summary>
        public static bool Activate(this CanvasGroup canvasGroup)
        {
            if (!canvasGroup)
            {
                return false;
            }
            canvasGroup.alpha = 1f;
            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;

            return true;
        }

        public static bool Deactivate(this CanvasGroup canvasGroup)
        {
            if (!canvasGroup)
            {
                return false;
            }
            canvasGroup.alpha = 0f;
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
            return true;
        }
    }
}
