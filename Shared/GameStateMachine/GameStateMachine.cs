using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Shared.GameStateMachine
{
    /// <summary>
    /// Holds the game's states and runs the active one.
    /// </summary>
    public abstract class GameStateMachine
    {
        #region Attributes

        protected List<IGameState> states = new List<IGameState>();
        protected IGameState activeState;

        #endregion

        #region Properties

        public IGameState ActiveState
        {
            get { return activeState; }
        }

        #endregion

        public GameStateMachine()
        {
        }

        #region Methods

        public void AddState(IGameState state)
        {
            states.Add(state);
        }

        /// <summary>
        /// Loads the content of the states.
        /// </summary>
        public abstract void LoadContent(ILoadingProgressMgr loadingProgressMgr);

        /// <summary>
        /// Deactivates the active state and unloads the content of every state.
        /// </summary>
        public virtual void UnloadContent()
        {
            if (activeState != null)
            {
                activeState.Deactivate(null);
                activeState = null;
            }
            foreach (IGameState state in states)
            {
                state.UnloadContent();
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            if (activeState != null)
            {
                activeState.Update(gameTime);
            }
        }

        public virtual void Render(float timeElapsedInSecs)
        {
            if (activeState != null)
            {
                activeState.Render(timeElapsedInSecs);
            }
        }

        /// <summary>
        /// Deactivates the active state and activates the new one (null leaves none active).
        /// </summary>
        public abstract void ChangeState(IGameState newActiveState, ILoadingProgressMgr loadingProgressMgr);

        #endregion
    }
}
