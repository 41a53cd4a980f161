/// <summary>
/// Typed clone contract returning T, where System.ICloneable returns object.
/// </summary>
public interface ICloneable<T>
{
	T Clone();
}
