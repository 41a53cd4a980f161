/// <summary>
/// What credits are consumed for: play, continue, or dress gacha draws.
/// </summary>
public enum UJKConsumeType
{
    Play,
    Continue,
    DressGacha,
    DressGacha5,
}
