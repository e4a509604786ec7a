using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EcoFishSetupInfo;
using Shared.Graphics;

namespace Graphics
{
    /// <summary>
    /// A chain of bones hanging from a character part. The first bone is fixed to the part; the
    /// others keep their momentum, damped, and are pulled back to their distance from the bone
    /// before. It is drawn as one strip along a spline through the bones, or as a sprite per
    /// bone, plus an optional sprite on the last bone.
    /// </summary>
    public class CharacterTentacle
    {
        #region Members

        private CharacterTentacleDesc desc;
        private CharacterTentacleBone[] bones;

        private Texture2D texture;
        private Texture2D lastBoneTexture;
        private Color tintColor = Color.White;

        private VertexPositionColorTexture[] vertices;
        private short[] indices;
        private int numTriangles;

        private VertexPositionColorTexture[] lastBoneVertices;
        private short[] lastBoneIndices;

        #endregion

        #region Properties

        public Color TintColor
        {
            get { return tintColor; }
            set { tintColor = value; }
        }

        #endregion

        /// <summary>
        /// Textures are loaded through the part, so they come from the character's content and
        /// join its mega texture; a missing one leaves that piece undrawn.
        /// </summary>
        public CharacterTentacle(CharacterTentacleDesc desc, CharacterPart part, GraphicsDevice graphics)
        {
            this.desc = desc;

            texture = part.LoadTexture(desc.Texture);
            lastBoneTexture = part.LoadTexture(desc.LastBoneTexture);

            CreateBones(part);
            CreateVertices();
        }

        /// <summary>
        /// A fixed bone needs a next one to find its direction, so there are at least two bones.
        /// </summary>
        private void CreateBones(CharacterPart part)
        {
            int numBones = Math.Max(2, desc.NumBones);
            bones = new CharacterTentacleBone[numBones];

            Vector3 dir = desc.InitialDirection;
            if (dir.LengthSquared() < 0.0001f)
                dir = -Vector3.UnitY;
            dir.Normalize();

            IBone parent = part;
            for (int i = 0; i < numBones; i++)
            {
                float k = (float)i / (float)(numBones - 1);
                float width = (1.0f - k) * desc.InitialWidth + k * desc.FinalWidth;

                Matrix local;
                if (i == 0)
                {
                    local = Matrix.CreateTranslation(desc.LocalPosition);
                }
                else
                {
                    float distance = desc.UseConstantDistance ? desc.BoneDistance : width + desc.BoneDistance;
                    local = Matrix.CreateTranslation(distance * dir);
                }

                bones[i] = new CharacterTentacleBone(parent, local, i == 0, width);
                // Bones further down the tentacle are damped more, up to the maximum at the tip.
                bones[i].Damping = k * desc.MaxTentacleVelDamping;
                if (i > 0)
                    bones[i - 1].Next = bones[i];
                parent = bones[i];
            }
        }

        private void CreateVertices()
        {
            if (desc.RenderAsSpline)
            {
                // Every bone writes its spline points, but the strip ends at the last bone's
                // first point: the rest of its points sit on the same spot.
                int pointsPerBone = CharacterTentacleBone.NumSplineDivisionsPerBone;
                vertices = new VertexPositionColorTexture[2 * pointsPerBone * bones.Length];
                int numPoints = pointsPerBone * (bones.Length - 1) + 1;
                for (int i = 0; i < vertices.Length; i++)
                {
                    int point = Math.Min(i / 2, numPoints - 1);
                    float v = (float)point / (float)(numPoints - 1);
                    vertices[i] = new VertexPositionColorTexture(Vector3.Zero, Color.White, new Vector2(i % 2, v));
                }

                numTriangles = 2 * (numPoints - 1);
                indices = new short[3 * numTriangles];
                for (int j = 0; j < numPoints - 1; j++)
                    SetQuadIndices(indices, 6 * j, 2 * j);
            }
            else
            {
                vertices = new VertexPositionColorTexture[4 * bones.Length];
                for (int i = 0; i < vertices.Length; i++)
                    vertices[i] = new VertexPositionColorTexture(Vector3.Zero, Color.White, Vector2.Zero);

                numTriangles = 2 * bones.Length;
                indices = new short[3 * numTriangles];
                for (int j = 0; j < bones.Length; j++)
                    SetQuadIndices(indices, 6 * j, 4 * j);
            }

            lastBoneVertices = new VertexPositionColorTexture[4];
            for (int i = 0; i < lastBoneVertices.Length; i++)
                lastBoneVertices[i] = new VertexPositionColorTexture(Vector3.Zero, Color.White, Vector2.Zero);
            lastBoneIndices = new short[6];
            SetQuadIndices(lastBoneIndices, 0, 0);
        }

        /// <summary>
        /// The sprite corners run (-,-), (-,+), (+,-), (+,+), so the quad is (0,1,2) and (1,3,2).
        /// </summary>
        private static void SetQuadIndices(short[] indices, int offset, int baseVertex)
        {
            indices[offset + 0] = (short)(baseVertex + 0);
            indices[offset + 1] = (short)(baseVertex + 1);
            indices[offset + 2] = (short)(baseVertex + 2);
            indices[offset + 3] = (short)(baseVertex + 1);
            indices[offset + 4] = (short)(baseVertex + 3);
            indices[offset + 5] = (short)(baseVertex + 2);
        }

        /// <summary>
        /// Bones are updated from the root, so each one follows a parent already moved this frame.
        /// Bones derive their velocity from the frame's time, so a frame without time is skipped.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (deltaTime <= 0.0f)
                return;

            for (int i = 0; i < bones.Length; i++)
            {
                bones[i].Update(deltaTime);
            }
        }

        /// <summary>
        /// Bones are in world space, so the batch draws them with an identity world.
        /// </summary>
        public void Render(MegaTextureBatch batch)
        {
            batch.World = Matrix.Identity;
            batch.DiffuseColor = tintColor.ToVector3();

            if (texture != null)
            {
                for (int i = 0; i < bones.Length; i++)
                {
                    if (desc.RenderAsSpline)
                        bones[i].UpdateVerticesSpline(vertices, 2 * CharacterTentacleBone.NumSplineDivisionsPerBone * i);
                    else
                        bones[i].UpdateVerticesSprite(vertices, 4 * i);
                }

                batch.Texture = texture;
                batch.DrawIndexedListTriangles(vertices, 0, vertices.Length, indices, 0, numTriangles);
            }

            if (lastBoneTexture != null)
            {
                bones[bones.Length - 1].UpdateVerticesSprite(lastBoneVertices, 0, 0.5f * desc.LastBoneSpriteSize);
                batch.Texture = lastBoneTexture;
                batch.DrawIndexedListTriangles(lastBoneVertices, 0, 4, lastBoneIndices, 0, 2);
            }
        }

        public void DebugRender(DrawHelper drawer)
        {
            foreach (CharacterTentacleBone bone in bones)
            {
                bone.DebugRender(drawer);
            }
        }
    }
}
