using System;
using Microsoft.Xna.Framework;

namespace Shared.GameStateMachine
{
    /// <summary>
    /// A state of the game (e.g. the menus or a game being played), run by a GameStateMachine.
    /// </summary>
    public interface IGameState
    {
        bool Active { get; }
        bool StateFinished { get; }
        bool ContentReady { get; }

        void LoadContent(ILoadingProgressMgr loadingProgressMgr);
        void UnloadContent();
        void Activate(ILoadingProgressMgr loadingProgressMgr);
        void Deactivate(ILoadingProgressMgr loadingProgressMgr);
        void Update(GameTime gameTime);
        void Render(float timeElapsedInSecs);
    }
}
