/*
 * Draws a flat background quad, either textured or shaded as a vertical color gradient, and models
 * short-lived radial forces on a canvas. BackgroundTexture builds one four-vertex quad sized from
 * CanvasInfo when it is set up. It draws that quad, or triangles the caller supplies, through its
 * own BasicEffect and sets the device states for each draw. CanvasForceDesc carries the five
 * parameters that TimedCanvasForce.Init copies in. TimedCanvasForce then needs Update called with
 * the elapsed time so its timer advances, and ForceAtPos reads the force field for the current
 * timer value; a force stops being Active once the timer reaches its duration.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Graphics
{
	public class BackgroundTexture : IDisposable
	{
		// Texture size is always 256x256.
		public const int Width = 256;
		public const int Height = 256;
		/// <summary>
		/// Assigned only by the texture Init, so it stays null for an instance built by the
		/// color-gradient constructor.
		/// </summary>
		private Texture2D texture;
		private CanvasInfo canvasInfo;

		private GraphicsDevice graphics;
		/// <summary>
		/// Created by InitGraphics and owned here; Dispose disposes it.
		/// </summary>
		private BasicEffect effect;
		/// <summary>
		/// Four corners in triangle-strip order: indices 0 and 1 share y = -Height/2, and indices 2
		/// and 3 share y = +Height/2.
		/// </summary>
		private VertexPositionColorTexture[] vertices;
		/// <summary>
		/// Opaque for the textured quad. For the gradient, source One plus destination
		/// InverseSourceAlpha treats the vertex colors as premultiplied by their alpha.
		/// </summary>
		private BlendState blendState;

		public Texture2D Texture { get { return this.texture; } }

		public BackgroundTexture(GraphicsDevice graphics, CanvasInfo canvasInfo, Texture2D texture)
		{
			this.Init(graphics, canvasInfo, texture);
		}

		/// <summary>
		/// Can be called again on an existing instance. It calls InitGraphics last because
		/// InitGraphics reads graphics, canvasInfo and texture.
		/// </summary>
		public void Init(GraphicsDevice graphics, CanvasInfo canvasInfo, Texture2D texture)
		{
			this.graphics = graphics;
			this.canvasInfo = canvasInfo;
			this.texture = texture;
			this.blendState = BlendState.Opaque;
			this.InitGraphics();
		}

		public BackgroundTexture(GraphicsDevice graphics, CanvasInfo canvasInfo, Color topColor, Color bottomColor)
		{
			this.Init(graphics, canvasInfo, topColor, bottomColor);
		}

		public void Init(GraphicsDevice graphics, CanvasInfo canvasInfo, Color topColor, Color bottomColor)
		{
			this.graphics = graphics;
			this.canvasInfo = canvasInfo;
			this.blendState = new BlendState();
			this.blendState.AlphaDestinationBlend = Blend.InverseSourceAlpha;
			this.blendState.ColorDestinationBlend = Blend.InverseSourceAlpha;
			this.blendState.AlphaSourceBlend = Blend.One;
			this.blendState.ColorSourceBlend = Blend.One;
			// The colors are written after InitGraphics because InitGraphics recreates the vertex
			// array with white colors. Top goes to vertices 0 and 1 at y = -Height/2, bottom to 2
			// and 3.
			this.InitGraphics();
			this.vertices[0].Color = topColor;
			this.vertices[1].Color = topColor;
			this.vertices[2].Color = bottomColor;
			this.vertices[3].Color = bottomColor;
		}

		/// <summary>
		/// Only the effect is disposed; the texture, device and canvas info are released by
		/// dropping the references, not disposed.
		/// </summary>
		public virtual void Dispose()
		{
			if (this.effect != null)
				this.effect.Dispose();

			this.effect = null;
			this.texture = null;
			this.canvasInfo = null;
			this.graphics = null;
			this.vertices = null;
			this.blendState = null;
		}

		// Sets up the vertices used in the rendering. Basically, it will create a quad
		// using the CanvasInfo object as reference.
		private void InitGraphics()
		{
			this.effect = new BasicEffect(graphics);
			this.effect.TextureEnabled = true;
			this.effect.Texture = this.texture;
			this.effect.VertexColorEnabled = true;
			this.effect.DiffuseColor = new Vector3(1.0f, 1.0f, 1.0f);

			// Corners of a quad centered on the origin at z = 50; a 640 by 480 canvas gives x from
			// -320 to 320 and y from -240 to 240.
			Vector3 p0 = new Vector3(-0.5f * canvasInfo.Width, -0.5f * canvasInfo.Height, 50.0f);
			Vector3 p1 = new Vector3(0.5f * canvasInfo.Width, -0.5f * canvasInfo.Height, 50.0f);
			Vector3 p2 = new Vector3(-0.5f * canvasInfo.Width, 0.5f * canvasInfo.Height, 50.0f);
			Vector3 p3 = new Vector3(0.5f * canvasInfo.Width, 0.5f * canvasInfo.Height, 50.0f);

			this.vertices = new VertexPositionColorTexture[4];
			// UV (0,0) sits at the -x, -y corner and (1,1) at the +x, +y corner, so the whole
			// texture spans the quad once.
			this.vertices[0] = new VertexPositionColorTexture(p0, Color.White, new Vector2(0.0f, 0.0f));
			this.vertices[1] = new VertexPositionColorTexture(p1, Color.White, new Vector2(1.0f, 0.0f));
			this.vertices[2] = new VertexPositionColorTexture(p2, Color.White, new Vector2(0.0f, 1.0f));
			this.vertices[3] = new VertexPositionColorTexture(p3, Color.White, new Vector2(1.0f, 1.0f));
		}

		// camera: Camera to be used in the rendering.
		public void Render(Shared.Graphics.BaseCamera camera)
		{
			// Depth testing is turned off so the quad draws regardless of what is already in the
			// depth buffer; only the depth state is saved and put back afterwards.
			DepthStencilState oldDepthState = graphics.DepthStencilState;

			graphics.DepthStencilState = DepthStencilState.None;
			graphics.RasterizerState = RasterizerState.CullNone;
			graphics.BlendState = this.blendState;

			camera.SetBasicEffect(effect);
			// The texture is set on the effect after the camera call and before Apply, so the
			// applied pass uses this instance's texture.
			this.effect.TextureEnabled = true;
			this.effect.Texture = this.texture;
			this.effect.CurrentTechnique.Passes[0].Apply();

			graphics.SamplerStates[0] = SamplerState.LinearClamp;
			// Four vertices drawn as a triangle strip make the two triangles of the quad.
			graphics.DrawUserPrimitives(PrimitiveType.TriangleStrip, this.vertices, 0, 2);

			graphics.DepthStencilState = oldDepthState;
		}

		/// <summary>
		/// uncoveredAreaTris is read as a triangle list, so it needs at least 3 * numTris vertices.
		/// A null array, or numTris of zero or less, skips the draw but still sets and restores the
		/// states.
		/// </summary>
		public void RenderUncoveredArea(Shared.Graphics.BaseCamera camera, VertexPositionColorTexture[] uncoveredAreaTris, int numTris, float alpha)
		{
			DepthStencilState oldDepthState = graphics.DepthStencilState;
			RasterizerState oldRasterState = graphics.RasterizerState;
			BlendState oldBlendState = graphics.BlendState;

			graphics.DepthStencilState = DepthStencilState.None;
			graphics.RasterizerState = RasterizerState.CullNone;
			// Only an alpha of exactly 1.0 draws opaque; any other value, for example 0.5, blends
			// with NonPremultiplied using the effect's Alpha.
			graphics.BlendState = alpha == 1.0f ? BlendState.Opaque : BlendState.NonPremultiplied;

			camera.SetBasicEffect(effect);
			this.effect.TextureEnabled = true;
			this.effect.Texture = this.texture;
			this.effect.Alpha = alpha;
			this.effect.CurrentTechnique.Passes[0].Apply();

			if (uncoveredAreaTris != null && numTris > 0)
			{
				graphics.SamplerStates[0] = SamplerState.LinearClamp;
				graphics.DrawUserPrimitives(PrimitiveType.TriangleList, uncoveredAreaTris, 0, numTris);
			}

			// All three saved states are put back, so the caller's device state is unchanged after
			// the call.
			graphics.DepthStencilState = oldDepthState;
			graphics.RasterizerState = oldRasterState;
			graphics.BlendState = oldBlendState;
		}
	}

	/// <summary>
	/// Plain value copy of a TimedCanvasForce's parameters, consumed by TimedCanvasForce.Init.
	/// </summary>
	public struct CanvasForceDesc
	{
		public Vector2 pos;
		public float initialForce;
		public float initialRadius;
		public float finalRadius;
		public float duration;

		public CanvasForceDesc(Vector2 pos, float maxForce, float iniRadius, float endRadius, float duration)
		{
			this.pos = pos;
			this.initialForce = maxForce;
			this.initialRadius = iniRadius;
			this.finalRadius = endRadius;
			this.duration = duration;
		}

		public CanvasForceDesc(CanvasForceDesc desc)
		{
			this.pos = desc.pos;
			this.initialForce = desc.initialForce;
			this.initialRadius = desc.initialRadius;
			this.finalRadius = desc.finalRadius;
			this.duration = desc.duration;
		}

		/// <summary>
		/// Same values as the TimedCanvasForce field defaults.
		/// </summary>
		public static readonly CanvasForceDesc DefaultDesc = new CanvasForceDesc(new Vector2(0.0f, 0.0f), 500.0f, 50.0f, 50.0f, 0.25f);
	}


	// This class adds up a force to a given point for a set amount of time.
	public class TimedCanvasForce
	{
		// Position. Local to the canvas space
		Vector2 pos = new Vector2(0.0f, 0.0f);
		public Vector2 Pos { get { return this.pos; } set { this.pos = value; } }

		// Maximum force applied.
		float initialForce = 500.0f;
		public float InitialForce { get { return this.initialForce; } set { this.initialForce = value; } }

		// Radius where the force is propagated. If dist > radius, the force will be zero
		float initialRadius = 50.0f;
		public float InitialRadius { get { return this.initialRadius; } set { this.initialRadius = value; } }
		// Final radius, this allows to have a "shock wave"-like propragation. this ALSO AFFECTS the final force.
		float finalRadius = 50.0f;
		public float FinalRadius { get { return this.finalRadius; } set { this.finalRadius = value; } }

		float duration = 0.25f;
		public float Duration { get { return this.duration; } set { this.duration = value; } }

		float timer = 0;
		public float Timer { get { return this.timer; } internal set { this.timer = value; } }

		/// <summary>
		/// True while timer &lt; duration; with a duration of 0 or less it is false from the start.
		/// </summary>
		public bool Active { get { return this.timer < this.duration; } }

		// Current force magnitud.
		public float CurrentForce { get
			{
				// The force decays linearly to zero. With a force of 500 and a duration of 0.25, a
				// timer of 0.125 gives k = 0.5 and a force of 250; once the timer passes the
				// duration, the clamp keeps it at 0.
				float k = this.timer / this.duration;
				k = MathHelper.Clamp(1.0f - k, 0.0f, 1.0f);

				return k * this.initialForce;
			} }
		public float CurrentRadius { get
			{
				// k runs from 0 to 1, so the radius starts at initialRadius and ends at
				// finalRadius; with 50 and 100, it goes from 50 at t=0 to 100 at the end.
				float k = this.timer / this.duration;
				k = MathHelper.Clamp(k, 0.0f, 1.0f);

				return (1.0f - k) * this.initialRadius + k * this.finalRadius;
			} }

		public TimedCanvasForce()
		{
		}

		public TimedCanvasForce(CanvasForceDesc desc)
		{
			this.Init(desc);
		}

		public TimedCanvasForce(Vector2 pos, float maxForce, float iniRadius, float endRadius, float duration)
		{
			this.Init(pos, maxForce, iniRadius, endRadius, duration);
		}

		public void Init(CanvasForceDesc desc)
		{
			this.Init(desc.pos, desc.initialForce, desc.initialRadius, desc.finalRadius, desc.duration);
		}

		public void Init(Vector2 pos, float maxForce, float iniRadius, float endRadius, float duration)
		{
			this.pos = pos;
			this.initialForce = maxForce;
			this.initialRadius = iniRadius;
			this.finalRadius = endRadius;
			this.duration = duration;
			// Resetting the timer lets one instance be reused for a new force.
			this.timer = 0.0f;
		}

		// Updates the force. If it returns false, it means the force is done being processed.
		public bool Update(float deltaTime)
		{
			// Active is read after the advance, so the call that moves the timer past the duration
			// already returns false.
			this.timer += deltaTime;

			return this.Active;
		}

		/// <summary>
		/// The result points from pos toward p, a push outward. Its magnitude falls linearly from
		/// the current force at the center to zero at the current radius.
		/// </summary>
		public Vector2 ForceAtPos(Vector2 p)
		{
			float force = CurrentForce;
			float r = CurrentRadius;
			Vector2 diff = p - this.pos;
			float dist = diff.Length();

			// Guards the division by dist below; a point exactly on the center gets no push.
			if (dist <= 0.0f)
				return Vector2.Zero;

			// Example: a force of 500, a radius of 50 and a dist of 25 give a centerInf of 0.5 and
			// a magnitude of 250. At a dist of 50 or more, the min caps centerInf at 1 and the
			// force is zero; a radius of 0 makes dist/r infinite, which also gives zero.
			float centerInf = Math.Min((dist / r), 1.0f);
			float forceMag = (1.0f - centerInf) * force;

			// Dividing diff by dist turns it into a unit direction, which is then scaled by
			// forceMag.
			Vector2 ret = (forceMag / dist) * diff;

			return ret;
		}
	}
}
