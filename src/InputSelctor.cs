/*
 * Supplies the AcIO that AcIO.GetIO finds through the AcIOGetter attribute. It creates one UJKAcIO
 * on first use and returns the same instance afterwards.
 */
using CYNEBEX;

internal static class InputSelctor
{
	private static AcIO input;

	[AcIOGetter]
	static AcIO Get()
	{
		if (input == null)
		{
			input = new UJKAcIO();
		}
		return input;
	}
}
