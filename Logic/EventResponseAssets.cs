using Microsoft.Xna.Framework;
using EcoFishSetupInfo;
using Graphics;
using Shared.Particles;

using ParticleSystemManager = Graphics.ParticleSystemManager;

namespace Logic
{
    /// <summary>
    /// The particle and wave systems of one event response, created once and kept out of the
    /// managers until the response is applied. Entries follow the order of the response's lists;
    /// an entry is null when its system is unknown or above the current graphics detail level.
    /// </summary>
    public class EventResponseAssets
    {
        public ParticleSystem[] particleSystems;
        public WaveSystem[] waveSystems;

        public EventResponseAssets(CharacterEventResponseDesc response, ParticleSystemManager manager)
        {
            particleSystems = new ParticleSystem[response.ParticleSystems.Count];
            for (int i = 0; i < particleSystems.Length; ++i)
            {
                CharacterParticleSystemDesc psDesc = response.ParticleSystems[i];
                ParticleSystemDesc desc = ParticleSystemDescManager.Instance.GetParticleSystemDesc(psDesc.ParticleSystemName);
                if (desc != null && psDesc.LevelOfDetail <= (int)GraphicsSettings.GraphicsDetailLevel)
                {
                    particleSystems[i] = manager.CacheParticleSystem(desc, Matrix.Identity);
                    particleSystems[i].Tint = psDesc.Tint;
                }
            }

            waveSystems = new WaveSystem[response.WaveSystems.Count];
            for (int i = 0; i < waveSystems.Length; ++i)
            {
                CharacterWaveSystemDesc wsDesc = response.WaveSystems[i];
                WaveSystemDesc desc = FXSystemDescManager.FXInstance.GetWaveSystemDesc(wsDesc.WaveSystemName);
                if (desc != null)
                {
                    waveSystems[i] = manager.CacheWaveSystem(desc, Vector3.Zero);
                    waveSystems[i].Tint = wsDesc.Tint;
                }
            }
        }

        /// <summary>
        /// Takes the systems still playing from an earlier use out of the manager, so the set can
        /// be started again.
        /// </summary>
        public void Clear(ParticleSystemManager manager)
        {
            for (int i = 0; i < particleSystems.Length; ++i)
            {
                if (particleSystems[i] != null)
                {
                    manager.RemoveParticleSystem(particleSystems[i]);
                }
            }
            for (int i = 0; i < waveSystems.Length; ++i)
            {
                if (waveSystems[i] != null)
                {
                    manager.RemoveWaveSystem(waveSystems[i]);
                }
            }
        }

        public void UnloadContent()
        {
            particleSystems = new ParticleSystem[0];
            waveSystems = new WaveSystem[0];
        }
    }
}
