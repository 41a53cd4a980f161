/// <summary>
/// Stage object surface material; Unknown is zero, the default.
/// </summary>
public enum StageObjectMaterial
{
    Unknown,
    Concrete,
    Water,
}
