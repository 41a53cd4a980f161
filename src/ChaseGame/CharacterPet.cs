using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// A pet that goes with a character model. It keeps the offset it was placed at relative to its
    /// owner's model and moves along whenever the owner reports a position update, a warp or a spawn.
    /// </summary>
    public class CharacterPet : MonoBehaviour
    {
        private IChasePetOwner owner;
        private Vector3 offset;
        private bool hasOffset;

        public IChasePetOwner Owner
        {
            get { return owner; }
            set
            {
                if (owner != null)
                {
                    owner.OnUpdatePos -= Follow;
                    owner.OnWarpPosition -= Follow;
                    owner.OnSpawn -= Follow;
                }
                owner = value;
                hasOffset = false;
                if (owner != null)
                {
                    var model = owner.ModelTransform();
                    if (model != null)
                    {
                        offset = Quaternion.Inverse(model.rotation) * (transform.position - model.position);
                        hasOffset = true;
                    }
                    owner.OnUpdatePos += Follow;
                    owner.OnWarpPosition += Follow;
                    owner.OnSpawn += Follow;
                }
            }
        }

        private void Follow()
        {
            if (this == null || owner == null) return;
            var model = owner.ModelTransform();
            if (model == null || !hasOffset) return;
            transform.position = model.position + model.rotation * offset;
        }

        private void OnDestroy()
        {
            Owner = null;
        }
    }
}
