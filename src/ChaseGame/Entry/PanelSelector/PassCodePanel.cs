/*
 * A SelectPanel subtype that adds no members of its own.
 */
namespace ChaseGame.Entry.PanelSelector
{
	public class PassCodePanel : SelectPanel
	{
		
	}
}
