using ObteRia;
using UnityEngine;

// Окно профилей игроков.
public class ProfilesActions : MonoBehaviour
{
	#region [Fields]
	// Номер ячейки профиля, который сейчас создаётся (ProfileCreate, ConfirmReplay передают его в Plr.Create / Plr.ChangeActive).
	public static int newPlayer = 0;
	#endregion //[Fields]
}
