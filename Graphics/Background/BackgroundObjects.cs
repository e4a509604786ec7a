/*
 * Animates two kinds of background decoration. A BackgroundFish is one member of a bank. Each
 * Update turns its heading toward a target set by SetBankTarget, caps the turning rate, and speeds
 * followers up or slows them down to keep pace with the lead fish. GenerateFishVertices then
 * writes a six-vertex ribbon whose middle pair flexes over a looping swim timer. A BackgroundAlgae
 * builds a chain of AlgaeBone transforms from a fixed side and moves a target point under a
 * periodic force inside a rectangle around its rest position; each frame it rotates the bones so
 * the tip reaches toward that target and rebuilds a textured strip from the bones' world
 * transforms. The bone and vertex arrays are created by the constructor or UpdateDesc, and Update,
 * Render and DebugRender read them.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Shared.Graphics;
using Shared.Utils;
using Shared.ResourceManagement;

using EcoFishSetupInfo;

namespace Graphics.Background
{
    /// <summary>
    /// One fish in a bank. Its position, heading and target are in world space, while localPos is
    /// its fixed offset within the formation; a near-zero localPos skips the catch-up speed scaling
    /// in Update.
    /// </summary>
    public class BackgroundFish
    {
        /// <summary>
        /// Speed change per unit of distance difference to the lead fish. A follower's factor is 1
        /// + 0.05 · distDif before clamping to [MinSpeedFactor, MaxSpeedFactor].
        /// </summary>
        public const float MaxSpeedDistFactor = 0.05f;
        public const float MinSpeedFactor = 0.75f;
        public const float MaxSpeedFactor = 1.25f;

        public const float MaxInfluenceRadius = 5f;
        public const float MaxInfluenceForce = 1000f;   // kind of arbitrary

        /// <summary>
        /// Pitch rate is scaled down from the bank's angular velocity: the Y component of dir may
        /// change by at most 0.25 · FishBankMaxAngularVelocity / (π/2) per second.
        /// </summary>
        public const float UpwardsAngularVelFactor = 0.25f;

        private BackgroundFishBank bank;

        private Vector3 localPos;
        public Vector3 LocalPos { get { return localPos; } }

        private Vector3 pos;
        public virtual Vector3 Pos { get { return pos; } }

        public virtual float InfluenceRadius { get { return MaxInfluenceRadius; } }
        public virtual float MaxForce { get { return MaxInfluenceForce; } }

        private Vector3 dir;
        public Vector3 Dir { get { return dir; } }
        /// <summary>
        /// Rotates dir a quarter turn about the Y axis and keeps its Y. For dir (1,0,0) this gives
        /// (0,0,1), and Up = Cross(Forward, dir) is then (0,1,0).
        /// </summary>
        public Vector3 Forward { get { return new Vector3(-dir.Z, dir.Y, dir.X); } }
        public Vector3 Up { get { return Vector3.Cross(Forward, dir); } }

        private Vector3 target;
        public Vector3 Target
        {
            get { return target; }
            set { target = value; }
        }
        protected float MaxAngularVel { get { return bank.MaxAngularVel; } }
        protected float Speed { get { return bank.MaxFishSpeed; } }

        /// <summary>
        /// Position within the swim animation loop, in [0, FishBankSwimmingLoopDuration]; Reset
        /// starts it at a random phase, so fish of one bank don't flex in step.
        /// </summary>
        float swimTime;

        public BackgroundFish(BackgroundFishBank bank, Vector3 center, Vector3 localPos, Vector3 dir)
        {
            this.bank = bank;
            this.localPos = localPos;
            Reset(center, dir);
        }

        /// <summary>
        /// A near-zero dir is replaced by (1,1,0), normalizing to about (0.707, 0.707, 0), so dir
        /// is never zero. The slot offset is then laid out along dir, Up and Forward. Up and
        /// Forward read this.dir before it is assigned, so they use the heading held before this
        /// call.
        /// </summary>
        public void Reset(Vector3 center, Vector3 dir)
        {
            if (dir.LengthSquared() < 0.0001f)
                dir = new Vector3(1f, 1f, 0f);
            dir.Normalize();
            pos = center + localPos.X * dir + localPos.Y * Up + localPos.Z * Forward;

            this.dir = dir;
            this.swimTime = (float)bank.Rand.NextDouble() * bank.Desc.FishBankSwimmingLoopDuration;
        }

        public void Reset(Vector3 center, Vector3 localPos, Vector3 dir)
        {
            this.localPos = localPos;
            Reset(center, dir);
        }

        /// <summary>
        /// Drops the bank reference. Update, Reset, GenerateFishVertices and DebugRender all read
        /// bank, so none of them may run on this fish afterwards.
        /// </summary>
        public void UnloadResources()
        {
            bank = null;
        }

        public void Update(float deltaTime)
        {
            swimTime += deltaTime;
            // One subtraction keeps swimTime in range only while deltaTime is no longer than one
            // loop.
            if (swimTime > bank.Desc.FishBankSwimmingLoopDuration)
                swimTime -= bank.Desc.FishBankSwimmingLoopDuration;

            Vector3 dirToTarget = this.target - this.pos;   // NOTE: dir, dirTo and target is all in world space...
            float dist = dirToTarget.Length();
            // When the fish sits on its target, dirToTarget is left near zero rather than divided
            // by a tiny length.
            if (dist > 0.0001f)
                dirToTarget = dirToTarget / dist;

            float angle = MathUtils.ToAngle(new Vector2(this.dir.X, this.dir.Z));
            float targetAngle = MathUtils.ToAngle(new Vector2(dirToTarget.X, dirToTarget.Z));

            // The XZ angle difference from MathUtils.AngleDist is clamped below to ±deltaTime ·
            // MaxAngularVel. For example, 2 rad/s at deltaTime 0.016 allows a turn of 0.032 rad
            // this frame.
            float angleDif = MathUtils.AngleDist(targetAngle, angle);

            // what's the maximum angle i can at most turn this frame?
            float maxAngle = deltaTime * MaxAngularVel;

            // if we use the default angle difference - is that OK?
            angleDif = MathHelper.Clamp(angleDif, -maxAngle, maxAngle);

            // update our direction upwards
            float newDirY = UpdateDirUpwards(deltaTime, dirToTarget);

            angle += angleDif;

            Vector2 headingXZ = MathUtils.ToVector(angle);
            // Combines the unit-length XZ heading with the separately limited Y, then
            // renormalizes, so a large Y shortens the horizontal part of dir.
            dir = new Vector3(headingXZ.X, newDirY, headingXZ.Y);
            dir.Normalize();

            float speed = Speed;

            // Each follower compares its own distance to the target with the lead fish's distance.
            // Distance 10 against a lead distance of 4 gives 1 + 6 · 0.05 = 1.3, clamped to 1.25.
            // Distance 2 against 4 gives 0.9.
            if (localPos.LengthSquared() > 0.00001f)   // for the non-lead fishes
            {
                float leadDist = bank.GetLeadFishDistToTarget();  // how far away is the lead fish from the targetPos?
                float distDif = dist - leadDist;    //> 0: i'm further away - go faster; < 0: i'm closer - go slower
                float speedFactor = 1 + distDif * MaxSpeedDistFactor;   // speed change
                speedFactor = MathHelper.Clamp(speedFactor, MinSpeedFactor, MaxSpeedFactor);
                speed = speedFactor * Speed;
            }
            
            this.pos += this.dir * speed * deltaTime;
        }

        /// <summary>
        /// Returns the next Y of dir. It snaps to the target's Y once within 0.001; otherwise it
        /// moves toward it by at most yMaxAngle. A FishBankMaxAngularVelocity of π gives 0.25 · 2 =
        /// 0.5 per second, which is 0.008 at deltaTime 0.016.
        /// </summary>
        private float UpdateDirUpwards(float deltaTime, Vector3 dirToTarget)
        {
            if (Math.Abs(this.dir.Y - dirToTarget.Y) < 0.001f)
            {
                return dirToTarget.Y;
            }

            float yMaxAngularVel = UpwardsAngularVelFactor * (bank.Desc.FishBankMaxAngularVelocity / MathHelper.PiOver2); // express in percent of pi/2 - which is the max for the y dir

            float yMaxAngle = yMaxAngularVel * deltaTime;
            
            float difY = dirToTarget.Y - this.dir.Y;
            difY = MathHelper.Clamp(difY, -yMaxAngle, yMaxAngle);

            float newDirY = this.dir.Y + difY;

            return newDirY;
        }

        /// <summary>
        /// Writes three vertex pairs from offset: tail end, middle and head, each pair split by
        /// ±half the height along Up, with u = 0, 0.5 and 1. It writes nothing if fewer than six
        /// slots remain. Only Position and TextureCoordinate are set, and Z comes from bank.Z.
        /// </summary>
        public void GenerateFishVertices(VertexPositionColorTexture[] vertices, int offset)
        {
            if (vertices.Length < (offset + 6))
                return;

            Vector2 size = bank.FishSize;

            // swimming function - fish folding its tail
            float t = swimTime / bank.Desc.FishBankSwimmingLoopDuration;    // where we are in the loop in [0, 1]
            // 4(t² − t) is 0 at both ends of the loop and −1 at t = 0.5, so the middle pair shifts
            // along Forward by up to 0.3 · size.X and back; size.X 20 gives −6 at mid-loop.
            float fibFunc = 4 * (t*t - t);   // [-1, 0] function
            float offsetFunc = 0.3f * size.X * fibFunc;

            Vector3 pos = new Vector3(this.pos.X, this.pos.Y, bank.Z);
            Vector3 dir = this.dir;
            Vector3 up = this.Up;
            // Forward · dir equals dir.Y², so the two are not perpendicular once dir has a Y
            // component, and their cross product must be normalized.
            up.Normalize();
            Vector3 forward = this.Forward;
            
            vertices[offset + 0].Position = pos - 0.5f * size.X * dir - 0.5f * size.Y * up;
            vertices[offset + 1].Position = pos - 0.5f * size.X * dir + 0.5f * size.Y * up;

            vertices[offset + 2].Position = pos + offsetFunc * forward - 0.5f * size.Y * up;
            vertices[offset + 3].Position = pos + offsetFunc * forward + 0.5f * size.Y * up;

            vertices[offset + 4].Position = pos + 0.5f * size.X * dir - 0.5f * size.Y * up;
            vertices[offset + 5].Position = pos + 0.5f * size.X * dir + 0.5f * size.Y * up;

            vertices[offset + 0].TextureCoordinate = new Vector2(0f, 0f);
            vertices[offset + 1].TextureCoordinate = new Vector2(0f, 1f);

            vertices[offset + 2].TextureCoordinate = new Vector2(0.5f, 0f);
            vertices[offset + 3].TextureCoordinate = new Vector2(0.5f, 1f);

            vertices[offset + 4].TextureCoordinate = new Vector2(1f, 0f);
            vertices[offset + 5].TextureCoordinate = new Vector2(1f, 1f);
        }

        public void DebugRender(DrawHelper drawer)
        {
            // Draws a line from the fish to its target, both flattened to the bank's depth.
            Vector3 pos = new Vector3(this.pos.X, this.pos.Y, bank.Z);
            Vector3 target = new Vector3(this.target.X, this.target.Y, bank.Z);
            drawer.DrawLine(pos, target, Color.Brown);
        }

        /// <summary>
        /// Target = bank target plus the formation offset along bankDir, a left axis rotated a
        /// quarter turn in the XY plane, and their cross product. up is computed before left.Y is
        /// made non-negative, so the flip affects only the localPos.Y term. For bankDir (−1,0,0),
        /// up is (0,0,1) and left becomes (0,1,0).
        /// </summary>
        public void SetBankTarget(Vector3 bankTargetPos, Vector3 bankDir)
        {
            Vector3 left = new Vector3(-bankDir.Y, bankDir.X, bankDir.Z);
            Vector3 up = Vector3.Cross(bankDir, left);

            if (left.Y < 0)
                left.Y = -left.Y;

            target = bankTargetPos + localPos.X * bankDir + localPos.Y * left + localPos.Z * up;
        }
    }

    /// <summary>
    /// One joint of an algae chain. pos is the offset from the parent, or the world position for
    /// the root. The local matrix is a Z rotation by Angle followed by that offset, so changing a
    /// bone's angle swings every descendant around it.
    /// </summary>
    public class AlgaeBone : IBone
    {
        private AlgaeBone parent;
        public AlgaeBone Parent { get { return parent; } }

        private Matrix transform;

        private Vector2 pos;
        public Vector2 LocalPos { get { return pos; } }

        private Vector2 origDir;
        public Vector2 OrigDir { get { return origDir; } }

        private float origDist;
        public float OrigDist { get { return origDist; } }

        private float angle;
        public float Angle
        {
            get { return angle; }
            // Rebuilds the local matrix on each set. Only the root carries depth z in its
            // translation; child matrices are multiplied onto the root's and would otherwise add z
            // again.
            set
            {
                if (parent != null)
                {
                    angle = value;
                    transform = Matrix.CreateRotationZ(angle);
                    transform.Translation = new Vector3(pos.X, pos.Y, 0);
                }
                else
                {
                    angle = value;
                    transform = Matrix.CreateRotationZ(angle);
                    transform.Translation = new Vector3(pos.X, pos.Y, z);
                }
            }
        }
        
        private float maxAngleOffset;

        private float z;

        public Vector2 WorldPos { get { Vector3 worldTranslation = Transform.Translation; return new Vector2(worldTranslation.X, worldTranslation.Y); } }
        public Matrix LocalTransform { get { return transform; } }
        /// <summary>
        /// Multiplies local by the parent's world matrix, child first in XNA's row-vector order.
        /// Each read walks up to the root, so reading it for every bone of an n-bone chain costs on
        /// the order of n² products.
        /// </summary>
        public Matrix Transform { get { if (parent == null) return transform; else return transform * parent.Transform; } }
        public Vector3 Pos { get { Vector2 worldPos = WorldPos; return new Vector3(worldPos.X, worldPos.Y, z); } }
        public Vector3 Vel { get { return Vector3.Zero; } }

        /// <summary>
        /// worldPos becomes an offset from the parent's current world position. origDir and
        /// origDist keep that rest offset's direction and length, and with angle 0 the first
        /// transform is a pure translation.
        /// </summary>
        public AlgaeBone(AlgaeBone parent, Vector2 worldPos, float maxAngleOffset, float z)
        {
            this.parent = parent;

            if (parent == null)
                pos = worldPos;
            else
                pos = worldPos - parent.WorldPos;

            origDir = pos;
            origDist = pos.Length();
            origDir.Normalize();
            angle = 0;

            this.maxAngleOffset = maxAngleOffset;
            this.z = z;

            if (parent != null)
                transform = Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, 0));
            else
                transform = Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, z));
        }
    }

    /// <summary>
    /// Algae sprite drawn as a strip of quads along a bone chain, whose tip is pulled toward a
    /// target swaying around the tip's rest position.
    /// </summary>
    public class BackgroundAlgae : BackgroundElemBase
    {
        public const float MaxAngleAllowed = (float)Math.PI / 2f;
        
        protected VertexPositionColorTexture[] vertices;
        protected short[] indices;
        
        protected AlgaeBone[] bones;

        /// <summary>
        /// target is the point the tip chases. origTarget is its rest position, and UpdateTarget
        /// keeps target within AlgaeMaxTargetMovementMargin of it on each axis.
        /// </summary>
        protected Vector2 target;
        protected Vector2 origTarget;

        protected Vector2 targetVel;

        /// <summary>
        /// Phase within AlgaeSinForcePeriod, started at AlgaeSinForceOffset.
        /// </summary>
        protected float time;
        protected float sinForcePeriod;

        public override LevelBackgroundElementType Type { get { return LevelBackgroundElementType.Algae; } }

        public BackgroundAlgae(LevelBackground background, LevelBackgroundElementDesc desc)
            : base(background, desc)
        {
            CreateBones();
            CreateVertices();
        }

        public override void UnloadContent()
        {
            bones = null;
            indices = null;
            vertices = null;
            base.UnloadContent();
        }

        /// <summary>
        /// Bones are solved first because UpdateVertices reads their world transforms.
        /// </summary>
        public override void Update(float dt)
        {
            UpdateBones(dt);
            UpdateVertices();
        }

        /// <summary>
        /// Vertices are already in world space, hence the identity World. The contaminated flag
        /// picks the polluted batch with its own mask, texture and alpha.
        /// </summary>
        public override void Render(float dt, bool contaminated)
        {
            MegaTextureBatch batch = null;

            if (!contaminated)
            {
                batch = background.Batch;
                batch.World = Matrix.Identity;
                batch.DiffuseColor = MaskNormal;
                batch.Texture = textureNormal;
                batch.Alpha = Desc.AlphaNormal;
            }
            else
            {
                batch = background.PollutedBatch;
                batch.World = Matrix.Identity;
                batch.DiffuseColor = MaskContaminated;
                batch.Texture = textureContaminated;
                batch.Alpha = Desc.AlphaContaminated;
            }
            
            // Three indices per triangle, so n bones draw 2(n − 1) triangles.
            batch.DrawIndexedListTriangles(vertices, 0, vertices.Length, indices, 0, indices.Length / 3);
        }
   
        public override void DebugRender(DrawHelper drawer)
        {
            // start from the bottom
            Vector3 prev = new Vector3(bones[0].WorldPos.X, bones[0].WorldPos.Y, Z);
            drawer.DrawCircle(prev, Vector3.UnitZ, 6, 8, Color.Red);

            for (int i = 1; i < bones.Length; i++)
            {
                Vector3 cur = new Vector3(bones[i].WorldPos.X, bones[i].WorldPos.Y, Z);
                drawer.DrawLine(prev, cur, Color.Red);
                drawer.DrawCircle(cur, Vector3.UnitZ, 6, 8, Color.Red);
                prev = cur;
            }

            Vector3 lastTarget = new Vector3(target.X, target.Y, Z);
            drawer.DrawCircle(lastTarget, Vector3.UnitZ, 8, 4, Color.Magenta);

            drawer.DrawLine(prev, lastTarget, Color.Magenta);
        }

        /// <summary>
        /// Ignores descriptors of another element type. Rebuilding the bones resets the target, its
        /// velocity and the sine phase, so sway restarts from rest.
        /// </summary>
        public override void UpdateDesc(LevelBackgroundElementDesc desc)
        {
            if (desc.ElementType != Type)
                return;

            base.UpdateDesc(desc);

            CreateBones();
            CreateVertices();
        }

        // create bones
        protected virtual void CreateBones()
        {
            // At least two bones, so the spacing never divides by zero. totalDist 100 with 5 bones
            // places them 25 apart.
            int numBones = Math.Max(2, desc.AlgaeNumBones);
            bones = new AlgaeBone[numBones];

            Vector2 dir, pos;
            float totalDist;
            InitialDirAndPos(desc.AlgaeFixedPart, out dir, out pos, out totalDist);
            float dist = totalDist / (numBones - 1);
            bones[0] = new AlgaeBone(null, pos, MaxAngleAllowed, Z);
            for (int i = 1; i < numBones; i++)
            {
                pos = pos + dir * dist;
                bones[i] = new AlgaeBone(bones[i - 1], pos, MaxAngleAllowed, Z);
            }

            // The tip's rest world position becomes both the current and the rest target, with
            // zero velocity.
            target = bones[bones.Length - 1].WorldPos;
            targetVel = Vector2.Zero;
            origTarget = target;

            time = this.Desc.AlgaeSinForceOffset;
        }

        // create vertices
        protected virtual void CreateVertices()
        {
            if (bones.Length < 2)
                return;
            
            // Two vertices per bone and six indices per gap between bones: 3 bones give 6 vertices
            // and 12 indices.
            vertices = new VertexPositionColorTexture[2 * bones.Length];
            indices = new short[6 * (bones.Length - 1)];

            Vector2 dir, pos;
            float totalDist;
            InitialDirAndPos(desc.AlgaeFixedPart, out dir, out pos, out totalDist);
            Vector3 normal = new Vector3(dir.X, dir.Y, 0f);
            // widthDir is dir turned a quarter turn in the XY plane; each bone gets a vertex at
            // ±half desc.Size.X along it.
            Vector3 widthDir = new Vector3(dir.Y, -dir.X, 0f);
            // Texture coordinates stay 0.005 inside each edge. MirrorX or MirrorY swap which end
            // of u or v each side receives.
            float uMax = desc.MirrorX ? (1f - 0.005f) : 0.005f;
            float uMin = desc.MirrorX ? 0.005f : (1f - 0.005f);
            float vMax = desc.MirrorY ? (1f - 0.005f) : 0.005f;
            float vMin = desc.MirrorY ? 0.005f : (1f - 0.005f);

            vertices[0] = new VertexPositionColorTexture(bones[0].Pos - 0.5f * desc.Size.X * widthDir, Color.White, new Vector2(uMax, vMin));
            vertices[1] = new VertexPositionColorTexture(bones[0].Pos + 0.5f * desc.Size.X * widthDir, Color.White, new Vector2(uMin, vMin));

            for (int i = 1; i < bones.Length; i++)
            {
                // v runs linearly from vMin at the root to vMax at the tip; 3 bones without
                // MirrorY give 0.995, 0.5 and 0.005.
                float a = (float)i / (float)(bones.Length - 1);
                float v = (1f - a) * vMin + a * vMax;

                vertices[2 * i + 0] = new VertexPositionColorTexture(bones[i].Pos - 0.5f * desc.Size.X * widthDir, Color.White, new Vector2(uMax, v));
                vertices[2 * i + 1] = new VertexPositionColorTexture(bones[i].Pos + 0.5f * desc.Size.X * widthDir, Color.White, new Vector2(uMin, v));
            }

            // Triangle (i−2, i−1, i) for each vertex from the third on turns consecutive pairs
            // into quads. That gives vertices.Length − 2 triangles, filling the index array
            // exactly.
            for (int i = 2; i < vertices.Length; i++)
            {
                int offset = (i - 2) * 3;
                indices[offset + 0] = (short)(i - 2);
                indices[offset + 1] = (short)(i - 1);
                indices[offset + 2] = (short)(i - 0);
            }
        }

        /// <summary>
        /// Returns the chain's start, the unit direction it grows in and its length for the fixed
        /// side. The start is offset from desc.Pos by half of desc.Size.Y. Any other value gives
        /// zero length, so every bone sits at desc.Pos.
        /// </summary>
        protected void InitialDirAndPos(LevelBackgroundAlgaeFixedPart fixedPart, out Vector2 dir, out Vector2 pos, out float totalDist)
        {
            switch (fixedPart)
            {
                case LevelBackgroundAlgaeFixedPart.Top:
                    pos = desc.Pos - new Vector2(0f, 0.5f * desc.Size.Y);
                    dir = new Vector2(0f, -1f);
                    totalDist = desc.Size.Y;
                    break;
                case LevelBackgroundAlgaeFixedPart.Left:
                    pos = desc.Pos - new Vector2(0.5f * desc.Size.Y, 0f);
                    dir = new Vector2(1f, 0f);
                    totalDist = desc.Size.X;
                    break;
                case LevelBackgroundAlgaeFixedPart.Bottom:
                    pos = desc.Pos + new Vector2(0f, 0.5f * desc.Size.Y);
                    dir = new Vector2(0f, 1f);
                    totalDist = desc.Size.Y;
                    break;
                case LevelBackgroundAlgaeFixedPart.Right:
                    pos = desc.Pos + new Vector2(0.5f * desc.Size.Y, 0f);
                    dir = new Vector2(-1f, 0f);
                    totalDist = desc.Size.X;
                    break;
                default:
                    dir = new Vector2(0f, 1f);
                    pos = desc.Pos;
                    totalDist = 0f;
                    break;
            }
        }

        /// <summary>
        /// One cyclic-coordinate-descent pass from the bone before the tip back to the root. Each
        /// bone is rotated by the angle between its direction to the tip and its direction to the
        /// target. tipPos is re-read per bone because every rotation moves the tip. The tip bone
        /// itself is never rotated.
        /// </summary>
        protected void UpdateBones(float dt)
        {
            UpdateTarget(dt);

            for (int i = bones.Length-2; i >= 0; i--)
            {
                Vector2 tipPos = bones[bones.Length-1].WorldPos;
                Vector2 bonePos = bones[i].WorldPos;

                float realDirAngle = 0;
                float guessedDirAngle = 0;

                Vector2 realDir = target - bonePos;
                // Directions shorter than 0.01 keep angle 0 instead of normalizing a near-zero
                // vector.
                if (realDir.LengthSquared() > 0.0001f)
                {
                    realDir.Normalize();
                    realDirAngle = (float)Math.Atan2(realDir.Y, realDir.X);
                }
                Vector2 guessedDir = tipPos - bonePos;
                if (guessedDir.LengthSquared() > 0.0001f)
                {
                    guessedDir.Normalize();
                    guessedDirAngle = (float)Math.Atan2(guessedDir.Y, guessedDir.X);
                }

                // The Atan2 difference lies in (−2π, 2π) and is not wrapped; the rotation it adds
                // is the same either way.
                float difAngle = realDirAngle - guessedDirAngle;

                bones[i].Angle = bones[i].Angle + difAngle;
            }
        }

        /// <summary>
        /// Velocity is integrated before position, and time wraps modulo the period, so theta stays
        /// in [0, 2π).
        /// </summary>
        protected void UpdateTarget(float dt)
        {
            time = (time + dt) % desc.AlgaeSinForcePeriod;

            float theta = time * (MathHelper.TwoPi / desc.AlgaeSinForcePeriod);
            float sinVal = (float)Math.Sin(theta);  // between [-1, 1]

            // this is now between [0, 1]
            float sinVal01 = (sinVal + 1f) / 2f;

            // The force is the negative vector at sin −1, the positive vector at +1, and their
            // average at 0.
            Vector2 sinForce = (1f - sinVal01) * desc.AlgaeMaxNegativeSinForce + sinVal01 * desc.AlgaeMaxPositiveSinForce;

            targetVel += sinForce * dt;
            target += targetVel * dt;

            // Each axis is clamped to the margin around origTarget. Velocity is reversed and
            // scaled by AlgaeTargetReboundFactor only while it still points outward. Margin 10,
            // offset 12, velocity 5 and factor 0.5 leave offset 10 and velocity −2.5.
            if (target.X - origTarget.X > desc.AlgaeMaxTargetMovementMargin.X)
            {
                target.X = origTarget.X + desc.AlgaeMaxTargetMovementMargin.X;
                
                if (targetVel.X > 0f)
                    targetVel.X = desc.AlgaeTargetReboundFactor * -targetVel.X;
            }
            else if (target.X - origTarget.X < -desc.AlgaeMaxTargetMovementMargin.X)
            {
                target.X = origTarget.X - desc.AlgaeMaxTargetMovementMargin.X;

                if (targetVel.X < 0f)
                    targetVel.X = desc.AlgaeTargetReboundFactor * -targetVel.X;
            }
            
            if (target.Y - origTarget.Y > desc.AlgaeMaxTargetMovementMargin.Y)
            {
                target.Y = origTarget.Y + desc.AlgaeMaxTargetMovementMargin.Y;

                if (targetVel.Y > 0f)
                    targetVel.Y = desc.AlgaeTargetReboundFactor * -targetVel.Y;
            }
            else if (target.Y - origTarget.Y < -desc.AlgaeMaxTargetMovementMargin.Y)
            {
                target.Y = origTarget.Y - desc.AlgaeMaxTargetMovementMargin.Y;

                if (targetVel.Y < 0f)
                    targetVel.Y = desc.AlgaeTargetReboundFactor * -targetVel.Y;
            }
        }

        /// <summary>
        /// Same layout and UVs as CreateVertices, but each bone's width direction is the X axis of
        /// its world transform, so the strip bends with the chain. It overwrites arrays that
        /// CreateVertices sized for the current bone count.
        /// </summary>
        protected void UpdateVertices()
        {
            float uMax = desc.MirrorX ? (1f - 0.005f) : 0.005f;
            float uMin = desc.MirrorX ? 0.005f : (1f - 0.005f);
            float vMax = desc.MirrorY ? (1f - 0.005f) : 0.005f;
            float vMin = desc.MirrorY ? 0.005f : (1f - 0.005f);

            Vector3 widthDir = bones[0].Transform.Right;
            vertices[0] = new VertexPositionColorTexture(bones[0].Pos - 0.5f * desc.Size.X * widthDir, Color.White, new Vector2(uMax, vMin));
            vertices[1] = new VertexPositionColorTexture(bones[0].Pos + 0.5f * desc.Size.X * widthDir, Color.White, new Vector2(uMin, vMin));

            for (int i = 1; i < bones.Length; i++)
            {
                float a = (float)i / (float)(bones.Length - 1);
                float v = (1f - a) * vMin + a * vMax;

                widthDir = bones[i].Transform.Right;
                vertices[2 * i + 0] = new VertexPositionColorTexture(bones[i].Pos - 0.5f * desc.Size.X * widthDir, Color.White, new Vector2(uMax, v));
                vertices[2 * i + 1] = new VertexPositionColorTexture(bones[i].Pos + 0.5f * desc.Size.X * widthDir, Color.White, new Vector2(uMin, v));
            }
        }
    }
}
