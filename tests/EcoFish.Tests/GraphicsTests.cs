using System;
using System.IO;
using EcoFishSetupInfo;
using Graphics;
using Logic;
using Microsoft.Xna.Framework;
using Xunit;

namespace EcoFish.Tests
{
    /// <summary>
    /// The rules of the game's graphics classes (007) that need no graphics device: the saved
    /// graphics settings, the wave systems' life, the canvas force pool and the character's
    /// part animations.
    /// </summary>
    public class GraphicsTests : IDisposable
    {
        readonly TempConfigHome configHome = new TempConfigHome();

        public void Dispose()
        {
            configHome.Dispose();
            GraphicsSettings.LoadGraphicsSettings();
        }

        [Fact]
        public void GraphicsSettingsAreSavedAndReadBackWithDefaultsWithoutAFile()
        {
            GraphicsSettings.ScreenResolutionX = 800;
            GraphicsSettings.LoadGraphicsSettings();
            Assert.Equal(1280, GraphicsSettings.ScreenResolutionX);
            Assert.Equal(720, GraphicsSettings.ScreenResolutionY);
            Assert.False(GraphicsSettings.Fullscreen);
            Assert.Equal(GraphicsDetail.High, GraphicsSettings.GraphicsDetailLevel);

            GraphicsSettings.ScreenResolutionX = 1920;
            GraphicsSettings.ScreenResolutionY = 1080;
            GraphicsSettings.Fullscreen = true;
            GraphicsSettings.GraphicsDetailLevel = GraphicsDetail.Low;
            GraphicsSettings.SaveGraphicsSettings();
            Assert.True(File.Exists(Path.Combine(configHome.Path, "EcoFish", GraphicsSettings.SettingsFilename)));

            GraphicsSettings.ScreenResolutionX = 640;
            GraphicsSettings.Fullscreen = false;
            GraphicsSettings.LoadGraphicsSettings();
            Assert.Equal(1920, GraphicsSettings.ScreenResolutionX);
            Assert.Equal(1080, GraphicsSettings.ScreenResolutionY);
            Assert.True(GraphicsSettings.Fullscreen);
            Assert.Equal(GraphicsDetail.Low, GraphicsSettings.GraphicsDetailLevel);
        }

        /// <summary>
        /// Two waves, half a second apart, each living one second: the system lives until the
        /// second one dies, then the manager drops it.
        /// </summary>
        [Fact]
        public void WaveSystemLivesUntilItsLastWaveDies()
        {
            WaveSystemDesc desc = new WaveSystemDesc();
            desc.EmitterDuration = 0.75f;
            desc.EmitterGenerationFrequency = 2;
            desc.WaveDuration = 1.0f;

            WaveSystemManager manager = new WaveSystemManager();
            manager.DestroyFinishedSystems = true;
            WaveSystem system = manager.CreateWaveSystem(desc, new Vector3(10, 20, 0));

            for (int i = 0; i < 14; i++)
                manager.Update(0.1f);
            Assert.False(system.Finished);
            Assert.True(manager.ExistsWaveSystem(system));

            manager.Update(0.1f);
            manager.Update(0.1f);
            Assert.True(system.Finished);
            Assert.False(manager.ExistsWaveSystem(system));

            // A reset system (as event responses reuse them) lives again.
            system.Reset();
            manager.AddWaveSystem(system);
            manager.Update(0.1f);
            Assert.False(system.Finished);
            Assert.True(manager.ExistsWaveSystem(system));
        }

        [Fact]
        public void WaveSystemEndsWhenFadedOut()
        {
            WaveSystemDesc desc = new WaveSystemDesc();
            desc.WaveDuration = 5.0f;
            desc.FadeOutStartTime = 0.25f;
            desc.FadeOutDuration = 0.15f;

            WaveSystem system = new WaveSystemManager().CreateWaveSystem(desc, Vector3.Zero);
            for (int i = 0; i < 3; i++)
                system.Update(0.1f);
            Assert.False(system.Finished);
            system.Update(0.1f);
            system.Update(0.1f);
            Assert.True(system.Finished);
        }

        /// <summary>
        /// A full pool reuses the force that has run longest; only active forces are enumerated.
        /// </summary>
        [Fact]
        public void CanvasForcePoolReusesTheOldestForce()
        {
            CanvasForceCollection forces = new CanvasForceCollection(2);
            Assert.Empty(forces);

            TimedCanvasForce first = forces.CreateTimedForce(CanvasForceDesc.DefaultDesc);
            first.Update(0.1f);
            TimedCanvasForce second = forces.CreateTimedForce(CanvasForceDesc.DefaultDesc);
            Assert.NotSame(first, second);
            Assert.Equal(2, System.Linq.Enumerable.Count(forces));

            TimedCanvasForce third = forces.CreateTimedForce(CanvasForceDesc.DefaultDesc);
            Assert.Same(first, third);
            Assert.Equal(0.0f, third.Timer);

            foreach (TimedCanvasForce force in forces)
                force.Update(1.0f);
            Assert.Empty(forces);
        }

        /// <summary>
        /// A character with a rotating part: the rotation runs SpeedUpFactor times faster while
        /// the character moves, and the character's animation follows its animation manager.
        /// </summary>
        [Fact]
        public void CharacterAnimationsFollowTheirEvents()
        {
            CharacterRenderPartDesc partDesc = new CharacterRenderPartDesc();
            partDesc.FixedPosition = true;
            partDesc.AnimationDesc.AnimationType = CharacterPartAnimationType.ConstantRotation;
            partDesc.AnimationDesc.ConstantRotationFrequency = 90.0f;
            partDesc.AnimationDesc.SpeedUpFactor = 2.0f;
            CharacterRenderDesc desc = new CharacterRenderDesc();
            desc.Parts.Add(partDesc);
            AnimationInfoDesc dieDesc = new AnimationInfoDesc();
            dieDesc.Type = TextureAnimationType.Die;
            desc.Animations.Add(dieDesc);

            Character character = new Character(null, null, null, null, desc);
            CharacterPart part = character.Parts[0];

            character.Update(0.5f, Vector3.Zero, Vector3.UnitX, -Vector3.UnitY);
            Assert.Equal(45.0f, PartAngle(part, character), 1);

            character.SetAnimationSpeedUp(true);
            character.Update(0.5f, Vector3.Zero, Vector3.UnitX, -Vector3.UnitY);
            Assert.Equal(135.0f, PartAngle(part, character), 1);

            // Switching shows the animation's textures on the parts, and back to the default ones.
            AnimationManager animations = new AnimationManager(character, desc);
            animations.ChangeAnimation(BaseAnimationInfo.CreateAnimation(animations, dieDesc));
            Assert.Equal(TextureAnimationType.Die, animations.CurrentAnimationType);
            animations.ChangeAnimation(null);
            Assert.Equal(TextureAnimationType.Default, animations.CurrentAnimationType);
        }

        /// <summary>
        /// The part's turn around Z relative to the character, in degrees.
        /// </summary>
        static float PartAngle(CharacterPart part, Character character)
        {
            Matrix local = part.Transform * Matrix.Invert(character.Transform);
            return MathHelper.ToDegrees((float)Math.Atan2(local.M12, local.M11));
        }
    }
}
