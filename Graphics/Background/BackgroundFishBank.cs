using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EcoFishSetupInfo;
using Shared.Particles;
using Shared.Graphics;
using Shared.ResourceManagement;
using Shared.Utils;

namespace Graphics.Background {
    public class BackgroundFishBank : BackgroundElemBase {
        public const int NumVerticesPerFish = 6;
        public const int NumTrianglesPerFish = 4;

        private float distBetweenFishes = 10.0f;

        // This is the % of the range that an extreme point should have (based on the player)
        public const float MaxYDiffFactor = 0.25f;

        private Vector3 pos;
        private Vector3 dir;

        // the fishes of the bank (the first one leads)
        private BackgroundFish[] fishes;

        // VBs 
        private VertexPositionColorTexture[] vertices;
        private short[] indices;

        // Rendering 
        private BasicEffect effect;
        private Texture2D texture;

        // relates to what one fish will know about
        protected Vector3 target;
        protected Vector3 attractionPoint;

        protected float timeSinceLastRecalc;

        protected Random rand = new Random();

        public override LevelBackgroundElementType Type {
            get { return LevelBackgroundElementType.FishBank; }
        }

        public Vector2 FishSize {
            get { return desc.Size; }
        }

        public float DistToTargetToRecalc {
            get { return desc.FishBankDistToTargetToRecalc; }
        }

        public float DistToTargetToRecalcSq {
            get { return desc.FishBankDistToTargetToRecalc * desc.FishBankDistToTargetToRecalc; }
        }

        public float MaxAngularVel {
            get { return desc.FishBankMaxAngularVelocity; }
        }

        public float MinAngleOffset {
            get { return desc.FishBankMinAngleOffset; }
        }

        public float MaxAngleOffset {
            get { return desc.FishBankMaxAngleOffset; }
        }

        public float FreeWanderingPlayerDistance {
            get { return desc.FishBankFreeWanderingPlayerDistance; }
        }

        public float NextTargetDistance {
            get { return desc.FishBankNewTargetDistance; }
        }

        public float MaxFishSpeed {
            get { return desc.FishBankMaxSpeed; }
        }

        public Random Rand {
            get { return rand; }
        }

        public BackgroundFishBank(LevelBackground background, LevelBackgroundElementDesc desc)
            : base(background, desc) {

            float dirX = 2.0f * (float)rand.NextDouble() - 1.0f;
            float dirZ = 2.0f * (float)rand.NextDouble() - 1.0f;
            // This local shadows the field; Reset stores it into the field.
            Vector3 dir = new Vector3(dirX, 0, dirZ);
            dir.Normalize();

            // update data
            this.attractionPoint = new Vector3(desc.Pos.X, desc.Pos.Y, desc.Z);

            // reset fish stuff
            Reset(attractionPoint, dir);
        }

        protected void CreateFishes(Vector3 pos, Vector3 dir) {
            distBetweenFishes = desc.FishBankDistBetweenFishes;
            fishes = new BackgroundFish[desc.FishBankNumFishes];

            for (int i = 0; i < fishes.Length; ++i) {
                fishes[i] = new BackgroundFish(this, pos, Vector3.Zero, dir);
            }

            // Vertices
            vertices = new VertexPositionColorTexture[NumVerticesPerFish * fishes.Length];
            for (int i = 0; i < vertices.Length; ++i) {
                vertices[i] = new VertexPositionColorTexture();
                vertices[i].Color = Color.White;
            }

            // Indices
            int numTriangles = NumTrianglesPerFish * fishes.Length;
            indices = new short[3 * numTriangles];
            for (int i = 0; i < fishes.Length; ++i) {
                int index;
                for (int j = 0; j < NumTrianglesPerFish; ++j) {
                    // Triangle j of a fish uses vertices j, j+1 and j+2, so 6 vertices give the 4
                    // triangles of a strip laid out as a list. Indices are shorts, so 6 * fish
                    // count must stay within 32767 (at most 5461 fishes).
                    index = 3 * NumTrianglesPerFish * i + 3 * j;
                    // With fish i = 1, triangle 0 uses vertices 6, 7 and 8, and triangle 3 uses 9,
                    // 10 and 11.
                    indices[index + 0] = (short)(NumVerticesPerFish * i + j + 0);
                    indices[index + 1] = (short)(NumVerticesPerFish * i + j + 1);
                    indices[index + 2] = (short)(NumVerticesPerFish * i + j + 2);
                }
            }
        }

