using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.Graphics;

namespace Graphics
{
    /// <summary>
    /// Sends expanding rings (waves) from its position as its descriptor says, and fades them
    /// out. It is finished once the emitter stopped and every wave died, or once it faded out.
    /// </summary>
    public class WaveSystem
    {
        #region Members

        private WaveSystemManager manager;
        private WaveSystemDesc desc;
        private Vector3 pos;
        private Vector4 tint = Vector4.One;

        private float time;
        private float nextWaveTime;

        private List<Wave> waves = new List<Wave>();

        #endregion

        #region Properties

        public WaveSystemDesc Desc { get { return desc; } }
        public GraphicsDevice Graphics { get { return manager.Graphics; } }
        public EffectBatch Effect { get { return manager.Batch; } }

        public Vector3 Pos
        {
            get { return pos; }
            set { pos = value; }
        }

        /// <summary>
        /// Multiplies the colour of every wave; zero hides them.
        /// </summary>
        public Vector4 Tint
        {
            get { return tint; }
            set { tint = value; }
        }

        public bool Finished
        {
            get
            {
                bool emitterDone = time >= desc.EmitterDuration && nextWaveTime > 0.0f;
                return (emitterDone && waves.Count == 0) || FadeFactor <= 0.0f;
            }
        }

        /// <summary>
        /// 1 before the fade-out starts, down to 0 at its end.
        /// </summary>
        private float FadeFactor
        {
            get
            {
                if (desc.FadeOutStartTime < 0.0f || time < desc.FadeOutStartTime)
                    return 1.0f;
                if (desc.FadeOutDuration <= 0.0f)
                    return 0.0f;
                return MathHelper.Clamp(1.0f - (time - desc.FadeOutStartTime) / desc.FadeOutDuration, 0.0f, 1.0f);
            }
        }

        #endregion

        public WaveSystem(WaveSystemManager manager, WaveSystemDesc desc, Vector3 pos)
        {
            this.manager = manager;
            this.desc = desc;
            this.pos = pos;
            Reset();
        }

        /// <summary>
        /// Starts again from the first wave; the waves alive are dropped.
        /// </summary>
        public void Reset()
        {
            time = 0.0f;
            nextWaveTime = 0.0f;
            waves.Clear();
        }

        public void Update(float deltaTime)
        {
            // Waves due within the emitter's life leave now; with a frequency of 0 only the first
            // one does.
            while (nextWaveTime <= time && nextWaveTime < Math.Max(desc.EmitterDuration, 0.0001f))
            {
                waves.Add(new Wave(this));

                if (desc.EmitterGenerationFrequency > 0)
                    nextWaveTime += 1.0f / desc.EmitterGenerationFrequency;
                else
                    nextWaveTime = float.MaxValue;
            }

            time += deltaTime;

            float fade = FadeFactor;
            Vector4 waveTint = fade * tint;
            for (int i = waves.Count - 1; i >= 0; i--)
            {
                waves[i].Tint = waveTint;
                waves[i].Update(deltaTime);
                if (waves[i].Finished)
                    waves.RemoveAt(i);
            }
        }

        public void Render(float deltaTime)
        {
            for (int i = 0; i < waves.Count; i++)
                waves[i].Render(deltaTime);
        }

        public void DebugRender(DrawHelper drawer)
        {
            drawer.DrawCircle(pos, Vector3.UnitZ, 2.0f, 8, Color.Cyan);
        }
    }
}
