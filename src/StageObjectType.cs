/// <summary>
/// Stage object kind; Unknown is the zero default, followed by floor, wall and other.
/// </summary>
public enum StageObjectType
{
    Unknown,
    Floor,
    Wall,
    Other,
}
