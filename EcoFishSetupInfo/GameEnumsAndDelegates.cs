/*
 * Declares shared game enumerations, a mouse-tracking struct and two delegate types; there is no
 * logic here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Shared.ResourceManagement;
using Shared.GUI2D;
using Shared.Input;
using Shared.Particles;
using Shared.GameStateMachine;
using Shared.Utils;

namespace EcoFishSetupInfo
{
    public enum GameDifficulty
    {
        Easy,
        Medium,
        Hard
    }

    public enum GameFinishReason
    {
        PlayerWins,
        PlayerLoses,
        QuitThroughMenu
    }

    public enum GameRating
    {
        A,
        B,
        C,
        D
    }

    public enum GameType
    {
        NormalGame,
        TimeTrial,
        Survival,
        CoinsGame,
        /// <summary>
        /// Equals 4, the number of real modes before it.
        /// </summary>
        NumGameModes
    }

    public enum LevelFinishCondition
    {
        PercentageFilled,
        KillAllEnemies,
        KillParticularEnemy,
        CoinsCollected
    }

    public enum ScreenAfterGame
    {
        InitialScreen,
        MainMenu,
        LevelSection,
        ChapterFinishedScreen,
        SurvivalChapterFinishedScreen,
        CompanyLogo
    }

    /// <summary>
    /// A mutable struct, so each copy is independent and updating a copy leaves the stored value
    /// unchanged. It records the button state, the start and current positions, and an accumulated
    /// time.
    /// </summary>
    public struct MouseHistoricInfo
    {
        public bool leftMouseButtonPressed;
        public Vector2 initialPos;
        public Vector2 currPos;
        public float totalTime;
    }

    public delegate void UserDelegate();
    public delegate void GestureDelegate(object sender, GestureEventArgs sample);
    


   
   
}
