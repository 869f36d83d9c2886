// Вид консоли (нижней панели), Reg COMMON/ConsoleType
public enum ConsoleType
{
	/// <summary>
	/// None is the enum's default value, the one an unset field holds.
	/// </summary>
	None,
	Inventory,
	HiddenObject,
	MiniGame,
	Dialogue,
	cDrawing
}
