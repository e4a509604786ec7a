/*
 * Three void callback signatures: two receive the sending object, one takes no arguments.
 */
namespace EcoFishGame
{
    public delegate void GameEventDelegate(object sender);

    public delegate void InGameScreensDelegate();

    public delegate void InGameUIDelegate(object sender);
}
