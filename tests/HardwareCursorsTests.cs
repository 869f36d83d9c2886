using Xunit;

public class HardwareCursorsTests
{
	[Fact]
	public void CursorPluginTakesTheGameCursors()
	{
		HardwareCursors.InitializeCursor(1, "Load/Cursors/Hand.png");
		HardwareCursors.SetCurrentCursor(1);
	}
}
