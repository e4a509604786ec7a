using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using EcoFishSetupInfo;
using Shared.Graphics;
using Shared.Utils;

namespace Graphics
{
    /// <summary>
    /// Represents a rect with an inner shine/glitter/light movement, that iterates through its surface
    /// and gets hidden when it's over.
    /// These changes are done randomly and repeatedly, to get a nice effect in the rect
    /// It should be used for the eyes, being its position relative to the head, so that it should be rendered
    /// after the head is rendered (since it UpdateLocal requires that the head be already updated)
    /// </summary>
    public class GlitterEffect
    {
        #region Members

        // Graphics
        GraphicsDevice graphics;
        /// <summary>
        /// Draws the quad through the shared mega-texture batch, using its untextured entry.
        /// </summary>
        MegaTextureBatch renderer;
        
        // The parameters of the movement
        CharacterPartGlitterDesc desc;

        // Random engine
        Random rand;
        
        // The rect representing the glitter area
        Rectangle rect;
        
        // The bounding circle to calculate the movement direction
        Circle boundingCircle;

        /// <summary>
        /// True while the shine is moving across; otherwise the timer counts up to nextPeriod.
        /// </summary>
        bool showing;
        
        // The current position of the movement
        Vector2 pos;

        // The current corners of the rect for calculating intersections
        Vector2[] rectCorners = new Vector2[4];

        float timer;
        float nextPeriod;

        // Vertex data for rendering
        VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[4];
        short[] indices = new short[6];

        #endregion

        #region Properties

        public Rectangle Rect { get { return rect; } set { rect = value; } }
        protected Vector2 Dir { get { return desc.Direction; } }
        /// <summary>
        /// Dir rotated by 90 degrees, e.g. Dir (1,0) gives Right (0,1).
        /// </summary>
        protected Vector2 Right { get { return new Vector2(-Dir.Y, Dir.X); } }

        #endregion

        #region Public methods

        public GlitterEffect()
        {

        }

        /// <summary>
        /// Initializes the movement with a position inside the rect
        /// </summary>
        public void Init(GraphicsDevice graphics, MegaTextureBatch renderer, CharacterPartGlitterDesc desc, Rectangle area)
        {
            this.graphics = graphics;
            this.renderer = renderer;
            this.desc = desc;
            // Rect is read at this point only; setting Rect later does not move the bounding
            // circle or the corners.
            this.rect = area;

            // Calculate the bounding circle first
            float radius = (float)Math.Sqrt(0.25f * (rect.Width * rect.Width + rect.Height * rect.Height));
            // The radius is half the diagonal, e.g. a 6x8 rect gives a radius of 5, so the circle
            // just encloses every corner.
            Vector2 center = new Vector2(rect.X + 0.5f * rect.Width, rect.Y + 0.5f * rect.Height);
            boundingCircle = new Circle(center, radius);

            // The corners are stored in winding order (TL, TR, BR, BL) for the segment tests.
            rectCorners[0] = new Vector2(area.Left, area.Top);
            rectCorners[1] = new Vector2(area.Right, area.Top);
            rectCorners[2] = new Vector2(area.Right, area.Bottom);
            rectCorners[3] = new Vector2(area.Left, area.Bottom);

            // Init the rand engine
            rand = new Random(rect.X + rect.Y + rect.Width + rect.Height);
            nextPeriod = desc.Period + (float)rand.NextDouble() * desc.PeriodRandomness;
            // A random starting phase keeps effects that share a period from all starting
            // together.
            timer = (float)rand.NextDouble() * nextPeriod;

            // Init graphics related data
            InitGraphics();
        }

        void InitGraphics()
        {
            // Make sure the mega-texture has the untextured entry
            renderer.MegaTexture.AddTexture((Texture2D)null);

            // Config the vertex data
            vertices[0] = new VertexPositionColorTexture(Vector3.Zero, Color.White, new Vector2(0, 0));
            vertices[1] = new VertexPositionColorTexture(Vector3.Zero, Color.White, new Vector2(1, 0));
            vertices[2] = new VertexPositionColorTexture(Vector3.Zero, Color.White, new Vector2(0, 1));
            vertices[3] = new VertexPositionColorTexture(Vector3.Zero, Color.White, new Vector2(1, 1));

            indices[0] = 0;
            indices[1] = 1;
            indices[2] = 2;
            // Two triangles, (0,1,2) and (1,2,3), matching the order the vertices are written in
            // GenerateGlitterGeometry.
            indices[3] = 1;
            indices[4] = 2;
            indices[5] = 3;
        }

