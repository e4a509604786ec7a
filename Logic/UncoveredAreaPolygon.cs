using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Logic
{
    /// <summary>
    /// The still uncovered area as a triangle list, drawn with the canvas' background texture and
    /// tinted with the mask colour. The web's sides are all horizontal or vertical, so the area is
    /// cut into horizontal bands and each band into rectangles of two triangles.
    /// </summary>
    public class UncoveredAreaPolygon
    {
        public const float PolygonZ = 0.0f;

        private Canvas canvas;
        private Color color;
        private VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[0];
        private int numTris;

        public UncoveredAreaPolygon(Canvas canvas, Color color)
        {
            this.canvas = canvas;
            this.color = color;
        }

        /// <summary>
        /// Rebuilds the triangles from the canvas' current web; called whenever the web changes.
        /// </summary>
        public void GeneratePolygonForWeb(Canvas canvas, Color color)
        {
            this.canvas = canvas;
            // The mask's alpha is its weight over the polluted picture, which the vertex colour
            // multiplies.
            this.color = Color.Lerp(Color.White, new Color(color.R, color.G, color.B), color.A / 255f);

            List<Thread> threads = canvas.Web.Threads;
            List<int> ys = new List<int>();
            foreach (Thread t in threads)
            {
                if (!ys.Contains(t.StartPoint.Y))
                {
                    ys.Add(t.StartPoint.Y);
                }
            }
            ys.Sort();

            List<VertexPositionColorTexture> tris = new List<VertexPositionColorTexture>();
            List<int> xs = new List<int>();
            for (int i = 0; i + 1 < ys.Count; ++i)
            {
                int y0 = ys[i];
                int y1 = ys[i + 1];
                float midY = 0.5f * (y0 + y1);

                // The vertical threads crossing the band, paired left to right, bound its inside
                // stretches.
                xs.Clear();
                foreach (Thread t in threads)
                {
                    if (t.IsVertical && !t.IsHorizontal &&
                        midY > Math.Min(t.StartPoint.Y, t.EndPoint.Y) && midY < Math.Max(t.StartPoint.Y, t.EndPoint.Y))
                    {
                        xs.Add(t.StartPoint.X);
                    }
                }
                xs.Sort();
                for (int j = 0; j + 1 < xs.Count; j += 2)
                {
                    AddRectangle(tris, xs[j], y0, xs[j + 1], y1);
                }
            }

            vertices = tris.ToArray();
            numTris = vertices.Length / 3;
        }

        private void AddRectangle(List<VertexPositionColorTexture> tris, int x0, int y0, int x1, int y1)
        {
            VertexPositionColorTexture v00 = CreateVertex(x0, y0);
            VertexPositionColorTexture v10 = CreateVertex(x1, y0);
            VertexPositionColorTexture v01 = CreateVertex(x0, y1);
            VertexPositionColorTexture v11 = CreateVertex(x1, y1);
            tris.Add(v00); tris.Add(v10); tris.Add(v01);
            tris.Add(v10); tris.Add(v11); tris.Add(v01);
        }

        /// <summary>
        /// Texture coordinates span the canvas, as on the background quad.
        /// </summary>
        private VertexPositionColorTexture CreateVertex(int x, int y)
        {
            Vector2 uv = new Vector2((float)(x - canvas.Left) / canvas.Width, (float)(y - canvas.Top) / canvas.Height);
            return new VertexPositionColorTexture(new Vector3(x, y, PolygonZ), color, uv);
        }

        /// <summary>
        /// The shape only changes when it is generated again, so nothing moves between frames.
        /// </summary>
        public void Update(float deltaTime)
        {
        }

        public void Render(float alpha)
        {
            canvas.BackgroundTexture.RenderUncoveredArea(canvas.Camera, vertices, numTris, alpha);
        }
    }
}