        public override void UnloadContent() {
            if (effect != null)
                effect.Dispose();
            effect = null;

            // After unloading, Update, Render and DebugRender would dereference a null fish array
            // until Reset runs again.
            fishes = null;
            vertices = null;
            indices = null;
            texture = null;

            base.UnloadContent();
        }

        // Update is gonna call everybody's update
        public override void Update(float deltaTime) {  // background pos is updated every frame
            timeSinceLastRecalc += deltaTime;
            Vector3 distTarget = target - pos;
            float lengthSq = distTarget.LengthSquared();

            // A new target is picked when the leader gets close to it, or after a forced timeout
            // so a bank that never reaches its target doesn't keep swimming the same way.
            if (lengthSq < DistToTargetToRecalcSq || timeSinceLastRecalc > desc.FishBankTimeToForceTargetRecalc) {
                RecalcTargetForFishes();
            }

            // update the fish
            foreach (BackgroundFish fish in fishes) {
                fish.Update(deltaTime);
            }
            // The bank position follows the lead fish after it moves. This is the position the
            // next distance check and target computation start from.
            pos = fishes[0].Pos;
        }

        public override void Render(float deltaTime, bool contaminated) {
            // Create fish vertices
            int i;
            // Vertices are regenerated from the fish state every frame, because the buffer only
            // holds the latest positions.
            for (i = 0; i < fishes.Length; ++i)
                fishes[i].GenerateFishVertices(vertices, NumVerticesPerFish * i);

            // Render
            MegaTextureBatch batch;

            if (!contaminated) {
                batch = background.Batch;
                batch.World = Matrix.Identity;
                batch.DiffuseColor = MaskNormal;
                batch.Texture = textureNormal;
                batch.Alpha = desc.AlphaNormal;
            }
            else {
                batch = background.PollutedBatch;
                batch.World = Matrix.Identity;
                batch.DiffuseColor = MaskContaminated;
                batch.Texture = textureContaminated;
                batch.Alpha = desc.AlphaContaminated;
            }

            int numTriangles = indices.Length / 3;
            batch.DrawIndexedListTriangles(vertices, 0, vertices.Length, indices, 0, numTriangles);
        }

        public override void UpdateDesc(LevelBackgroundElementDesc desc) {
            base.UpdateDesc(desc);

            // update data
            this.attractionPoint = new Vector3(desc.Pos.X, desc.Pos.Y, desc.Z);

            // reset fish stuff
            Reset(attractionPoint, new Vector3(1.0f, 0, 0.0f));
        }

        // Debug
        public override void DebugRender(DrawHelper drawer) {
            foreach (BackgroundFish fish in fishes) {
                fish.DebugRender(drawer);
            }
        }

        public void Reset(Vector3 pos, Vector3 dir) {
            // The fish array and buffers are rebuilt, so any description change also resizes them.
            CreateFishes(pos, dir);

            this.pos = pos;
            this.dir = dir;

            fishes[0].Reset(pos, Vector3.Zero, dir);
            // The target still holds its previous value here (zero before the first
            // recalculation); the next Update corrects it.
            fishes[0].SetBankTarget(target, dir);

            // Create them a good distance between them (not too far, not too close)
            float distanceX = 2.0f * (float)Math.Sqrt(distBetweenFishes) * distBetweenFishes;
            float distanceY = distanceX;

            // A near-zero direction would make Normalize produce NaN, so the followers fall back
            // to a fixed diagonal.
            if (dir.LengthSquared() < 0.0001f) {
                dir = new Vector3(1, 1, 0);
            }
            dir.Normalize();

            for (int i = 1; i < fishes.Length; ++i) {
                float finalX = distanceX * (2.0f * (float)rand.NextDouble() - 1.0f);
                float finalY = distanceY * (2.0f * (float)rand.NextDouble() - 1.0f);
                fishes[i].Reset(pos, new Vector3(finalX, finalY, 0), dir);
                fishes[i].SetBankTarget(target, dir);
            }
        }

