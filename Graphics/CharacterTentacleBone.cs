/*
 * Simulates one joint of a tentacle chain and produces the mesh vertices for it. Each bone derives
 * its world transform as its local transform times its parent's, and keeps a link to the next bone
 * toward the tip. Update moves a non-fixed bone along its last velocity, or UpdateIK moves it
 * toward a goal; AdjustToDistance then rewrites the local transform so the bone keeps its rest
 * distance from the parent. UpdateRightDir and UpdateInterpolatedPoints read the next bone's
 * position, dir and right as that bone last computed them, and the vertex writers place strip or
 * sprite vertices around Pos.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.Graphics;

namespace Graphics
	{
	// Tentacle bone for character tentacles
	public class CharacterTentacleBone : IBone
	{
		/// <summary>
		/// Each bone writes this many point pairs in UpdateVerticesSpline, which is 10 vertices.
		/// </summary>
		public const int NumSplineDivisionsPerBone = 5;

		private IBone parent;
		private CharacterTentacleBone next;
		private Matrix localTransform;
		public virtual Matrix LocalTransform { get { return this.localTransform; } }
		/// <summary>
		/// A fixed bone is never moved by Update or UpdateIK; its world transform only follows the
		/// parent through its unchanged local transform.
		/// </summary>
		private bool isFixed;
		private float damping; // [0,1]

		private Matrix worldTrans;
		public virtual Matrix Transform { get { return this.worldTrans; } }
		public virtual Vector3 Pos { get { return this.worldTrans.Translation; } }

		private Vector3 velocity;
		public virtual Vector3 Vel { get { return this.velocity; } }
		public IBone Parent { get { return this.parent; } }
		public CharacterTentacleBone Next { get { return this.next; } set { this.next = value; } }
		/// <summary>
		/// Values outside the range are clamped, so 1.5 becomes 1.
		/// </summary>
		public float Damping { get { return this.damping; } set { this.damping = MathHelper.Clamp(value, 0.0f, 1.0f); } }
		float width; // For rendering purposes only

		// Points and direcions for curvature
		Vector3 dir;
		/// <summary>
		/// dir and right are the unit heading along the chain and the strip's sideways direction;
		/// dir stays zero until the first UpdateRightDir.
		/// </summary>
		Vector3 right;
		Vector3[] interpolatedPoints;

		public CharacterTentacleBone(IBone parent, Matrix localTransform, bool isFixed, float width)
		{
			this.parent = parent;
			this.localTransform = localTransform;
			this.isFixed = isFixed;
			this.width = width;
			this.next = null;
			this.velocity = new Vector3(0.0f, 0.0f, 0.0f);
			this.damping = 0.0f;

			// Uses local * parent, the same order as Update and UpdateIK.
			this.worldTrans = localTransform * parent.Transform;
			this.right = worldTrans.Up;

			// All points start at the bone position until UpdateInterpolatedPoints runs.
			this.interpolatedPoints = new Vector3[NumSplineDivisionsPerBone];
			for (int i = 0; i < NumSplineDivisionsPerBone; ++i)
			{
				this.interpolatedPoints[i] = this.Pos;
			}
		}

		public void UnloadResources()
		{
			this.parent = null;
			this.next = null;
		}

		public void Update(float deltaTime)
		{
			Vector3 lastPos = Pos;

			if (!this.isFixed)
			{
				float tranLenght = this.localTransform.Translation.Length();
				// The last frame's velocity carries the bone on, scaled by 1 - damping: a damping
				// of 1 stops it, and a damping of 0 keeps the full motion.
				this.worldTrans.Translation += deltaTime * (1.0f - this.damping) * this.velocity;
				// The rest length is read before the move so the bone can be pulled back to that
				// distance from the parent.
				this.AdjustToDistance(tranLenght);
			}

			worldTrans = localTransform * this.parent.Transform;

			// Velocity is the real displacement over the step after the constraint; moving 2 units
			// in 0.5 s gives a speed of 4.
			velocity = (1.0f / deltaTime) * (Pos - lastPos);

			this.UpdateRightDir();
		}

		public void DebugRender(DrawHelper drawer)
		{
			drawer.DrawCircle(this.Pos, Vector3.UnitZ, this.width, 8, Color.White);
			if (!isFixed)
				drawer.DrawLine(this.Pos, this.parent.Pos, Color.White);
		}

		public void UpdateIK(Vector3 ikGoal, Vector3 childrenOffset, float deltaTime)
		{
			Vector3 lastPos = Pos;

			if (!this.isFixed)
			{
				float tranLenght = this.localTransform.Translation.Length();
				// Unlike Update, no velocity or damping is used here. The position jumps straight
				// to the offset goal and is then held at its rest distance.
				this.worldTrans.Translation = ikGoal - childrenOffset;
				this.AdjustToDistance(tranLenght);
			}

			worldTrans = this.localTransform * this.parent.Transform;

			velocity = (1.0f / deltaTime) * (Pos - lastPos);

			this.UpdateRightDir();
		}

		private void AdjustToDistance(float idealDist)
		{
			// Re-expresses the moved world transform in the parent's frame, so the local transform
			// takes on the new direction and rotation.
			Matrix invParentTrans = Matrix.Invert(this.parent.Transform);
			this.localTransform = this.worldTrans * invParentTrans;

			float tranLenght = this.localTransform.Translation.Length();
			// Only the translation is rescaled: an ideal distance of 10 with a current local
			// offset of (0, 20, 0) gives k = 0.5 and an offset of (0, 10, 0).
			float k = idealDist / tranLenght;

			this.localTransform.Translation = k * localTransform.Translation;
		}

		private void UpdateRightDir()
		{
			if (!isFixed)
			{
				// For a moving bone, dir is the normalized sum of the incoming and outgoing
				// segments, which bisects the joint. The tip has no next bone and uses the
				// incoming segment twice.
				Vector3 d1 = Pos - parent.Pos;
				Vector3 d2;
				if (next != null)
					d2 = next.Pos - Pos;
				else
					d2 = d1;
				dir = d2 + d1;
				dir.Normalize();

				// Crossing with +Z keeps right in the XY plane, perpendicular to dir.
				right = Vector3.Cross(dir, Vector3.UnitZ);
				right.Normalize();
			}
			else
			{
				// A fixed bone takes its heading from the next bone. Its right is flipped when it
				// points against next.right, so the strip does not twist between the two.
				dir = next.Pos - Pos;
				dir.Normalize();

				right = worldTrans.Up;
				if (Vector3.Dot(right, next.right) < 0.0f)
					right *= -1.0f;
			}
		}

		/// <summary>
		/// Writes 2 * NumSplineDivisionsPerBone vertices from offset: a left and a right vertex for
		/// each interpolated point, each half the blended width from the point.
		/// </summary>
		public void UpdateVerticesSpline(VertexPositionColorTexture[] vertices, int offset)
		{
			this.UpdateInterpolatedPoints();

			Vector3 nextRight = this.right;
			float nextWidth = this.width;
			if (this.next != null)
			{
				nextRight = next.right;
				nextWidth = next.width;
			}

			for (int i = 0; i < NumSplineDivisionsPerBone; ++i)
			{
				// k runs 0, 0.2 and so on up to 0.8, never 1, since the next bone's own first pair
				// sits at the far end of this span.
				float k = (float)i / (float)NumSplineDivisionsPerBone;
				Vector3 pointRight = (1.0f - k) * this.right + k * nextRight;
				float pointWidth = (1.0f - k) * this.width + k * nextWidth;

				vertices[offset + 2 * i].Position = interpolatedPoints[i] - 0.5f * pointWidth * pointRight;
				vertices[offset + 2 * i + 1].Position = interpolatedPoints[i] + 0.5f * pointWidth * pointRight;
			}
		}

		/// <summary>
		/// With a next bone, index 0 is Pos, indices 1 and 2 step forward from Pos, and indices 4
		/// and 3 step back from next.Pos. Each step is 2/11 of the bone span, so a span of 11 gives
		/// steps of 2.
		/// </summary>
		private void UpdateInterpolatedPoints()
		{
			Vector3 p0 = Pos;

			if (next != null)
			{
				Vector3 p3 = next.Pos;
				Vector3 forward1 = next.dir;
				Vector3 forward0 = dir;

				this.interpolatedPoints[0] = p0;
				int steps = 2;
				float k = 2.0f / 11.0f;
				float dist = Vector3.Distance(p0, p3);

				float stepDist = k * dist;
				for (int i = 0; i < steps; ++i)
				{
					p0 += stepDist * forward0;
					p3 -= stepDist * forward1;
					this.interpolatedPoints[1 + i] = p0;
					this.interpolatedPoints[NumSplineDivisionsPerBone - 1 - i] = p3;

					Vector3 forward = p3 - p0;
					forward.Normalize();
					// After each step, both headings are averaged with the direction between the
					// two walking points, bending the curve toward a smooth join.
					forward0 = 0.5f * (forward0 + forward);
					forward1 = 0.5f * (forward1 + forward);
					forward0.Normalize();
					forward1.Normalize();
				}

			}
			else
			{
				// The tip bone collapses all points onto Pos, so its strip section has zero
				// length.
				for (int i = 0; i < NumSplineDivisionsPerBone; ++i)
					this.interpolatedPoints[i] = p0;
			}
		}

		/// <summary>
		/// Builds a quad centered on Pos with half-extents of width along right and along dir, so a
		/// width of 3 gives a 6 by 6 quad. Only Position and TextureCoordinate are written.
		/// </summary>
		public void UpdateVerticesSprite(VertexPositionColorTexture[] vertices, int offset)
		{
			Vector3 center = Pos;
			Vector3 right = this.right;
			// For a fixed bone, right is recomputed in the XY plane from dir instead of using
			// worldTrans.Up.
			if (isFixed)
				right = Vector3.Cross(dir, Vector3.UnitZ);

			vertices[offset + 0].Position = center - this.width * right - this.width * dir;
			vertices[offset + 1].Position = center - this.width * right + this.width * dir;
			vertices[offset + 2].Position = center + this.width * right - this.width * dir;
			vertices[offset + 3].Position = center + this.width * right + this.width * dir;

			vertices[offset + 0].TextureCoordinate = new Vector2(0.0f, 0.0f);
			vertices[offset + 1].TextureCoordinate = new Vector2(0.0f, 1.0f);
			vertices[offset + 2].TextureCoordinate = new Vector2(1.0f, 0.0f);
			vertices[offset + 3].TextureCoordinate = new Vector2(1.0f, 1.0f);
		}

		/// <summary>
		/// Same quad, but size.X is the half-extent along dir and size.Y the half-extent along
		/// right.
		/// </summary>
		public void UpdateVerticesSprite(VertexPositionColorTexture[] vertices, int offset, Vector2 size)
		{
			Vector3 center = Pos;
			Vector3 right = this.right;
			if (isFixed)
				right = Vector3.Cross(dir, Vector3.UnitZ);

			vertices[offset + 0].Position = center - size.Y * right - size.X * dir;
			vertices[offset + 1].Position = center - size.Y * right + size.X * dir;
			vertices[offset + 2].Position = center + size.Y * right - size.X * dir;
			vertices[offset + 3].Position = center + size.Y * right + size.X * dir;

			vertices[offset + 0].TextureCoordinate = new Vector2(0.0f, 0.0f);
			vertices[offset + 1].TextureCoordinate = new Vector2(0.0f, 1.0f);
			vertices[offset + 2].TextureCoordinate = new Vector2(1.0f, 0.0f);
			vertices[offset + 3].TextureCoordinate = new Vector2(1.0f, 1.0f);
		}
	}
}
