/// <summary>
/// スタート地点のストア。
/// </summary>
public interface IStartPointStore
{
}
