using System;
using Microsoft.Xna.Framework;
using EcoFishSetupInfo;

namespace Graphics
{
    /// <summary>
    /// An animation played on one character part. Its AnimTransform is applied in the part's
    /// local space, and it runs SpeedUpFactor times faster while SpeedUp is set.
    /// </summary>
    public abstract class CharacterPartAnimation
    {
        protected CharacterPartAnimationDesc desc;
        protected CharacterPart part;
        protected Matrix animTransform = Matrix.Identity;
        protected float time;

        #region Properties

        public Matrix AnimTransform
        {
            get { return animTransform; }
        }

        /// <summary>
        /// Set while the character moves (or does something else that deserves it)
        /// </summary>
        public bool SpeedUp { get; set; }

        #endregion

        protected CharacterPartAnimation(CharacterPartAnimationDesc desc, CharacterPart part)
        {
            this.desc = desc;
            this.part = part;
        }

        /// <summary>
        /// Builds the animation the descriptor asks for. Parts without animation get one that
        /// leaves them as they are, so a part always has an animation.
        /// </summary>
        public static CharacterPartAnimation CreateAnimation(CharacterPartAnimationDesc desc, CharacterPart part)
        {
            switch (desc.AnimationType)
            {
                case CharacterPartAnimationType.ConstantRotation:
                    return new CharacterPartConstantRotation(desc, part);
                case CharacterPartAnimationType.SinOscilation:
                    return new CharacterPartSinOscilation(desc, part);
                case CharacterPartAnimationType.FinOscilation:
                    return new CharacterPartFinOscilation(desc, part);
                case CharacterPartAnimationType.ColorOscilation:
                    return new CharacterPartColorOscilation(desc, part);
                default:
                    return new CharacterPartNoAnimation(desc, part);
            }
        }

        public virtual void Reset()
        {
            time = 0.0f;
            animTransform = Matrix.Identity;
        }

        public void Update(float deltaTime)
        {
            if (SpeedUp)
                deltaTime *= desc.SpeedUpFactor;
            time += deltaTime;
            Animate(deltaTime);
        }

        protected abstract void Animate(float deltaTime);
    }

    /// <summary>
    /// Leaves the part as it is
    /// </summary>
    public class CharacterPartNoAnimation : CharacterPartAnimation
    {
        public CharacterPartNoAnimation(CharacterPartAnimationDesc desc, CharacterPart part)
            : base(desc, part)
        {
        }

        protected override void Animate(float deltaTime)
        {
        }
    }

    /// <summary>
    /// Turns the part around its Z axis at ConstantRotationFrequency degrees per second
    /// </summary>
    public class CharacterPartConstantRotation : CharacterPartAnimation
    {
        public CharacterPartConstantRotation(CharacterPartAnimationDesc desc, CharacterPart part)
            : base(desc, part)
        {
        }

        protected override void Animate(float deltaTime)
        {
            // Wrapped to one turn so the angle keeps its precision.
            float angle = (time * desc.ConstantRotationFrequency) % 360.0f;
            animTransform = Matrix.CreateRotationZ(MathHelper.ToRadians(angle));
        }
    }

    /// <summary>
    /// Swings the part around SinOscilationAxis, up to SinOscilationMaxAngle degrees each way,
    /// once every SinOscilationPeriod seconds
    /// </summary>
    public class CharacterPartSinOscilation : CharacterPartAnimation
    {
        public CharacterPartSinOscilation(CharacterPartAnimationDesc desc, CharacterPart part)
            : base(desc, part)
        {
        }

        protected override void Animate(float deltaTime)
        {
            Vector3 axis = desc.SinOscilationAxis;
            if (axis.LengthSquared() < 0.0001f || desc.SinOscilationPeriod <= 0.0f)
            {
                animTransform = Matrix.Identity;
                return;
            }
            axis.Normalize();

            float phase = (time % desc.SinOscilationPeriod) / desc.SinOscilationPeriod;
            float angle = desc.SinOscilationMaxAngle * (float)Math.Sin(MathHelper.TwoPi * phase);
            animTransform = Matrix.CreateFromAxisAngle(axis, MathHelper.ToRadians(angle));
        }
    }

    /// <summary>
    /// Moves the part's tint from its own colour to ColorOscilationTargetTint and back every
    /// ColorOscilationPeriod seconds
    /// </summary>
    public class CharacterPartColorOscilation : CharacterPartAnimation
    {
        private Color baseTint;

