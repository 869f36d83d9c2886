namespace ObteRia
{
    // Сложность игры; Reg PLAYER/Difficulty хранит ее число (0 по умолчанию - "Новичок", самая легкая)
    public enum GameDifficulty
    {
        /// <summary>
        /// The only named value; any other stored number maps to no member.
        /// </summary>
        Easy = 0
    }
}
