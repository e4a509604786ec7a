/*
 * Keeps the list of enemy descriptions in a process-wide singleton and reads or writes it through
 * GenericIO. Create must run before Instance returns anything but null, and Destroy clears it
 * again. Lookups by index or name return null instead of throwing. Loading replaces the whole list
 * rather than merging into it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.ResourceManagement;
using Shared.Utils;
using Shared.GUI2D;
using Shared.GameStateMachine;


namespace EcoFishSetupInfo
{
    public enum EnemyType
    {
        PingPong,
        Wanderer, 
        Jellyfish,
        Worm,
        Hunter,
        Kamikaze,
        Mine,
        Bomber,
        Wall,
        Lava,
        SlowDownArea,
        LineKiller,
        BackgroundMonster,
        BackgroundFishBank,
        PowerUp,
        Collectable
    }

    public class EnemyDescManager
    {
        /// <summary>
        /// A relative path, so it resolves against the process working directory.
        /// </summary>
        public const String DefaultEnemiesFilename = "Content/EnemiesDesc.xml";

        /// Singleton implementation
        private static EnemyDescManager instance;
        public static EnemyDescManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// LoadEnemyDescs replaces this list as a whole, so lists or views obtained earlier stop
        /// tracking it.
        /// </summary>
        List<EnemyDesc> enemies;

        public int NumEnemies
        {
            get { return enemies.Count; }
        }

        public EnemyDescManager()
        {
            enemies = new List<EnemyDesc>();
        }

        /// <summary>
        /// Each call wraps the current list in a new read-only view. The view reflects later adds
        /// and removes, but it keeps pointing at the old list after a load.
        /// </summary>
        public ReadOnlyCollection<EnemyDesc> Enemies
        {
            get
            {
                return new ReadOnlyCollection<EnemyDesc>(enemies);
            }
        }

        public EnemyDesc GetEnemy(int index)
        {
            if (index >= 0 && index < enemies.Count)
            {
                return enemies[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Uses case-sensitive string equality. When names are duplicated, the first one in list
        /// order wins.
        /// </summary>
        public EnemyDesc GetEnemy(String name)
        {
            foreach (EnemyDesc enemy in enemies)
            {
                if (enemy.Name == name)
                {
                    return enemy;
                }
            }

            return null;
        }

        public void RemoveEnemy(EnemyDesc enemy)
        {
            enemies.Remove(enemy);
        }

        /// <summary>
        /// Removes only the first enemy with that name, and does nothing when none matches.
        /// </summary>
        public void RemoveEnemy(String enemyName)
        {
            EnemyDesc enemy = GetEnemy(enemyName);
            if (enemy != null)
            {
                RemoveEnemy(enemy);
            }
        }

        public void LoadEnemyDescs() { LoadEnemyDescs(DefaultEnemiesFilename); }
        public void SaveEnemyDescs() { SaveEnemyDescs(DefaultEnemiesFilename); }

        /// <summary>
        /// If Load yields null, an empty list is used instead, so NumEnemies and the lookups keep
        /// working.
        /// </summary>
        public void LoadEnemyDescs(String filename)
        {
            enemies = GenericIO<List<EnemyDesc>>.Load(filename);
            if (enemies == null)
            {
                enemies = new List<EnemyDesc>(); 
            }
        }

        public void SaveEnemyDescs(String filename)
        {
            GenericIO<List<EnemyDesc>>.Save(enemies, filename);
        }


        /// <summary>
        /// Appends without checking names. Calling it twice leaves two "Default" entries, and
        /// GetEnemy("Default") then returns the earlier one.
        /// </summary>
        public void CreateDefaultEnemy()
        {
            EnemyDesc enemy = new EnemyDesc();

            enemy.Type = EnemyType.PingPong;
            enemy.Name = "Default";
            enemy.KillScore = 100.0f;
            
            enemy.Speed = 200.0f;
            enemy.CollisionCircleRadius = 5.0f;

            enemies.Add(enemy);
        }


        /// <summary>
        /// A second call keeps the existing instance and its loaded data.
        /// </summary>
        public static void Create()
        {
            if (instance == null)
            {
                instance = new EnemyDescManager();
            }
        }

        public static void Destroy()
        {
            instance = null;
        }
    }


}