        public CharacterPartColorOscilation(CharacterPartAnimationDesc desc, CharacterPart part)
            : base(desc, part)
        {
            baseTint = part.Tint;
            time = desc.ColorOscilationOffset;
        }

        public override void Reset()
        {
            base.Reset();
            time = desc.ColorOscilationOffset;
        }

        protected override void Animate(float deltaTime)
        {
            if (desc.ColorOscilationPeriod <= 0.0f)
                return;

            // 0 at the start of the period, 1 halfway, back to 0 at the end.
            float phase = (time % desc.ColorOscilationPeriod) / desc.ColorOscilationPeriod;
            float amount = 1.0f - Math.Abs(2.0f * phase - 1.0f);
            part.Tint = Color.Lerp(baseTint, desc.ColorOscilationTargetTint, amount);
        }
    }

    /// <summary>
    /// Bends the part like a fin: a strip of three vertex pairs whose first pair stays on the
    /// fixed side while the middle and far pairs swing in the part's plane, up to
    /// SinOscilationMaxAngle degrees, once every SinOscilationPeriod seconds.
    /// </summary>
    public class CharacterPartFinOscilation : CharacterPartAnimation
    {
        public const int NumVertices = 6;

        private Vector3[] vertices = new Vector3[NumVertices];
        private Vector2[] uvs = new Vector2[NumVertices];

        // Rest layout: the fixed side's centre, the axis from it to the far side and the axis
        // across the fin, with the fin's length and width along them.
        private Vector2 fixedCenter;
        private Vector2 along;
        private Vector2 across;
        private float length;
        private float width;

        public Vector3[] Vertices
        {
            get { return vertices; }
        }

        public Vector2[] UVs
        {
            get { return uvs; }
        }

        public CharacterPartFinOscilation(CharacterPartAnimationDesc desc, CharacterPart part)
            : base(desc, part)
        {
            Vector2 size = part.Size;
            switch (desc.FinOscilationFixedSide)
            {
                case CharacterPartSide.Left:
                    along = Vector2.UnitX; across = Vector2.UnitY; length = size.X; width = size.Y;
                    break;
                case CharacterPartSide.Right:
                    along = -Vector2.UnitX; across = Vector2.UnitY; length = size.X; width = size.Y;
                    break;
                case CharacterPartSide.Top:
                    along = Vector2.UnitY; across = Vector2.UnitX; length = size.Y; width = size.X;
                    break;
                default:
                    along = -Vector2.UnitY; across = Vector2.UnitX; length = size.Y; width = size.X;
                    break;
            }
            fixedCenter = -0.5f * length * along;

            UpdateVertices(0.0f);
            // UVs follow the rest layout: the quad from (-size/2) to (size/2) maps to [0,1].
            for (int i = 0; i < NumVertices; i++)
            {
                Vector2 p = RestPosition(i);
                uvs[i] = new Vector2(p.X / size.X + 0.5f, p.Y / size.Y + 0.5f);
            }
        }

        public override void Reset()
        {
            base.Reset();
            UpdateVertices(0.0f);
        }

        protected override void Animate(float deltaTime)
        {
            float angle = 0.0f;
            if (desc.SinOscilationPeriod > 0.0f)
            {
                float phase = (time % desc.SinOscilationPeriod) / desc.SinOscilationPeriod;
                angle = MathHelper.ToRadians(desc.SinOscilationMaxAngle) * (float)Math.Sin(MathHelper.TwoPi * phase);
            }
            UpdateVertices(angle);
        }

        /// <summary>
        /// Pair k (0 fixed, 1 middle, 2 far) lies k halves along the fin; vertex 2k is on the
        /// negative side of the across axis and 2k+1 on the positive one.
        /// </summary>
        private Vector2 RestPosition(int i)
        {
            int pair = i / 2;
            float side = (i % 2 == 0) ? -0.5f : 0.5f;
            return fixedCenter + (pair * 0.5f * length) * along + (side * width) * across;
        }

        private void UpdateVertices(float angle)
        {
            for (int i = 0; i < NumVertices; i++)
            {
                // Each pair turns around the fixed side's centre by a share of the angle, so the
                // fin bends progressively towards its far edge.
                int pair = i / 2;
                float a = 0.5f * pair * angle;
                float cos = (float)Math.Cos(a);
                float sin = (float)Math.Sin(a);
                Vector2 p = RestPosition(i) - fixedCenter;
                Vector2 rotated = new Vector2(p.X * cos - p.Y * sin, p.X * sin + p.Y * cos);
                vertices[i] = new Vector3(fixedCenter + rotated, 0.0f);
            }
        }
    }
}
