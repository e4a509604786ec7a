/*
 * Keeps the game's levels in one singleton list plus two derived lists, normal levels and
 * coin-collecting levels, both in LevelPosition order. Loading reads a list from an index file,
 * sorts it and builds the derived lists. Index entries lack backgrounds and enemies, so
 * GetFullLevel reads the matching per-level file on first use and puts the full copy into every
 * list that holds the entry. Saving writes trimmed index copies to one file and each complete
 * level to a file named from its LevelPosition. RemoveLevel and CreateDefaultLevel change only the
 * main list; the derived lists change only through the Fill methods or GetFullLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Utils;
using System.IO;
using Microsoft.Xna.Framework;
using System.Collections.ObjectModel;

namespace EcoFishSetupInfo
{
    public class LevelManager
    {
        private static LevelManager instance;

        /// <summary>
        /// These lists are null until LoadAllLevels runs, so the counts, views and lookups below
        /// throw before loading.
        /// </summary>
        List<LevelDesc> levels;
        List<LevelDesc> normalGameLevels;
        List<LevelDesc> coinsGameLevels;

        public static LevelManager Instance { get { return instance; } }

        public const string                         DefaultLevelsFilename           = "Content/LevelsDesc.xml";
        public const string                         DefaultLevelsIndexFilename      = "Content/LevelsIndexes.xml";
        public const string                         DefaultLevelsDirectory          = "Content/Levels/";

        public const int                            NumLevelsPerChapter             = 15;

        public int                                  TotalLevels                     { get { return levels.Count; } }
        public int                                  TotalNormalGameLevels           { get { return normalGameLevels.Count; } }
        public int                                  TotalCoinsGameLevels            { get { return coinsGameLevels.Count; } }

        /// <summary>
        /// Each call wraps the live list in a new read-only view, so later changes to the list show
        /// through it.
        /// </summary>
        public ReadOnlyCollection<LevelDesc>        Levels                          { get { return new ReadOnlyCollection<LevelDesc>(levels); } }
        public ReadOnlyCollection<LevelDesc>        NormalGameLevels                { get { return new ReadOnlyCollection<LevelDesc>(normalGameLevels); } }
        public ReadOnlyCollection<LevelDesc>        CoinsGameLevels                 { get { return new ReadOnlyCollection<LevelDesc>(coinsGameLevels); } }

        public LevelManager()
        {
        }

        /// <summary>
        /// Out-of-range indexes, including negatives, return null instead of throwing.
        /// </summary>
        public LevelDesc GetNormalGameLevel(int index)
        {
            if ((index >= 0) && (index < normalGameLevels.Count))
            {
                return normalGameLevels[index];
            }
            else
            {
                return null;
            }
        }

        public LevelDesc GetCoinsLevel(int index)
        {
            if ((index >= 0) && (index < coinsGameLevels.Count))
            {
                return coinsGameLevels[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Linear search that returns the first level with exactly that name, or null; the entry
        /// may still be an index copy without background or enemies.
        /// </summary>
        public LevelDesc GetLevel(string name)
        {
            foreach (LevelDesc level in levels)
            {
                if (level.Name == name)
                {
                    return level;
                }
            }



            return null;
        }

        /// <summary>
        /// Returns null for an unknown name; otherwise returns the level, with its full data when
        /// the per-level file could be read.
        /// </summary>
        public LevelDesc GetFullLevel(string name)
        {
            LevelDesc level = null;
            int idx = -1;
            for (int i = 0; i < levels.Count; i++)
            {
                if (levels[i].Name == name)
                {
                    level = levels[i];
                    idx = i;
                    break;
                }
            }

            // An entry counts as index-only when its background or enemies are null, or when it
            // has no enemies and no background elements; a level with enemies but an empty
            // background is kept as it is.
            if (level != null)
            {
                // indexed levels don't have backgrounds or enemies saved
                if ((level.Background == null) ||
                    (level.Enemies == null) ||
                    ((level.Enemies.Count == 0) && (level.Background.Elements.Count == 0)))
                {
                    // If the per-level file fails to load, the index entry is kept.
                    level = LoadIndividualLevel(level) ?? level;
                    // The full copy replaces the entry in the main list and in whichever derived
                    // list holds it, so later lookups skip the file read. If the load failed, the
                    // same entry is written back and the next call tries the file again.
                    levels[idx] = level;
                    int normalIndex = GetNormalGameLevelIndex(level.Name);
                    if (normalIndex >= 0)
                    {
                        normalGameLevels[normalIndex] = level;
                    }

                    int coinsIndex = GetCoinsGameLevelIndex(level.Name);
                    if (coinsIndex >= 0)
                    {
                        coinsGameLevels[coinsIndex] = level;
                    }


                }
            }



            return level;
        }

        public int GetNormalGameLevelIndex(string name)
        {
            for (int i = 0; i < normalGameLevels.Count; i++)
            {
                if (normalGameLevels[i].Name == name)
                {
                    return i;
                }
            }

            return -1;
        }

        public int GetCoinsGameLevelIndex(string name)
        {
            for (int i = 0; i < coinsGameLevels.Count; i++)
            {
                if (coinsGameLevels[i].Name == name)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// True for the last level of each 15-level chapter in the normal list: indexes 14, 29, 44
        /// and so on. Index 15 gives false, and an unknown name (-1) fails the first test.
        /// </summary>
        public bool IsFinalChapterLevel(string name)
        {
            int levelIndex = GetNormalGameLevelIndex(name);
            return ((levelIndex > 0) && (levelIndex % NumLevelsPerChapter == NumLevelsPerChapter - 1));
        }

        public void RemoveLevel(string name)
        {
            LevelDesc level = GetLevel(name);
            if (level != null)
            {
                RemoveLevel(level);
            }
        }

        /// <summary>
        /// Removes by reference, from the main list only.
        /// </summary>
        public void RemoveLevel(LevelDesc level)
        {
            levels.Remove(level);
        }

        /// <summary>
        /// Needs EnemyDescManager.Instance with at least one enemy, since it uses the first one;
        /// LevelPosition is not set here, so the new level keeps LevelDesc's default.
        /// </summary>
        public void CreateDefaultLevel()
        {
            LevelDesc desc = new LevelDesc();
            desc.Name = "Default";


            List<EnemyInstance> enemies = new List<EnemyInstance>();
            EnemyInstance enemyInst = new EnemyInstance();
            enemyInst.EnemyName = EnemyDescManager.Instance.Enemies[0].Name;
            enemyInst.InitialPos = new Vector2(0, 0);
            enemyInst.InitialDir = new Vector2(1f, 1f);
            enemies.Add(enemyInst);

            desc.Enemies = enemies;

            levels.Add(desc);
        }

        /// <summary>
        /// Sorts ascending by LevelPosition, e.g. positions 3, 1, 2 become 1, 2, 3; the derived
        /// lists copy this order, so their indexes follow LevelPosition.
        /// </summary>
        public void SortLevels()
        {
            // sort levels
            levels.Sort(
                delegate(LevelDesc a, LevelDesc b)
                {
                    return a.LevelPosition - b.LevelPosition;
                });
        }


        /// <summary>
        /// Levels with a negative LevelPosition go into neither derived list; every other level
        /// goes into exactly one, depending on IsCoinsGameLevel.
        /// </summary>
        public void FillGameLevels()
        {
            // create normal game-levels
            normalGameLevels = new List<LevelDesc>(levels.Count);
            for (int i = 0; i < levels.Count; i++)
            {
                if ((levels[i].LevelPosition >= 0) && (!IsCoinsGameLevel(levels[i])))
                {
                    normalGameLevels.Add(levels[i]);
                }
            }
        }

        public void FillCoinsLevels()
        {
            // create coins game levels
            coinsGameLevels = new List<LevelDesc>(levels.Count);
            for (int i = 0; i < levels.Count; i++)
            {
                if ((levels[i].LevelPosition >= 0) && (IsCoinsGameLevel(levels[i])))
                {
                    coinsGameLevels.Add(levels[i]);
                }
            }
        }

        private bool IsCoinsGameLevel(LevelDesc level)
        {
            return level.FinishingCondition == LevelFinishCondition.CoinsCollected;
        }

        /// <summary>
        /// Reads the older combined file rather than the index file used by LoadAllLevels().
        /// </summary>
        public void OldLoadAllLevels()
        {
            LoadAllLevels(LevelManager.DefaultLevelsFilename);
        }

        public void LoadAllLevels(string filename)
        {
            // A null result becomes an empty list; sorting must come before filling so that the
            // derived lists are in position order.
            levels = GenericIO<List<LevelDesc>>.Load(filename);
            if (levels == null)
            {
                levels = new List<LevelDesc>();
            }

            SortLevels();
            FillGameLevels();
            FillCoinsLevels();
            
        }

        public void SaveAllLevels()
        {
            // The index is saved first; doing so sorts the main list, which
            // SaveAllIndividualLevels then walks.
            SaveLevelIndexes();
            SaveAllIndividualLevels();
        }

        public void LoadAllLevels()
        {            
            LoadAllLevels(DefaultLevelsIndexFilename);
        }

        /// <summary>
        /// Reads the file named from the level's LevelPosition; the result may be null, and callers
        /// then keep the index entry.
        /// </summary>
        public LevelDesc LoadIndividualLevel(LevelDesc level)
        {
            string filename = GetIndividualLevelFilename(level);
           
            LevelDesc newLevel = GenericIO<LevelDesc>.Load(filename);
            return newLevel;
        }

        /// <summary>
        /// Entries whose file cannot be read stay as they are; the derived lists are not rebuilt
        /// here.
        /// </summary>
        public void LoadAllIndividualLevels()
        {
            for (int i = 0; i < levels.Count; i++)
            {
                levels[i] = LoadIndividualLevel(levels[i]) ?? levels[i];
            }
        }

        public void SaveLevelIndexes()
        {
            SaveLevelIndexes(DefaultLevelsIndexFilename);
        }

        /// <summary>
        /// Sorting here reorders the live list too, not only the saved copy.
        /// </summary>
        public void SaveLevelIndexes(string filename)
        {
            SortLevels();
            List<LevelDesc> levelIndexes = new List<LevelDesc>(levels.Count);
            for (int i = 0; i < levels.Count; i++)
            {
                // CreateIndexCopy gives the trimmed entry that goes into the index; the full data
                // goes to the per-level files.
                levelIndexes.Add(levels[i].CreateIndexCopy());
            }

            GenericIO<List<LevelDesc>>.Save(levelIndexes, filename);
        }

        public void SaveAllIndividualLevels()
        {
            if (!Directory.Exists(DefaultLevelsDirectory))
            {
                Directory.CreateDirectory(DefaultLevelsDirectory);
            }

            bool correct = true;
            foreach (var level in levels)
            {
                correct = correct && CheckLevelPositionIsUnique(level);

                // Levels with a null background or null enemies are skipped, so an entry loaded
                // with those null does not overwrite its per-level file.
                if ((level.Background != null) && (level.Enemies != null))
                {
                    string path = GetIndividualLevelFilename(level);
                    GenericIO<LevelDesc>.Save(level, path);
                }
            }
        }

        /// <summary>
        /// True when no other level shares this LevelPosition; two levels with the same position
        /// would map to the same per-level file.
        /// </summary>
        private bool CheckLevelPositionIsUnique(LevelDesc level)
        {
            foreach (var otherLevel in levels)
            {
                if ((otherLevel != level) && (otherLevel.LevelPosition == level.LevelPosition))
                {
                    return false;
                }
            }

            return true;
        }

        private string GetIndividualLevelFilename(LevelDesc level)
        {
            // Pads the position to three digits, e.g. position 7 becomes
            // Content/Levels/Level007.xml and 1234 becomes Level1234.xml.
            string file = "Level" + level.LevelPosition.ToString("000") + ".xml";
            string path = Path.Combine(DefaultLevelsDirectory, file);
            return path;
        }

        

        /// <summary>
        /// Repeated calls keep the existing instance; Destroy clears it, so a later Create builds a
        /// new one.
        /// </summary>
        public static void Create()
        {
            if (instance == null)
            {
                instance = new LevelManager();
            }
        }

        public static void Destroy()
        {
            instance = null;
        }



    }
}
