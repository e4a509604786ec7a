/*
 * Represents one textured piece of a character in a bone hierarchy whose parent is either the
 * character or another entry of character.Parts. Construction loads textures through the shared
 * texture cache or the content loader, registers them in the batch renderer's mega texture, and
 * builds the animation, mesh, particle systems and tentacles. Each Update computes the world
 * transform, either rigidly from the parent or through a spring lag limited by distance and angle
 * offsets. It then applies the part animation and derives velocity before updating particle
 * systems and tentacles. Render draws the quad, or a six-vertex fin strip, with the texture chosen
 * by SetCurrentAnimation and the character or part tint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared;
using EcoFishSetupInfo;
using Shared.Graphics;
using Shared.Utils;
using Shared.ResourceManagement;
namespace Graphics
{
    public class CharacterPart : IBone
    {
        protected Character character;
        protected IBone parent;
        /// <summary>
        /// Rotation about Z and offset relative to the parent; multiplied by the parent's world
        /// transform it gives the rigid world placement.
        /// </summary>
        protected Matrix localTransform;
        protected bool isFixed;
        protected float maxDistanceOffset;
        protected float maxAngleOffset;
        /// <summary>
        /// Fraction of the gap to the rigid placement closed per second by UpdateAnimatedHierarchy,
        /// scaled by deltaTime.
        /// </summary>
        protected float springK;
        protected bool animateOrientation;

        protected bool useCharacterTint = true;

        protected bool active = true;
        protected bool visible = true;

        protected Texture2D texture;
        protected Texture2D defaultTexture;
        /// <summary>
        /// Indexed by the integer value of TextureAnimationType; null slots fall back to
        /// defaultTexture in SetCurrentAnimation.
        /// </summary>
        protected Texture2D[] animationTextures;

        protected Vector2 size;
        protected VertexPositionColorTexture[] vertices;
        protected short[] indices;
        protected Color tint;

        protected List<CharacterParticleSystem> particleSystems;
        protected CharacterPartAnimation animation;
        protected CharacterTentacle[] tentacles;
        

        /// <summary>
        /// World transform rebuilt on every Update from the parent's transform, the spring step and
        /// the animation.
        /// </summary>
        protected Matrix transform;
        /// <summary>
        /// World units per second, computed from the change of Pos across one Update.
        /// </summary>
        protected Vector3 velocity;

        #region Properties
        public virtual Matrix LocalTransform
        {
            get
            {
                return localTransform;
            }
        }

        public Vector2 Size
        {
            get
            {
                return size;
            }
        }

        public virtual Matrix Transform
        {
            get 
            {
                return transform;
            }
        }

        public virtual Vector3 Vel
        {
            get
            {
                return velocity;
            }
        }

        public virtual bool IsFixed
        {
            get
            {
                return isFixed;
            }
        }

        /// <summary>
        /// Position is stored only as the translation of transform, so setting it keeps the current
        /// rotation.
        /// </summary>
        public virtual Vector3 Pos
        {
            get
            {
                return transform.Translation;
            }
            protected set
            {
                transform.Translation = value;
            }
        }

        public float MaxDistanceOffset
        {
            get
            {
                return maxDistanceOffset;
            }
        }

        public float MaxAngleOffset
        {
            get
            {
                return maxAngleOffset;
            }
        }

        public float SpringK
        {
            get
            {
                return springK;
            }
        }

        public bool UseCharacterTint
        {
            get
            {
                return useCharacterTint;
            }
        }

        public Color Tint
        {
            get
            {
                return tint;
            }
            internal set
            {
                tint = value;
            }
        }

        public Texture2D CurrentTexture
        {
            get
            {
                return texture;
            }
        }

        public Texture2D DefaultTexture
        {
            get
            {
                return defaultTexture;
            }
        }

        public Texture2D[] AnimationTextures
        {
            get
            {
                return animationTextures;
            }
        }

        public CharacterPartAnimation Animation
        {
            get
            {
                return animation;
            }
        }

        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
                // Propagates the flag to every owned particle system so they run or stop together
                // with the part.
                foreach (CharacterParticleSystem charSys in particleSystems)
                {
                    charSys.ParticleSystem.Active = value;
                }
            }
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
                // Visibility is mirrored to the particle systems in the same way as Active.
                foreach (CharacterParticleSystem charSys in particleSystems)
                {
                    charSys.ParticleSystem.Visible = value;
                }
            }
        }

        public CharacterTentacle[] Tentacles
        {
            get
            {
                return tentacles;
            }
        }

        #endregion

        /// <summary>
        /// The order matters. The hierarchy must exist before the animation and particle systems
        /// read this part, defaultTexture must be set before LoadAnimationTextures copies it into
        /// slot Default, and the animation must exist before CreateVertices checks for a fin
        /// animation.
        /// </summary>
        public CharacterPart(Character character, EcoFishSetupInfo.CharacterRenderPartDesc desc, ParticleSystemManager partSystemMgr)
        {
            this.character = character;
            this.size = desc.Size;
            this.useCharacterTint = desc.UseTintFromParent;
            this.tint = desc.Tint;

            SetUpHierarchy(desc);

            defaultTexture = LoadTexture(desc.TextureFilename);
            // The part starts on the default texture; SetCurrentAnimation swaps it later.
            texture = defaultTexture;

            LoadAnimationTextures(desc);

			InitGraphics(desc, partSystemMgr);
			CreateTentacles(desc);

        }

        /// <summary>
        /// Returns null for a null or empty name or when neither source yields a texture. Load
        /// exceptions are logged, not rethrown, so callers must accept null.
        /// </summary>
        protected internal Texture2D LoadTexture(string filename)
        {
            if (String.IsNullOrEmpty(filename))
                return null;

            // The detail prefix is applied before both lookups, so the cache and the content
            // loader see the same detail-specific name.
            filename = GraphicsSettings.GraphicsDetailCharacterPrefix + filename;

            Texture2D texture = null;
            // The shared cache is consulted first, and the content loader is used only when the
            // cache is absent or has no entry.
            if (TexturesManager.Instance != null)
            {
                texture = TexturesManager.Instance[filename];
            }

            if (texture == null)
            {
                try
                {
                    texture = character.Content.Load<Texture2D>(filename);
                }
                catch (Exception e)
                {
                    Log.WriteLine(e.ToString());
                }
            }

            if (texture != null)
            {
                // Every texture found, from either source, is added to the mega texture that the
                // batch renderer draws from.
                character.BatchRender.MegaTexture.AddTexture(texture);
            }

            return texture;
        }

        protected void SetUpHierarchy(EcoFishSetupInfo.CharacterRenderPartDesc desc)
        {
            // An index outside the current Parts list, such as -1 or the index of a part not yet
            // added, makes the character itself the parent.
            if (desc.ParentBoneIndex < 0 || desc.ParentBoneIndex >= character.Parts.Count)
                parent = character;
            else
                parent = character.Parts[desc.ParentBoneIndex];

            float localRot = MathHelper.ToRadians(desc.LocalRotation);
            localTransform = Matrix.CreateRotationZ(localRot);
            localTransform.Translation = desc.Offset;
            // Gives the part a rigid starting world transform so the first Update's spring and
            // velocity start from a sensible place.
            transform = localTransform * parent.Transform;
            
            isFixed = desc.FixedPosition;
            maxDistanceOffset = desc.MaxDistanceOffset;
            // Stored in radians because it is compared against an Atan2 result in
            // UpdateAnimatedHierarchy.
            maxAngleOffset = MathHelper.ToRadians(desc.MaxAngleOffset);
            springK = desc.BoneSpringK;

            animateOrientation = desc.AnimateOrientation;
        }

        protected void InitGraphics(EcoFishSetupInfo.CharacterRenderPartDesc desc, ParticleSystemManager partSystemMgr)
        {
            
            // The animation must exist before CreateVertices, which reads it to decide between the
            // fin mesh and the plain quad.
            animation = CharacterPartAnimation.CreateAnimation(desc.AnimationDesc, this);

            CreateVertices(desc);

            particleSystems = new List<CharacterParticleSystem>(desc.ParticleSystems.Count);
            for (int i = 0; i < desc.ParticleSystems.Count; i++)
            {
                // A particle system is created only when its LevelOfDetail is at or below the
                // current detail level; a system at level 2 is skipped at level 1.
                if (desc.ParticleSystems[i].LevelOfDetail <= (int)GraphicsSettings.GraphicsDetailLevel)
                    particleSystems.Add(new CharacterParticleSystem(this, desc.ParticleSystems[i], partSystemMgr));
            }
            
        }

        protected void CreateVertices(EcoFishSetupInfo.CharacterRenderPartDesc desc)
        {
            CharacterPartFinOscilation finAnimation = animation as CharacterPartFinOscilation;

            // The fin mesh needs both the fin animation type in the description and an animation
            // object that actually is a CharacterPartFinOscilation; otherwise the plain quad is
            // built.
            if (desc.AnimationDesc.AnimationType == EcoFishSetupInfo.CharacterPartAnimationType.FinOscilation && finAnimation != null)
            {
                vertices = new VertexPositionColorTexture[6];
                vertices[0] = new VertexPositionColorTexture(finAnimation.Vertices[0], Color.White, finAnimation.UVs[0]);
                vertices[1] = new VertexPositionColorTexture(finAnimation.Vertices[1], Color.White, finAnimation.UVs[1]);
                vertices[2] = new VertexPositionColorTexture(finAnimation.Vertices[2], Color.White, finAnimation.UVs[2]);
                vertices[3] = new VertexPositionColorTexture(finAnimation.Vertices[3], Color.White, finAnimation.UVs[3]);
                vertices[4] = new VertexPositionColorTexture(finAnimation.Vertices[4], Color.White, finAnimation.UVs[4]);
                vertices[5] = new VertexPositionColorTexture(finAnimation.Vertices[5], Color.White, finAnimation.UVs[5]);

                // Four triangles over six vertices, each triangle sharing an edge with the next:
                // 0-1-2, 1-2-3, 2-3-4, 3-4-5.
                indices = new short[4 * 3];
                indices[0] = 0;
                indices[1] = 1;
                indices[2] = 2;
                indices[3] = 1;
                indices[4] = 2;
                indices[5] = 3;
                indices[6] = 2;
                indices[7] = 3;
                indices[8] = 4;
                indices[9] = 3;
                indices[10] = 4;
                indices[11] = 5;
            }
            else
            {
                // The quad is centred on the part's local origin; Size (2, 1) puts the corners at
                // ±1 in X and ±0.5 in Y.
                vertices = new VertexPositionColorTexture[4];
                vertices[0] = new VertexPositionColorTexture(
                    new Vector3(-0.5f * size.X, -0.5f * size.Y, 0), Color.White, new Vector2(0, 0));
                vertices[1] = new VertexPositionColorTexture(
                    new Vector3(0.5f * size.X, -0.5f * size.Y, 0), Color.White, new Vector2(1, 0));
                vertices[2] = new VertexPositionColorTexture(
                    new Vector3(-0.5f * size.X, 0.5f * size.Y, 0), Color.White, new Vector2(0, 1));
                vertices[3] = new VertexPositionColorTexture(
                    new Vector3(0.5f * size.X, 0.5f * size.Y, 0), Color.White, new Vector2(1, 1));

                indices = new short[3 * 2];
                indices[0] = 0;
                indices[1] = 1;
                indices[2] = 2;

                indices[3] = 1;
                indices[4] = 3;
                indices[5] = 2;
            }
        }

        protected void CreateTentacles(EcoFishSetupInfo.CharacterRenderPartDesc desc)
        {
            tentacles = new CharacterTentacle[desc.Tentacles.Count];
            for (int i = 0; i < desc.Tentacles.Count; i++)
            {
                tentacles[i] = new CharacterTentacle(desc.Tentacles[i], this, character.Graphics);

                // Tentacles take the character tint or this part's own tint at creation;
                // UpdateTint refreshes them later only for parts following the character tint.
                if (useCharacterTint)
                    tentacles[i].TintColor = character.Tint;
                else
                    tentacles[i].TintColor = tint;
            }
        }

        protected void LoadAnimationTextures(EcoFishSetupInfo.CharacterRenderPartDesc desc)
        {
            // The array is sized to hold every value up to SpecialAnimation, so it is indexed directly by
            // TextureAnimationType. This assumes SpecialAnimation is the largest value.
            int animations = (int)TextureAnimationType.SpecialAnimation + 1;
            animationTextures = new Texture2D[animations];
            // Slot Default always maps to the default texture. The other slots stay null when no
            // filename is given.
            animationTextures[(int)TextureAnimationType.Default] = defaultTexture;
            animationTextures[(int)TextureAnimationType.Idle1] = LoadTexture(desc.Idle1TextureFilename);
            animationTextures[(int)TextureAnimationType.Idle2] = LoadTexture(desc.Idle2TextureFilename);
            animationTextures[(int)TextureAnimationType.Rebound] = LoadTexture(desc.ReboundTextureFilename);
            animationTextures[(int)TextureAnimationType.Die] = LoadTexture(desc.DieTextureFilename);
            animationTextures[(int)TextureAnimationType.CreatingNewLine] = LoadTexture(desc.CreatingNewLineTextureFilename);
            animationTextures[(int)TextureAnimationType.FinishedNewLine] = LoadTexture(desc.FinishedNewLineTextureFilename);
            animationTextures[(int)TextureAnimationType.SpecialAnimation] = LoadTexture(desc.SpecialAnimationTextureFilename);
        }

        public void Reset()
        {
            // Restarts particle systems against the character's current manager and restarts the
            // animation; the transform and velocity are left unchanged.
            foreach (CharacterParticleSystem particleSystem in particleSystems)
            {
                particleSystem.Reset(character.ParticleSystemMgr);
            }
            animation.Reset();
        }

        public void Update(float deltaTime)
        {
            // Captured before the transform is rebuilt so the velocity below spans this whole
            // Update, animation included.
            Vector3 lastPos = Pos;

            if (isFixed)
            {
                transform = localTransform * parent.Transform;
            }
            else
            {
                // Non-fixed parts lag behind the rigid placement through the spring instead of
                // snapping to it.
                UpdateAnimatedHierarchy(deltaTime);
            }

            UpdateAndApplyAnimation(deltaTime);

            // A near-zero step would divide by almost nothing, so velocity keeps its previous
            // value then. Moving 0.5 units in 0.02 s gives 25 units per second.
            if (deltaTime > 0.0001f)
            {
                velocity = Pos - lastPos;
                velocity *= 1.0f / deltaTime;
            }

            if (particleSystems != null)
            {
                foreach (CharacterParticleSystem particleSystem in particleSystems)
                {
                    particleSystem.Update(deltaTime);
                }
            }

            foreach (CharacterTentacle tentacle in tentacles)
            {
                tentacle.Update(deltaTime);
            }
        }

        public void Render(float deltaTime)
        {
            // Without a default texture the part body is not drawn, but its tentacles still are.
            if (defaultTexture != null)
            {
                Vector3 tint;
                if (useCharacterTint)
                    tint = character.Tint.ToVector3();
                else
                    tint = this.tint.ToVector3();

                character.BatchRender.World = transform;
                character.BatchRender.Texture = texture;
                character.BatchRender.DiffuseColor = tint;
                // Six indices give 2 triangles for the quad and twelve give 4 for the fin mesh.
                int numTriangles = indices.Length / 3;
                character.BatchRender.DrawIndexedListTriangles(vertices, 0, vertices.Length, indices, 0, numTriangles);
            }

            foreach (CharacterTentacle tentacle in tentacles)
            {
                tentacle.Render(character.BatchRender);
            }
        }

		/// <summary>
		/// Draws the body with an extra transform applied after the part's world transform, at the
		/// given alpha, using the first four vertices and two triangles; tentacles are not drawn
		/// here.
		/// </summary>
		public void Render(Matrix offsetTrans, float alpha)
		{
			if (defaultTexture != null)
			{
				Vector3 tint;
				if (useCharacterTint)
					tint = character.Tint.ToVector3();
				else
					tint = this.tint.ToVector3();

				character.BatchRender.Alpha = alpha;
				character.BatchRender.World = transform * offsetTrans;
				character.BatchRender.Texture = texture;
				character.BatchRender.DiffuseColor = tint;
				character.BatchRender.DrawIndexedListTriangles(vertices, 0, 4, indices, 0, 2);
			}
		}

        public void DebugRender(DrawHelper drawer)
        {
            // Draws a yellow line from this part to its parent, making the bone chain visible.
            drawer.DrawLine(Pos, parent.Pos, Color.Yellow);

            foreach (CharacterTentacle tentacle in tentacles)
            {
                tentacle.DebugRender(drawer);
            }
        }

        /// <summary>
        /// Falls back to the default texture when the requested slot is empty; asking for Die with
        /// no die texture file keeps the default.
        /// </summary>
        public void SetCurrentAnimation(TextureAnimationType animation)
        {
            Texture2D texture = animationTextures[(int)animation];
            if (texture == null)
                texture = defaultTexture;
            this.texture = texture;
        }

        private void UpdateAndApplyAnimation(float deltaTime)
        {
            animation.Update(deltaTime);

            // The animation matrix is multiplied on the left, so it acts in the part's local space
            // before the world placement.
            transform = animation.AnimTransform * transform;

            CharacterPartFinOscilation finAnimation = animation as CharacterPartFinOscilation;
            if (finAnimation != null)
            {
                // Fin vertex positions are copied every frame, so the fin animation must expose at
                // least as many vertices as this mesh has.
                for (int i = 0; i < vertices.Length; i++)
                {
                    vertices[i].Position = finAnimation.Vertices[i];
                }
            }
        }

        /// <summary>
        /// Pulls the part toward its rigid placement, then limits the distance from the parent to
        /// the offset length ± maxDistanceOffset. It also limits the signed angle from the rigid
        /// direction to ±maxAngleOffset.
        /// </summary>
        protected void UpdateAnimatedHierarchy(float deltaTime)
        {
            Matrix localTransWorld = localTransform * parent.Transform;
            Vector3 fromPosToParentPos = localTransWorld.Translation - Pos;
            // With springK 5 and deltaTime 0.02, the step closes 10% of the gap to the rigid
            // position.
            Vector3 desiredPos = Pos + springK * fromPosToParentPos * deltaTime;
            Vector3 fromDesiredPosToChild = desiredPos - parent.Pos;
            Vector3 fromDesiredPosToChildNormal = Vector3.Normalize(fromDesiredPosToChild);
            
            //handle position offset
            float distance = fromDesiredPosToChild.Length();
            float baseDistance = localTransform.Translation.Length();

            // With an offset of length 10 and maxDistanceOffset 2, the distance is kept within 8
            // to 12.
            distance = MathHelper.Clamp(distance, baseDistance - maxDistanceOffset, baseDistance + maxDistanceOffset);

            //handle angle offset

            Vector3 perfectAngleForward = localTransWorld.Translation - parent.Pos;
            perfectAngleForward.Normalize();

            float cosAngle = Vector3.Dot(perfectAngleForward, fromDesiredPosToChildNormal);
            float sinAngle = Vector3.Cross(perfectAngleForward, fromDesiredPosToChildNormal).Z;
            // Signed angle in the XY plane between the rigid direction and the desired direction,
            // from the Z of the cross product and the dot product.
            float angle = (float)Math.Atan2(sinAngle, cosAngle);

            if (angle < -maxAngleOffset || angle > maxAngleOffset)
            {
                angle = MathHelper.Clamp(angle, -maxAngleOffset, maxAngleOffset);
                Matrix angleOffset = Matrix.CreateRotationZ(angle);
                // An out-of-range direction is replaced by the rigid direction rotated by the
                // clamped angle, so the limit is measured from the rigid pose.
                fromDesiredPosToChildNormal = Vector3.TransformNormal(perfectAngleForward, angleOffset);
            }

            desiredPos = parent.Pos + distance * fromDesiredPosToChildNormal;
            // Only the rotation of the rigid placement survives, because the translation is
            // replaced with desiredPos below.
            transform = localTransWorld;

            if (animateOrientation)
            {
                // The rotation uses the angle after any clamping, so the part turns with the same
                // bend as its offset direction.
                Matrix rot = Matrix.CreateRotationZ(angle);
                transform = rot * localTransWorld;
            }

            transform.Translation = desiredPos;
        }

        public void UpdateTint()
        {
            // Parts with their own tint are left unchanged; for the others the character tint is
            // copied into the part and pushed to every tentacle.
            if (useCharacterTint)
            {
                this.tint = character.Tint;
                foreach (CharacterTentacle t in tentacles)
                {
                    t.TintColor = tint;
                }
            }
        }

    }
}
