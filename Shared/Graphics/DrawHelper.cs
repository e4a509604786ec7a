/*
 * Collects debug primitives over a frame and draws them in one Render call. The queues fill from
 * the Draw and Fill calls. Render draws 3D triangles and lines with the camera, then 2D triangles
 * and text, and finally clears every queue. All primitive passes share one growable vertex array.
 * LoadContent must run before Render, since the effect, the sprite batch and the font are created
 * there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.Graphics
{
    /// <summary>
    /// Debug drawing: the Draw and Fill calls only queue primitives (the descriptor structs of
    /// Drawer.cs), and Render draws everything queued since the last Render and empties the
    /// queues. 3D primitives use the camera's matrices; 2D ones take positions as fractions of
    /// the screen (0,0 top left, 1,1 bottom right). Text lines are listed from the top left corner.
    /// </summary>
    public class DrawHelper
    {
        #region Constants

        public const string FontName = "Fonts/FrontendMediumFont";

        #endregion

        #region Fields

        private List<Line3DDesc> lines = new List<Line3DDesc>();
        private List<TriangleDesc> triangles = new List<TriangleDesc>();
        private List<Triangle2DDesc> triangles2D = new List<Triangle2DDesc>();
        private List<PosText2DDesc> texts2D = new List<PosText2DDesc>();
        private List<string> textLines = new List<string>();

        private BasicEffect effect;
        private SpriteBatch spriteBatch;
        private SpriteFont font;
        /// <summary>
        /// A scratch buffer refilled from index 0 by each Render pass. EnsureCapacity grows it, and
        /// it never shrinks.
        /// </summary>
        private VertexPositionColor[] vertices = new VertexPositionColor[256];

        #endregion

        #region Constructor

        public DrawHelper()
        {
        }

        #endregion

        #region Methods

        public void LoadContent(GraphicsDevice graphics, ContentManager content)
        {
            effect = new BasicEffect(graphics);
            effect.VertexColorEnabled = true;
            effect.World = Matrix.Identity;
            spriteBatch = new SpriteBatch(graphics);
            font = content.Load<SpriteFont>(FontName);
        }

        public void DrawLine(Vector3 iniPos, Vector3 endPos, Color color)
        {
            lines.Add(new Line3DDesc(iniPos, endPos, color));
        }

        /// <summary>
        /// A circle of numSegments lines in the plane perpendicular to normal.
        /// </summary>
        public void DrawCircle(Vector3 center, Vector3 normal, float radius, int numSegments, Color color)
        {
            Vector3 u, v;
            GetPerpendicularAxes(normal, out u, out v);
            Vector3 prev = center + radius * u;
            for (int i = 1; i <= numSegments; ++i)
            {
                // At i == numSegments the angle is a full turn, so the last line closes back on
                // the first point. For example, numSegments 4 draws a square. Zero segments draw
                // nothing.
                float angle = MathUtils.TwoPI * i / numSegments;
                Vector3 next = center + radius * ((float)Math.Cos(angle) * u + (float)Math.Sin(angle) * v);
                lines.Add(new Line3DDesc(prev, next, color));
                prev = next;
            }
        }

        /// <summary>
        /// A line from iniPos to endPos with two head lines at endPos, headSize long, in the XY
        /// plane (or the XZ plane for an arrow along Z).
        /// </summary>
        public void DrawArrow(Vector3 iniPos, Vector3 endPos, Color color, float headSize)
        {
            lines.Add(new Line3DDesc(iniPos, endPos, color));

            Vector3 dir = endPos - iniPos;
            // With zero length there is no direction for the head, so only the plain line is
            // queued.
            if (dir.LengthSquared() == 0.0f)
            {
                return;
            }
            dir.Normalize();
            // Uses the sideways direction in the XY plane. When dir lies along Z, that cross
            // product is near zero, so Y is used instead and the head lies in the XZ plane.
            // Example: from (0,0,0) to (10,0,0) with headSize 2, side is (0,-1,0) and back is
            // (8,0,0). The head lines end at (8,-1,0) and (8,1,0).
            Vector3 side = Vector3.Cross(dir, Vector3.UnitZ);
            if (side.LengthSquared() < 0.0001f)
            {
                side = Vector3.Cross(dir, Vector3.UnitY);
            }
            side.Normalize();
            Vector3 back = endPos - headSize * dir;
            lines.Add(new Line3DDesc(endPos, back + 0.5f * headSize * side, color));
            lines.Add(new Line3DDesc(endPos, back - 0.5f * headSize * side, color));
        }

        public void DrawTextLine(string text)
        {
            textLines.Add(text);
        }

        public void DrawText2D(PosText2DDesc text)
        {
            texts2D.Add(text);
        }

        public void FillTriangle(TriangleDesc triangle)
        {
            triangles.Add(triangle);
        }

        public void FillTriangle2D(Triangle2DDesc triangle)
        {
            triangles2D.Add(triangle);
        }

        /// <summary>
        /// Draws and forgets everything queued. Device states are put back afterwards.
        /// </summary>
        public void Render(GraphicsDevice graphics, BaseCamera camera)
        {
            // Saved so that the caller's device states come back unchanged after the debug
            // drawing.
            BlendState blendState = graphics.BlendState;
            DepthStencilState depthState = graphics.DepthStencilState;
            RasterizerState rasterizerState = graphics.RasterizerState;

            graphics.BlendState = BlendState.AlphaBlend;
            // Depth is off, so draw order alone decides what covers what. Lines are drawn after
            // triangles and show on top of them.
            graphics.DepthStencilState = DepthStencilState.None;
            graphics.RasterizerState = RasterizerState.CullNone;

            // 3D, with the camera
            camera.SetBasicEffect(effect);
            RenderTriangles3D(graphics);
            RenderLines3D(graphics);

            // 2D, in fractions of the screen with y down
            effect.View = Matrix.Identity;
            // Left 0, right 1, bottom 1, top 0 maps (0,0) to the top left and (1,1) to the bottom
            // right. This replaces the camera's View and Projection, which the next Render sets
            // again through SetBasicEffect.
            effect.Projection = Matrix.CreateOrthographicOffCenter(0.0f, 1.0f, 1.0f, 0.0f, 0.0f, 1.0f);
            RenderTriangles2D(graphics);

            // Text comes after the primitives and before the states are put back, because
            // SpriteBatch changes device states itself.
            RenderTexts(graphics);

            graphics.BlendState = blendState;
            graphics.DepthStencilState = depthState;
            graphics.RasterizerState = rasterizerState;

            // Everything is drawn once. Callers must queue again every frame for a primitive to
            // stay visible.
            lines.Clear();
            triangles.Clear();
            triangles2D.Clear();
            texts2D.Clear();
            textLines.Clear();
        }

        private void RenderLines3D(GraphicsDevice graphics)
        {
            // Two vertices per line, at 2i and 2i+1, which matches the LineList layout with one
            // primitive per line.
            EnsureCapacity(2 * lines.Count);
            for (int i = 0; i < lines.Count; ++i)
            {
                vertices[2 * i] = new VertexPositionColor(lines[i].iniPos, lines[i].color);
                vertices[2 * i + 1] = new VertexPositionColor(lines[i].endPos, lines[i].color);
            }
            DrawVertices(graphics, PrimitiveType.LineList, lines.Count);
        }

        private void RenderTriangles3D(GraphicsDevice graphics)
        {
            EnsureCapacity(3 * triangles.Count);
            for (int i = 0; i < triangles.Count; ++i)
            {
                vertices[3 * i] = new VertexPositionColor(triangles[i].p0, triangles[i].color);
                vertices[3 * i + 1] = new VertexPositionColor(triangles[i].p1, triangles[i].color);
                vertices[3 * i + 2] = new VertexPositionColor(triangles[i].p2, triangles[i].color);
            }
            DrawVertices(graphics, PrimitiveType.TriangleList, triangles.Count);
        }

        private void RenderTriangles2D(GraphicsDevice graphics)
        {
            EnsureCapacity(3 * triangles2D.Count);
            for (int i = 0; i < triangles2D.Count; ++i)
            {
                vertices[3 * i] = new VertexPositionColor(new Vector3(triangles2D[i].p0, 0.0f), triangles2D[i].color);
                vertices[3 * i + 1] = new VertexPositionColor(new Vector3(triangles2D[i].p1, 0.0f), triangles2D[i].color);
                vertices[3 * i + 2] = new VertexPositionColor(new Vector3(triangles2D[i].p2, 0.0f), triangles2D[i].color);
            }
            DrawVertices(graphics, PrimitiveType.TriangleList, triangles2D.Count);
        }

        private void RenderTexts(GraphicsDevice graphics)
        {
            if (textLines.Count == 0 && texts2D.Count == 0)
            {
                return;
            }
            Viewport viewport = graphics.Viewport;
            spriteBatch.Begin();
            // Text lines start 10 pixels in from the top left and move down one LineSpacing each.
            Vector2 linePos = new Vector2(10.0f, 10.0f);
            for (int i = 0; i < textLines.Count; ++i)
            {
                spriteBatch.DrawString(font, textLines[i], linePos, Color.White);
                linePos.Y += font.LineSpacing;
            }
            // The position given is the bottom left corner of the text.
            for (int i = 0; i < texts2D.Count; ++i)
            {
                // Example: pos (0.5, 1) on a 1280x720 viewport puts the text's top left corner at
                // x 640 and y 720 minus LineSpacing, so the text rests on the bottom edge.
                Vector2 pos = new Vector2(texts2D[i].pos.X * viewport.Width, texts2D[i].pos.Y * viewport.Height - font.LineSpacing);
                spriteBatch.DrawString(font, texts2D[i].str, pos, texts2D[i].color);
            }
            spriteBatch.End();
        }

        private void DrawVertices(GraphicsDevice graphics, PrimitiveType primitiveType, int primitiveCount)
        {
            // An empty queue issues no draw call.
            if (primitiveCount == 0)
            {
                return;
            }
            // Each pass of the effect draws the same vertices. Only the first primitiveCount
            // primitives of the shared buffer are read, so stale data further on is ignored.
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                graphics.DrawUserPrimitives<VertexPositionColor>(primitiveType, vertices, 0, primitiveCount);
            }
        }

        private void EnsureCapacity(int numVertices)
        {
            if (vertices.Length < numVertices)
            {
                // Grows to at least double the old size. For example, 300 vertices needed with 256
                // held gives 512. Old contents are not copied, because every caller refills the
                // buffer right after.
                vertices = new VertexPositionColor[Math.Max(numVertices, 2 * vertices.Length)];
            }
        }

        /// <summary>
        /// Two unit vectors perpendicular to the normal and to each other.
        /// </summary>
        private static void GetPerpendicularAxes(Vector3 normal, out Vector3 u, out Vector3 v)
        {
            normal.Normalize();
            // Crosses with X unless the normal lies almost along X, where that product would be
            // near zero. In that case Y is used. The result is normalized because the normal and
            // the chosen axis need not be perpendicular.
            u = Vector3.Cross(normal, Math.Abs(normal.X) < 0.9f ? Vector3.UnitX : Vector3.UnitY);
            u.Normalize();
            // The normal and u are unit and perpendicular, so v is already unit length.
            v = Vector3.Cross(normal, u);
        }

        #endregion
    }
}
