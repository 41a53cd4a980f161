/// <summary>
/// Receiver given a matching UI event source by SetEvent and released from it by ResetEvent.
/// </summary>
public interface IMatchingUIReceiver
{
	void SetEvent(IMatchingUIEvent e);
	void ResetEvent(IMatchingUIEvent e);
}
