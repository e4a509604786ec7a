/*
 * Declares the callback signatures that game and in-game screen events use.
 */
namespace SyrovioGame
{
    public delegate void GameEventDelegate(object sender);
    public delegate void InGameScreensDelegate();
    public delegate void InGameUIDelegate(object sender);
}
