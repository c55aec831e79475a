/// <summary>
/// Which of two states play is in: main menu or game.
/// </summary>
public enum GameState
{
    mainMenu,
    inGame
}
