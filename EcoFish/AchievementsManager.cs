/*
 * Holds the game's achievements in an array indexed by AchievementType, relays game start and
 * finish to them, and persists which ones are unlocked. The constructor registers itself as the
 * shared instance, builds each achievement, then restores the flags from a file in the user's
 * application data folder. A game calls NotifyGameStarting and NotifyGameFinished around play, and
 * achievements read Game while those events run. Each unlock, and each reset, writes the full set
 * of flags to that file on a background worker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

using Shared.AchievementsSupport;
using EcoFish.Achievements;
using EcoFishGame;
using EcoFishFrontend;
using Shared.Utils;

namespace EcoFish
{
    public delegate void AchievementManagerDelegate();


    /// <summary>
    /// The int value of each member is its slot in the achievements array. NumAchievements must
    /// stay last, since it sizes the array: 24 slots for the 24 members above it.
    /// </summary>
    public enum AchievementType
    {
        ScreenCleared = 0,
        ScreenClearedTimeTrial,
        ScreenClearedCoins,
        TutorialFinished,
        AllStarsInScreen,
        EnemyKilled,
        KillEnemyLevelComplete,
        KillAllEnemysLevelComplete,
        Chapter1Completed,
        Chapter2Completed,
        Chapter3Completed,
        GameCompletedNormal,
        GameCompletedTimeTrial,
        GameCompletedCoins,
        AllStarsGameNormal,
        AllStarsGameTimeTrial,
        AllStarsGameCoins,
        FinishWith4Enemies,
        FinishWitn1SecLeft,
        FinishWithCrab,
        FinishKillingJustTheEnemy,
        FinishWith95Perc,
        DressUpFish,
        DayOfTheSeaAchievemnt,
        NumAchievements
    }

    public class AchievementsManager : Shared.AchievementsSupport.AchievementsManager
    {
        public const string AchievementsFilename = "EcoFish/Achievements.xml";
        private readonly object saveLock = new object();

        /// <summary>
        /// Hides the base accessor and casts the shared instance to this type; it is null before
        /// Create or after Destroy.
        /// </summary>
        new public static AchievementsManager AchievementsMgrInstance { get { return (AchievementsManager)instance; } }

        /// <summary>
        /// Looks up by the type's int value, so AchievementType.FinishWitn1SecLeft reads slot 18.
        /// </summary>
        public EcoFishAchievement this[AchievementType type] { get { return (EcoFishAchievement)base.achievements[(int)type]; } }


        public event AchievementManagerDelegate GameStarted;

        public event AchievementManagerDelegate GameFinished;

        /// <summary>
        /// Set only from NotifyGameStarting until the end of NotifyGameFinished, and null
        /// otherwise.
        /// </summary>
        private EcoFishGame.EcoFishGame game = null;

        public EcoFishGame.EcoFishGame Game
        {
            get { return game; }
        }


        public AchievementsManager()
        {
            // Assigned before the achievements are built, so AchievementsMgrInstance already
            // returns this object while their constructors run.
            Shared.AchievementsSupport.AchievementsManager.instance = this;

            CreateAchievements();

            // Loading must follow creation, because it sets flags on the slots that
            // CreateAchievements fills.
            Load();
        }


        public EcoFishAchievement GetAchievement(AchievementType type)
        {
            return (EcoFishAchievement)achievements[(int)type];
        }


        private void CreateAchievements()
        {
            base.achievements = new EcoFishAchievement[(int)AchievementType.NumAchievements];


            base.achievements[(int)AchievementType.ScreenCleared] = new ScreenCleared(this);
            base.achievements[(int)AchievementType.ScreenClearedTimeTrial] = new ScreenClearedTimeTrial(this);
            base.achievements[(int)AchievementType.ScreenClearedCoins] = new ScreenClearedCoins(this);
            base.achievements[(int)AchievementType.TutorialFinished] = new TutorialFinished(this);
            base.achievements[(int)AchievementType.AllStarsInScreen] = new AllStarsInScreen(this);
            base.achievements[(int)AchievementType.EnemyKilled] = new EnemyKilled(this);
            base.achievements[(int)AchievementType.KillEnemyLevelComplete] = new KillEnemyLevelComplete(this);
            base.achievements[(int)AchievementType.KillAllEnemysLevelComplete] = new KillAllEnemiesLevelComplete(this);
            base.achievements[(int)AchievementType.Chapter1Completed] = new Chapter1Completed(this);
            base.achievements[(int)AchievementType.Chapter2Completed] = new Chapter2Completed(this);
            base.achievements[(int)AchievementType.Chapter3Completed] = new Chapter3Completed(this);
            base.achievements[(int)AchievementType.GameCompletedNormal] = new GameCompletedNormal(this);
            base.achievements[(int)AchievementType.GameCompletedTimeTrial] = new GameCompletedTimeTrial(this);
            base.achievements[(int)AchievementType.GameCompletedCoins] = new GameCompletedCoins(this);
            base.achievements[(int)AchievementType.AllStarsGameNormal] = new AllStarsGameNormal(this);
            base.achievements[(int)AchievementType.AllStarsGameTimeTrial] = new AllStarsGameTimeTrial(this);
            base.achievements[(int)AchievementType.AllStarsGameCoins] = new AllStarsGameCoins(this);
            base.achievements[(int)AchievementType.FinishWith4Enemies] = new FinishWith4Enemies(this);
            base.achievements[(int)AchievementType.FinishWitn1SecLeft] = new FinishWitn1SecLeft(this);
            base.achievements[(int)AchievementType.FinishWithCrab] = new FinishWithCrab(this);
            base.achievements[(int)AchievementType.FinishKillingJustTheEnemy] = new FinishKillingJustTheEnemy(this);
            base.achievements[(int)AchievementType.FinishWith95Perc] = new FinishWith95Perc(this);
            base.achievements[(int)AchievementType.DressUpFish] = new DressUpFish(this);
            base.achievements[(int)AchievementType.DayOfTheSeaAchievemnt] = new DayOfTheSea(this);


            // Routes each achievement's unlock to OnAchievementAchieved, which saves; the null
            // check skips any slot left unfilled.
            for (int i = 0; i < base.achievements.Length; ++i)
            {
                if (base.achievements[i] != null)
                {
                    base.achievements[i].AchievementAchieved += new AchievementDelegate(OnAchievementAchieved);
                }
            }
        }


        public void NotifyGameStarting(EcoFishGame.EcoFishGame game)
        {
            // The game is stored before the event fires, so handlers can read Game as they run.
            this.game = game;

            if (GameStarted != null)
                GameStarted();
        }


        public void NotifyGameFinished(EcoFishGame.EcoFishGame game)
        {
            // Handlers run before the game is cleared, so they can still read its finish info; the
            // parameter itself is not used.
            if (GameFinished != null)
                GameFinished();

            this.game = null;
        }
        /// <summary>
        /// Clears the flags and saves them, so the reset outlasts the next launch. Every slot must
        /// be filled, or this throws on the empty one.
        /// </summary>
        public void ResetAchievements()
        {
            for (int i = 0; i < base.achievements.Length; ++i)
            {
                base.achievements[i].IsAchieved = false;
            }               

            Save();
        }

        public void Load()
        {
            LoadFromXmlFile();
            // Set only after the stored flags have been applied.
            AchievementsReady = true;
        }


        public void Save()
        {
            // A new worker is made for each call, and Save returns before the file is written.
            BackgroundWorker saveWorker = new BackgroundWorker();
            saveWorker.DoWork += SaveBackgroundWorker;
            saveWorker.RunWorkerAsync();
        }


        /// <summary>
        /// Each background save waits for the lock until a running write ends. Writes then follow
        /// one after another.
        /// </summary>
        private void SaveBackgroundWorker(object sender, DoWorkEventArgs e)
        {
            lock (saveLock)
            {
                SaveToXmlFile();
            }
        }


        private void SaveToXmlFile()
        {
            List<AchievementType> achievedList = new List<AchievementType>();

            // Only unlocked achievements are listed, so the empty list written after a reset
            // clears every flag on the next load.
            for (int i = 0; i < achievements.Length; ++i)
            {
                EcoFishAchievement achievement = achievements[i] as EcoFishAchievement;

                if (achievement != null && achievement.IsAchieved)
                {
                    achievedList.Add(achievement.Type);
                }
            }

            // The Create option asks for the application data folder to be created if it is
            // missing; the relative file name then places the file in an EcoFish subfolder beneath
            // it.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
            path = Path.Combine(path, AchievementsFilename);

            GenericIO<List<AchievementType>>.Save(achievedList, path);
        }



        private void LoadFromXmlFile()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
            path = Path.Combine(path, AchievementsFilename);
            List<AchievementType> achievedList = GenericIO<List<AchievementType>>.Load(path);

            // A null result leaves every flag as constructed.
            if (achievedList != null)
            {
                foreach (AchievementType type in achievedList)
                    achievements[(int)type].IsAchieved = true;
            }
        }


        public static void Create()
        {
            // Builds the manager only once; later calls keep the existing instance and its loaded
            // flags.
            if (Shared.AchievementsSupport.AchievementsManager.instance == null)
                Shared.AchievementsSupport.AchievementsManager.instance = new AchievementsManager();
        }


        public static void Destroy()
        {
            // Only drops the shared reference; a later Create builds a new manager and reloads the
            // file.
            if (Shared.AchievementsSupport.AchievementsManager.instance != null)
                Shared.AchievementsSupport.AchievementsManager.instance = null;
        }


        /// <summary>
        /// Every unlock rewrites the whole list, not just the new entry.
        /// </summary>
        public void OnAchievementAchieved(BaseAchievement achievement)
        {
            Save();
        }

    }
}
