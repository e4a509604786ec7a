/*
 * Draws one static background element as a single quad whose four corners are computed once, in
 * world space, from the description's size, anchor, mirroring, rotation, position and depth.
 * Render then only chooses between the normal and the polluted batch and sets that look's mask,
 * alpha and texture. When the description changes, the base reloads textures and masks, and the
 * quad is rebuilt after that.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EcoFishSetupInfo;
using Shared.Graphics;

namespace Graphics.Background {
    /// <summary>
    /// A textured quad of the description's size at its position and depth, turned by its
    /// rotation around its anchor point.
    /// </summary>
    public class BackgroundStaticElem : BackgroundElemBase {
        protected VertexPositionColorTexture[] vertices;
        protected short[] indices;

        public override LevelBackgroundElementType Type {
            get { return LevelBackgroundElementType.Static; }
        }

        public BackgroundStaticElem(LevelBackground background, LevelBackgroundElementDesc desc)
            : base(background, desc) {
            CreateVertices();
        }

        // corners 0 (left, top), 1 (right, top), 2 (left, bottom), 3 (right, bottom); the world
        // has Y down, so v grows downwards
        protected virtual void CreateVertices() {
            Vector2 size = desc.Size;
            Vector2 anchor = desc.AnchorPoint;
            // With size (4, 2) and anchor (0.5, 0.5), this gives left -2, right 2, top -1 and
            // bottom 1. With anchor (0, 0), Pos becomes the top-left corner instead.
            float left = -anchor.X * size.X;
            float right = (1.0f - anchor.X) * size.X;
            float top = -anchor.Y * size.Y;
            float bottom = (1.0f - anchor.Y) * size.Y;

            // Mirroring swaps which edge samples 0 and which samples 1, so MirrorX gives the left
            // corners u = 1 and flips the image.
            float uLeft = desc.MirrorX ? 1.0f : 0.0f;
            float vTop = desc.MirrorY ? 1.0f : 0.0f;

            // The rotation is applied before the translation, so the quad turns around its anchor
            // point and is then moved to Pos at depth Z.
            Matrix world = Matrix.CreateRotationZ(MathHelper.ToRadians(desc.RotationDegrees));
            world.Translation = new Vector3(desc.Pos.X, desc.Pos.Y, desc.Z);

            vertices = new VertexPositionColorTexture[4];
            vertices[0] = new VertexPositionColorTexture(Vector3.Transform(new Vector3(left, top, 0), world), Color.White, new Vector2(uLeft, vTop));
            vertices[1] = new VertexPositionColorTexture(Vector3.Transform(new Vector3(right, top, 0), world), Color.White, new Vector2(1.0f - uLeft, vTop));
            vertices[2] = new VertexPositionColorTexture(Vector3.Transform(new Vector3(left, bottom, 0), world), Color.White, new Vector2(uLeft, 1.0f - vTop));
            vertices[3] = new VertexPositionColorTexture(Vector3.Transform(new Vector3(right, bottom, 0), world), Color.White, new Vector2(1.0f - uLeft, 1.0f - vTop));

            // The two triangles 0-1-2 and 1-3-2 share the 1-2 diagonal and have the same winding.
            indices = new short[6];
            indices[0] = 0;
            indices[1] = 1;
            indices[2] = 2;
            indices[3] = 1;
            indices[4] = 3;
            indices[5] = 2;
        }

        public override void UnloadContent() {
            vertices = null;
            indices = null;
            base.UnloadContent();
        }

        public override void Render(float dt, bool contaminated) {
            MegaTextureBatch batch;
            if (!contaminated) {
                batch = background.Batch;
                // The vertices already hold world positions, so the world matrix must stay
                // identity.
                batch.World = Matrix.Identity;
                batch.DiffuseColor = MaskNormal;
                batch.Alpha = desc.AlphaNormal;
                batch.Texture = textureNormal;
            }
            else {
                batch = background.PollutedBatch;
                batch.World = Matrix.Identity;
                batch.DiffuseColor = MaskContaminated;
                batch.Alpha = desc.AlphaContaminated;
                batch.Texture = textureContaminated;
            }

            batch.DrawIndexedListTriangles(vertices, 0, 4, indices, 0, 2);
        }

        public override void UpdateDesc(LevelBackgroundElementDesc desc) {
            // The base stores the new description and reloads its textures before the geometry is
            // rebuilt from it.
            base.UpdateDesc(desc);
            CreateVertices();
        }
    }
}
