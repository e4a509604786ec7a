/*
 * Draws one textured quad whose tint and alpha can sweep back and forth between a start value and
 * a target value. Update works out two tint and alpha pairs on each frame, one for the normal look
 * and one for the polluted look. Render then picks one pair together with the matching batch from
 * the owning background and the matching texture. UpdateDesc resets the sweep clock to the
 * descriptor's offset before passing the descriptor to the base class.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Shared.Graphics;
using Shared.Particles;
using Shared.ResourceManagement;

using EcoFishSetupInfo;

namespace Graphics.Background {
    public class BackgroundGodray : BackgroundStaticElem {
        public override LevelBackgroundElementType Type {
            get {
                return LevelBackgroundElementType.Godray;
            }
        }

        /// <summary>
        /// Position within a cycle of length 2 × ColorOscilationPeriod. The constructor seeds it
        /// with one full period, so the first frames show values close to the targets.
        /// </summary>
        private float colorOscilationTime;
        private Vector3 currentMaskNormal = new Vector3(1.0f, 1.0f, 1.0f);
        private float currentAlphaNormal = 1.0f;
        private Vector3 currentMaskPolluted = new Vector3(1.0f, 1.0f, 1.0f);
        private float currentAlphaPolluted = 1.0f;

        public BackgroundGodray(LevelBackground background, LevelBackgroundElementDesc desc) 
            : base(background, desc) {
                colorOscilationTime = desc.ColorOscilationPeriod;
        }

        protected override void CreateVertices() {
            base.CreateVertices();
        }

        public override void UnloadContent() {            
            base.UnloadContent();
        }

        public override void Update(float dt) {
            base.Update(dt);

            if (desc.EnableColorVariations) {
                // The clock wraps at twice the period, and the ratio follows a triangle wave: it
                // rises from 0 to 1 over the first period and falls back over the second. With a
                // period of 2, a time of 1 gives 0.5, and a time of 3 gives 1 − (3 − 2) / 2 = 0.5.
                colorOscilationTime = (colorOscilationTime + dt) % (2 * desc.ColorOscilationPeriod);
                float progRatio;
                if (colorOscilationTime <= desc.ColorOscilationPeriod)
                    progRatio = colorOscilationTime / desc.ColorOscilationPeriod;
                else
                    progRatio = 1.0f - (colorOscilationTime - desc.ColorOscilationPeriod) / desc.ColorOscilationPeriod;

                // Linear blend: a ratio of 0 gives the start values from the descriptor, and a
                // ratio of 1 gives the Target values.
                currentMaskNormal = (1.0f - progRatio) * desc.MaskNormal + progRatio * desc.TargetMaskNormal;
                currentAlphaNormal = (1.0f - progRatio) * desc.AlphaNormal + progRatio * desc.TargetAlphaNormal;
                currentMaskPolluted = (1.0f - progRatio) * desc.MaskContaminated + progRatio * desc.TargetMaskContaminated;
                currentAlphaPolluted = (1.0f - progRatio) * desc.AlphaContaminated + progRatio * desc.TargetAlphaContaminated;
            }
            else {
                // With variations off, the start values are applied again on every frame, so
                // changes to the descriptor show up at once.
                currentMaskNormal = desc.MaskNormal;
                currentAlphaNormal = desc.AlphaNormal;
                currentMaskPolluted = desc.MaskContaminated;
                currentAlphaPolluted = desc.AlphaContaminated;
            }
        }

        /// <summary>
        /// The polluted flag chooses both the batch and the texture. World is reset to identity so
        /// that the quad's vertices are drawn as they stand.
        /// </summary>
        public override void Render(float dt, bool polluted) {            
            MegaTextureBatch batch;
            if (!polluted) {
                batch = background.Batch;
                batch.World = Matrix.Identity;
                batch.DiffuseColor = currentMaskNormal;
                batch.Alpha = currentAlphaNormal;
                batch.Texture = textureNormal;
            }
            else {
                batch = background.PollutedBatch;
                batch.World = Matrix.Identity;
                batch.DiffuseColor = currentMaskPolluted;
                batch.Alpha = currentAlphaPolluted;
                batch.Texture = textureContaminated;
            }
            
            // Draws the inherited vertices and indices as 4 vertices and 2 triangles.
            batch.DrawIndexedListTriangles(vertices, 0, 4, indices, 0, 2);
        }

        public override void UpdateDesc(LevelBackgroundElementDesc desc) {
            // A descriptor for another element type is ignored, and both the clock and the base
            // state stay unchanged.
            if (desc.ElementType != this.Type)
                return;

            // The constructor starts the clock at the period, while this line starts it at the
            // configured offset.
            this.colorOscilationTime = desc.ColorOscilationOffset;
            base.UpdateDesc(desc);
        }
    }
}
