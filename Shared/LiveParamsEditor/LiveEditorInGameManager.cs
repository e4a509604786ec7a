using System;

namespace Shared.LiveParamsEditor
{
    /// <summary>
    /// The in-game live parameter editor. There is no live editor on this platform, so Create,
    /// which the game calls at start-up, starts nothing.
    /// </summary>
    public static class LiveEditorInGameManager
    {
        public static void Create()
        {
        }
    }
}
