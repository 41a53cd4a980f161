namespace UI.Effects
{
    /// <summary>
    /// The texture of per-element effect parameters that the IParameterTexture users share, each at
    /// its own parameterIndex. Nothing in the program reads it yet.
    /// </summary>
    public class ParameterTexture
    {
    }
}
