/*
 * Loads the dialog prefab for an auth type through Addressables, instantiates it under the given
 * parent, and publishes its AuthDialog through a static property. Create clears that property
 * first, so callers yield CoWaitSettingAuthDialogComponet to wait for the new dialog instead of
 * seeing an earlier one. The load handle is attached to the instance, so the asset stays loaded
 * exactly as long as the dialog exists.
 */
using ChaseGame.System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace ChaseGame.Auth
{
    public class AuthDialogCreator
    {
        public enum DialogAuthType
        {
            AUTH_PASELI,
            AUTH_CARD,
            NON_SET
        }

        public static AuthDialog AuthDialogComponent { get; private set; }

        /// <summary>
        /// Returns at once. The load runs as a discarded task, and failures are handled by
        /// ASyncExceptionCatch.
        /// </summary>
        public static void Create(DialogAuthType type, Transform dialogParent, Transform numberpadParent)
        {
            AuthDialogComponent = null;
            _ = CreateInsrance(type, dialogParent, numberpadParent);
        }

        /// <summary>
        /// Returns only once CreateInsrance has set the property, so it waits for as long as the
        /// load takes.
        /// </summary>
        public static IEnumerator CoWaitSettingAuthDialogComponet()
        {
            while (AuthDialogComponent == null)
            {
                yield return null;
            }
        }

        static async Task CreateInsrance(DialogAuthType type, Transform dialogParent, Transform numberpadParent)
        {
            var key = string.Empty;

            switch (type)
            {
                case DialogAuthType.AUTH_CARD:
                    key = "Assets/ChaseGame/UI/CardEntry/Prefabs/card_entry_num_touch.prefab";
                    break;

                case DialogAuthType.AUTH_PASELI:
                    key = "Assets/ChaseGame/UI/CardEntry/Prefabs/card_entry_num_paseli_reauth_touch.prefab";
                    break;
            }

            var dispLoadHandle = Addressables.LoadAssetAsync<GameObject>(key);
            await ASyncExceptionCatch.Await(dispLoadHandle.Task);
            GameObject go = Object.Instantiate(dispLoadHandle.Result, dialogParent);

            var dialogManager = go.GetComponent<DialogManager>();

            var authComponent = go.GetComponent<AuthDialog>();
            // Published before SetAuthType, but both run in this same synchronous continuation, so
            // a poller resumes only after both are done.
            AuthDialogComponent = authComponent;
            authComponent.SetAuthType(type);
            // The handle is released when the instance is destroyed, since the instance still
            // references the prefab's assets.
            go.AddComponent<ReleaseHandleOnDestroy>().Handle = dispLoadHandle;
        }

        /// <summary>
        /// Lives on the instantiated dialog. Destroying the dialog therefore releases the prefab
        /// load handle.
        /// </summary>
        private class ReleaseHandleOnDestroy : MonoBehaviour
        {
            public AsyncOperationHandle<GameObject> Handle;

            void OnDestroy()
            {
                // Skips the release when the handle is no longer valid, so a handle already
                // released is not released twice.
                if (Handle.IsValid())
                {
                    Addressables.Release(Handle);
                }
            }
        }
    }
}
