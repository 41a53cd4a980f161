/// <summary>
/// Model kinds; Hito is one and Oni is two, with no zero value.
/// </summary>
public enum ModelType
{
    Hito = 1,
    Oni = 2,
}
