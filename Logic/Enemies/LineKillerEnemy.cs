/*
 * Runs a pooled hazard that travels along a player's chain of threads and kills any player it
 * touches. Each instance starts dead. CreateLineKiller binds it to one thread of a player and
 * resets it at a rounded position. Each later Update advances it along that thread and its Next
 * links at setup speed, then tests every player for a radius overlap. It goes dead again on a
 * kill, or once its player is gone or has no threads, and then waits to be handed out again.
 */
namespace Logic.Enemies
{
    using System;
    using System.Collections.Generic;
    using EcoFishSetupInfo;
    using Microsoft.Xna.Framework;

    public class LineKillerEnemy : BaseEnemy
    {
        private CanvasPoint point;
        private Player player;
        public CanvasPoint Point { get { return point; } }
        public override EnemyType Type { get { return EnemyType.Worm; } }

        public LineKillerEnemy(EnemiesManager manager, EnemyInstance instanceInfo)
            : base(manager, instanceInfo)
        {
            // Starting dead marks the slot as free, so the manager's search for a dead line killer
            // can hand it out; it does nothing until CreateLineKiller.
            Dead = true;
            point = new CanvasPoint();
            point.threads = new List<Thread>();
        }

        public void CreateLineKiller(Player player, Thread thread, Vector2 pos)
        {
            // A thread that is not in this player's list is ignored, and the enemy stays dead.
            if (player.CreatedThreads.IndexOf(thread) < 0)
            {
                return;
            }
            this.player = player;
            // Math.Round uses banker's rounding, so (3.6, 2.5) becomes (4, 2); the float position
            // and the integer point then hold the same cell.
            Vector2 roundedPos = new Vector2((float)Math.Round(pos.X), (float)Math.Round(pos.Y));
            point.pos = new Point((int)roundedPos.X, (int)roundedPos.Y);
            point.threads.Clear();
            point.threads.Add(thread);

            Vector2 dirNorm = new Vector2(thread.DirNorm.X, thread.DirNorm.Y);
            Reset(roundedPos, dirNorm);
        }
        public override void Reset(Vector2 pos, Vector2 dir)
        {
            base.Reset(pos, dir);
        }

        public override void Update(float deltaTime)
        {
            if (!Dead)
            {
                // This is checked only while alive, so losing every created thread ends the line
                // killer even partway along its path.
                if (player == null || player.CreatedThreads.Count == 0)
                {
                    Dead = true;
                }
            }
            if (Dead)
            {
                base.Update(deltaTime);
                return;
            }

            UpdateMovement(deltaTime);

            // Every player is tested, not only the one that spawned it; a kill also sets Dead, and
            // base.Update below still runs this frame.
            for (int p = 0; p < manager.Canvas.PlayerManager.NumPlayers; ++p)
            {
                Player player = manager.Canvas.PlayerManager.GetPlayer(p);
                Player.KillReason killReason = CheckKillPlayer(player);
                if (killReason != Player.KillReason.NotKilled)
                {
                    player.KillPlayer(killReason, player.Pos, this);
                    Dead = true;
                }
            }
            base.Update(deltaTime);
        }
        public override void Render(float deltaTime)
        {
            if (!Dead)
            {
                base.Render(deltaTime);
            }
        }

        public override void DebugRender()
        {
            if (Dead)
            {
                return;
            }
            Vector3 pos3d = new Microsoft.Xna.Framework.Vector3(pos.X,
                                                                pos.Y,
                                                                0.0f);

            manager.Drawer.DrawCircle(pos3d, new Vector3(0, 0, 1), setupInfo.CollisionCircleRadius, 8, Microsoft.Xna.Framework.Color.Orange);
        }

        protected override void UpdateState(float deltaTime)
        {
            switch (state)
            {
                case State.Playing:
                    {
                        // The trail shows only while the manager itself is in its Playing state.
                        character.EnableTrailRendering = manager.CurrState == EnemiesManager.State.Playing;
                    }
                    break;

                case State.Spawning:
                    {
                        character.EnableTrailRendering = false;
                        character.Visible = true;
                        character.Scale = 1.0f;
                        // Time builds up until it reaches TotalTimeSpawning, and the state
                        // switches to Playing on that same frame.
                        timeSpawning += deltaTime;
                        if (timeSpawning >= TotalTimeSpawning)
                        {
                            state = State.Playing;
                        }
                    }
                    break;
            }
        }

        protected virtual void UpdateMovement(float deltaTime)
        {
            // This is the distance budget for the frame; the loop spends it across as many linked
            // threads as needed.
            float moveAmount = setupInfo.Speed * BaseEnemy.SpeedFactor * deltaTime;
            if (point.threads.Count < 1)
            {
                return;
            }

            Thread thread = point.threads[0];

            while (thread != null && moveAmount > 0)
            {
                // t is recomputed from the current position on each pass, so it always refers to
                // the thread being walked.
                float t = thread.GetTFromPoint(pos);
                float moveSpaceLeft = (1.0f - t) * thread.Length; // t between 0(pos) and 1(remainingWeb.EndPoint)
                dir = new Vector2(thread.DirNorm.X, thread.DirNorm.Y);
                // Example: with a budget of 10, Length 40 and t 0.5, 20 is left, so t becomes 0.75
                // and the budget is spent; with t 0.9 only 4 is left, so the enemy snaps to
                // EndPoint and 6 carries over to Next.
                if (moveSpaceLeft > moveAmount)
                {
                    float tAmount = moveAmount / thread.Length;
                    t += tAmount;
                    pos = thread.GetPosFromT(t);
                    point.Set(pos, thread);
                    moveAmount = 0;
                }
                else
                {
                    moveAmount -= moveSpaceLeft;
                    Point endPoint = thread.EndPoint;
                    pos = new Vector2(endPoint.X, endPoint.Y);
                    point.Set(pos, thread);
                    // When Next is null the loop stops with the enemy parked at the last end
                    // point.
                    thread = thread.Next;
                }
            }
        }

        public virtual Player.KillReason CheckKillPlayer(Player player)
        {
            float dist = Vector2.Distance(player.ActorPos, pos);
            // The overlap test is inclusive, so circles that just touch count as a hit.
            bool collision = dist <= (this.CollisionCircleRadius + player.CollisionCircleRadius);
            if (collision)
            {
                return Player.KillReason.EnemyHitPlayer;
            }
            return Player.KillReason.NotKilled;
        }
    }
}
