/*
 * Implements an enemy that owns a fixed pool of mine enemies, created through the manager when the
 * bomber is built. While the bomber is alive, Update adds up elapsed time. When that time passes a
 * slightly randomised period and a free mine exists, Update places the mine at the bomber's
 * current position. Reset puts every mine at the reset pose and marks it dead, which returns it to
 * the pool.
 */
using System;

using Microsoft.Xna.Framework;
using EcoFishSetupInfo;
using Shared.Graphics;

namespace Logic.Enemies
{
    public class BomberEnemy : BasicEnemy
    {
        /// <summary>
        /// Pool built once in the constructor; a mine whose Dead flag is set counts as a free slot
        /// for DropMine.
        /// </summary>
        protected MineEnemy[] mines;
        /// <summary>
        /// The first wait is 5 seconds whatever the setup info says; Update re-rolls it after each
        /// drop.
        /// </summary>
        protected float nextMineDropPeriod = 5.0f;
        protected float timeSinceLastBombDrop;

        public override EnemyType Type { get { return EnemyType.Bomber; } }
        internal MineEnemy[] Mines { get { return mines; } }
        public float TimeSinceLastBombDrop { get { return timeSinceLastBombDrop; } }

        public int MaxNumMines { get { return setupInfo.BomberMaxNumMines; } }
        public float MineDropPeriod { get { return setupInfo.BomberMineDropPeriod; } }

        public int NumMinesLeft 
        {
            get 
            { 
                // Counts mines with Dead set, meaning the slots still free to drop; the result is
                // 0 for an empty pool.
                int count = 0;
                for (int i = 0; i < mines.Length; i++)
                {
                    if (mines[i].Dead) count++;
                }

                return count;
            }
        }

        public MineEnemy FirstMineUnused
        {
            get 
            { 
                for (int i = 0; i < mines.Length; i++)
                {
                    if (mines[i].Dead)
                        return mines[i];
                }

                return null;
            }
        }

        public BomberEnemy(EnemiesManager manager, EnemyInstance instanceInfo) : base(manager, instanceInfo)
        {
            // If the configured mine name has no description, the pool stays empty and the bomber
            // never drops.
            EnemyDesc mineDesc = EnemyDescManager.Instance.GetEnemy(setupInfo.BomberMineName);

            if (mineDesc != null)
            {
                mines = new MineEnemy[MaxNumMines];
                for (int i = 0; i < MaxNumMines; i++) 
                {
                    EnemyInstance instance = new EnemyInstance();
                    instance.EnemyName = setupInfo.BomberMineName;
                    instance.InitialPos = instanceInfo.InitialPos;
                    instance.InitialDir = instanceInfo.InitialDir;
                    mines[i] = manager.CreateEnemy(instance) as MineEnemy;
                }
            }
            else 
            {
                mines = new MineEnemy[0];
            }

            Reset(instanceInfo.InitialPos, instanceInfo.InitialDir);
        }

        public override void Reset(Vector2 pos, Vector2 dir)
        {
            base.Reset(pos, dir);
            this.timeSinceLastBombDrop = 0.0f;

            // Guards against a call made before the constructor body has assigned the array.
            if (mines != null)
            {
                foreach (MineEnemy mine in mines)
                {
                    mine.Reset(pos, dir);
                    mine.Dead = true;
                }
            }
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            if (!Dead)
            {
                timeSinceLastBombDrop += deltaTime;
                
                if (timeSinceLastBombDrop > nextMineDropPeriod && NumMinesLeft > 0)
                {
                    DropMine();
                    timeSinceLastBombDrop = 0.0f;
                    // The factor lies in [0.9, 1.1), so a period of 5 gives a wait of 4.5 to just
                    // under 5.5 seconds.
                    nextMineDropPeriod = MineDropPeriod * (1.0f + (0.2f * (float)manager.Rand.NextDouble()) - 0.1f);
                }
            }
        }

        public override void DebugRender()
        {
            base.DebugRender();
        }

        protected void DropMine()
        {
            // Takes the first free slot in array order.
            MineEnemy mine = FirstMineUnused;
            if (mine == null) return;

            mine.Reset(ActorPos, ActorDir);
        }
    }
}
