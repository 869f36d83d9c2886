// Категория звука в SoundMgr (своя громкость у эффектов и у музыки)
public enum SoundType
{
	Sound,
	Music
}
