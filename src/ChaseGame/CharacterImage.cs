using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// A character portrait drawn from a loaded CharacterImageDataset, with the face chosen by faceType.
    /// The callers show the hito set with the Tough face and the oni set with the smiling one, which
    /// is the default.
    /// </summary>
    public class CharacterImage : MonoBehaviour
    {
        public enum Mode
        {
            All,
        }

        public enum FaceType
        {
            Tough,
            Simle,
        }

        public Mode mode = Mode.All;
        public FaceType faceType = FaceType.Simle;

        public CharacterImageDataset Dataset { get; private set; }

        public void SetDataset(CharacterImageDataset dataset, Mode mode = Mode.All, FaceType faceType = FaceType.Simle)
        {
            this.Dataset = dataset;
            this.mode = mode;
            this.faceType = faceType;
        }
    }
}