        public void UnloadContent()
        {
            this.graphics = null;
            this.renderer = null;
            this.desc = null;
            this.rand = null;
        }

        public void Update(float deltaTime)
        {
            if (showing)
            {
                UpdateGlitter(deltaTime);

                // Reset timer
                this.timer = 0.0f;
            }
            else
            {
                this.timer += deltaTime;
                if (this.timer >= this.nextPeriod)
                {
                    StartGlitterMovement();
                }
            }
        }

        public void Render(float deltaTime)
        {
            if (showing)
            {
                // Set effect options
                renderer.Texture = null;
                renderer.World = Matrix.Identity;
                renderer.DiffuseColor = new Vector3(1, 1, 1);
                // Alpha is put back to 1 after the draw so later users of the shared renderer are
                // not left translucent.
                renderer.Alpha = desc.Alpha;

                // Render the quad with indexes
                renderer.DrawIndexedListTriangles(vertices, 0, vertices.Length, indices, 0, 2);

                // Restore the alpha
                renderer.Alpha = 1;
            }
        }

        public void DebugRender(DrawHelper drawer)
        {

        }

        #endregion

        #region Private methods

        void StartGlitterMovement()
        {
            // Set the start position depending on the direction we're going
            pos = boundingCircle.GetPoint(-Dir);

            // Start the effect
            showing = true;
        }

        void UpdateGlitter(float deltaTime)
        {
            // Update the position
            Vector2 dir = Dir;
            pos += deltaTime * desc.Velocity * dir;

            // Finish it if we're done
            bool outside = Vector2.DistanceSquared(pos, boundingCircle.Center) >=
                boundingCircle.Radius * boundingCircle.Radius;
            if (outside)
            {
                FinishGlitterMovement();
                return;
            }

            // Calculate the geometry to draw the quad
            GenerateGlitterGeometry();
        }

        void FinishGlitterMovement()
        {
            showing = false;

            // A new random period is drawn for each cycle, between Period and Period plus
            // PeriodRandomness.
            nextPeriod = desc.Period + (float)rand.NextDouble() * desc.PeriodRandomness;
        }

        void GenerateGlitterGeometry()
        {
            Vector2 dir = Dir;
            Vector2 right = Right;

            float width = desc.Width;
            float radius = boundingCircle.Radius;

            // Calc 2 line segments defined by the endpoints of a line perpendicular to the direction
            // plotted at the end of the glitter
            // One segment will determine where we should stop iterating through the rect, and the other
            // one will determine the point from which we should iterate through the rect
            Vector2 start = pos - 0.5f * width * dir;
            Vector2 end = pos + 0.5f * width * dir;

            Segment2D segmentStart = new Segment2D(start - radius * right, start + radius * right);
            Segment2D segmentEnd = new Segment2D(end - radius * right, end + radius * right);

            // Get the described values for these segments
            float u1, u2;
            bool got1 = GeometryUtils2D.DoIntersect(segmentStart, rectCorners, out u1, out u2);
            float u3, u4;
            bool got2 = GeometryUtils2D.DoIntersect(segmentEnd, rectCorners, out u3, out u4);

            // If at least one of the intersections is missing, then we should hide the quad
            if (!got1 || !got2)
            {
                Vector3 center = new Vector3(pos.X, pos.Y, 0);

                vertices[0].Position = center;
                vertices[1].Position = center;
                vertices[2].Position = center;
                vertices[3].Position = center;

                return;
            }

            // Otherwise find the points that create the quad on both sides
            // This should be fast enough so we calculate it each frame :)
            if (got1)
            {
                if (got2)
                {
                    Vector2 v1 = segmentStart.GetPoint(u1);
                    Vector2 v2 = segmentStart.GetPoint(u2);
                    Vector2 v3 = segmentEnd.GetPoint(u3);
                    Vector2 v4 = segmentEnd.GetPoint(u4);

                    vertices[0].Position = new Vector3(v1.X, v1.Y, 0);
                    vertices[1].Position = new Vector3(v2.X, v2.Y, 0);
                    vertices[2].Position = new Vector3(v3.X, v3.Y, 0);
                    vertices[3].Position = new Vector3(v4.X, v4.Y, 0);
                }
            }
        }

        #endregion
    }
}
