/*
 * The leader moves as a background monster, and each other fish follows its recent path. Each
 * update adds the leader's position to the front of a trail and trims the trail once it is longer
 * than the bank. Each follower is then placed a fixed distance back along the trail, facing the
 * way the leader went at that point. Followers are drawn only while the leader is alive.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using EcoFishSetupInfo;
using Graphics;

namespace Logic.Enemies
{
    /// <summary>
    /// A bank of BackgroundFishBankNumFishes background fishes: the first wanders like a
    /// background monster and the others follow its path, BackgroundFishDistBetweenFishes apart.
    /// </summary>
    public class BackgroundFishBank : BackgroundMonster
    {
        protected Character[] followers;
        protected List<Vector2> trail = new List<Vector2>();

        public override EnemyType Type { get { return EnemyType.BackgroundFishBank; } }

        public BackgroundFishBank(EnemiesManager manager, EnemyInstance instanceInfo)
            : base(manager, instanceInfo)
        {
            // The leader is the base monster's own character, so one fewer follower is made; a
            // count of zero or one gives none.
            followers = new Character[Math.Max(0, setupInfo.BackgroundFishBankNumFishes - 1)];
            for (int i = 0; i < followers.Length; ++i)
            {
                followers[i] = new Character(manager.Graphics, manager.Content, manager.BatchRender, manager.ParticleSystemManager, setupInfo.RenderDesc);
            }
        }

        public override void Reset(Vector2 pos, Vector2 dir)
        {
            base.Reset(pos, dir);
            // Dropping the old positions keeps followers from being placed along the path from
            // before the reset.
            trail.Clear();
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            // The trail keeps the leader's positions, newest first, as long as the bank.
            trail.Insert(0, pos);
            float bankLength = followers.Length * setupInfo.BackgroundFishDistBetweenFishes;
            float length = 0;
            int last = 1;
            // Points are kept until their summed length passes bankLength. For example, a spacing
            // of 10 and 2 followers give 20; with 3-unit steps the loop stops at 21 with last at
            // 8, so 8 points are kept.
            while (last < trail.Count && length <= bankLength)
            {
                length += Vector2.Distance(trail[last - 1], trail[last]);
                ++last;
            }
            if (last < trail.Count)
            {
                trail.RemoveRange(last, trail.Count - last);
            }

            for (int i = 0; i < followers.Length; ++i)
            {
                Vector2 fishDir;
                // Follower i sits (i + 1) spacings back, so the first is one spacing behind the
                // leader.
                Vector2 fishPos = GetTrailPos((i + 1) * setupInfo.BackgroundFishDistBetweenFishes, out fishDir);
                followers[i].Active = !Dead;
                // The up vector is the heading turned a quarter turn, (-y, x).
                followers[i].Update(deltaTime, new Vector3(fishPos, 0), new Vector3(fishDir, 0), new Vector3(-fishDir.Y, fishDir.X, 0));
            }
        }

        /// <summary>
        /// The point that far back along the trail, and the direction the leader had there.
        /// </summary>
        protected Vector2 GetTrailPos(float distance, out Vector2 trailDir)
        {
            trailDir = dir;
            for (int i = 1; i < trail.Count; ++i)
            {
                Vector2 step = trail[i - 1] - trail[i];
                float stepLength = step.Length();
                // Zero-length steps, from frames where the leader stood still, are skipped so the
                // division never uses a zero length.
                if (stepLength > 0.0001f)
                {
                    trailDir = step / stepLength;
                    if (distance <= stepLength)
                    {
                        return trail[i - 1] - trailDir * distance;
                    }
                    distance -= stepLength;
                }
            }
            // Beyond the trail's end, the point continues straight along the last direction found.
            return (trail.Count > 0) ? trail[trail.Count - 1] - trailDir * distance : pos - dir * distance;
        }

        public override void Render(float deltaTime)
        {
            base.Render(deltaTime);
            if (!Dead)
            {
                foreach (Character fish in followers)
                {
                    fish.Render(deltaTime, manager.Camera);
                }
            }
        }
    }
}