        public float GetLeadFishDistToTarget() {
            return (fishes[0].Target - fishes[0].Pos).Length();
        }

        protected void RecalcTargetForFishes() {
            // determine a vector toward the player
            RecalcTarget();

            timeSinceLastRecalc = 0.0f;

            // The direction handed to the fish points from the current position to the new target.
            dir = target - pos;
            dir.Normalize();
            foreach (BackgroundFish fish in fishes) {
                fish.SetBankTarget(target, dir);
            }
        }

        // method used to randomly move the fish target (with constraints of course)
        // uses angle so we can fastly project toward the next point (using the player)
        protected void RecalcTarget() {
            // measure actual angle on the XZ plane based on target pos
            // measure angle of player based on current fish bank pos(not the target, but the real pos)
            float angle = MathUtils.ToAngle(new Vector2(dir.X, dir.Z));
            angle = MathUtils.ClampAngleToOneLoop(angle);

            Vector3 toAttraction = attractionPoint - pos;
            float dist = toAttraction.Length();

            // pick from minInterval angles random by one between minAngle and maxAngle
            float randomDelta = MinAngleOffset + (float)rand.NextDouble() * (MaxAngleOffset - MinAngleOffset);

            // When the bank is far from the attraction point, it turns by the random amount toward
            // the side the point lies on, so it converges gradually instead of heading straight at
            // it.
            if (dist > FreeWanderingPlayerDistance) {
                // way further from the player, just aim directly at it , and add the random angle
                toAttraction.Normalize();
                float angleToPlayer = MathUtils.ToAngle(new Vector2(toAttraction.X, toAttraction.Z));
                angleToPlayer = MathUtils.ClampAngleToOneLoop(angleToPlayer);
                float angleDist = MathUtils.AngleDist(angleToPlayer, angle);
                // A zero angle distance counts as the negative side.
                float side = angleDist > 0 ? 1 : -1;

                angle += side * randomDelta;
            }
            else {
                // close to the player, just random wander him (the do player check is not necessary
                // since the aquarium is small, and with a good trigger distance the loss of control
                // wont be blatant (no small fishes too close to creature without been attacked)

                // add random
                Vector2 headingBeforeTurn = MathUtils.ToVector(angle);

                float side;
                // When close, the turn side is a coin flip.
                if (rand.Next(2) == 0)
                    side = +1.0f;
                else
                    side = -1.0f;

                angle += side * randomDelta;
                angle = MathUtils.ClampAngleToOneLoop(angle);

                // make sure they stay la/lo (so they don't swim too much to the left or top)
                // since they have aquarium borders on that regions, not gonna be a problem.
                float threshold = MathHelper.ToRadians(20.0f);
                // The heading is kept within 20 degrees of whichever horizontal direction it faced
                // before the turn (+X or -X), so the bank mostly swims sideways.
                if (headingBeforeTurn.X > 0) {
                    angle = MathHelper.Clamp(angle, -threshold, threshold);
                }
                else {
                    float absAngle = System.Math.Abs(angle);
                    float sign = angle > 0 ? 1 : -1;
                    angle = sign * MathHelper.Clamp(absAngle, MathHelper.Pi - threshold, MathHelper.Pi + threshold);
                }
            }

            // compute y (anticipation + dist to the player's y tragectory)
            float yRange = MaxYDiffFactor * desc.FishBankFreeWanderingPlayerDistance;
            float playerY = (pos.Y - attractionPoint.Y) / yRange;
            float ourY = (float)(rand.NextDouble() * 2 - 1.0f);
            float yDiff = (ourY - playerY) * MaxYDiffFactor;

            // recreate target pos
            Vector2 ang = MathUtils.ToVector(angle);
            // The vertical part is added to the old Y direction before normalising, so the tilt
            // drifts instead of being reset each time.
            Vector3 newDir = new Vector3(ang.X, dir.Y + yDiff, ang.Y);
            newDir.Normalize();

            // The target always lies NextTargetDistance away from the current position.
            target = pos + this.NextTargetDistance * newDir;
        }
    }
}
