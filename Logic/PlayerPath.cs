using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.Graphics;
using Graphics;
using Shared.Utils;
using Logic.Enemies;

namespace Logic
{
    /// <summary>
    /// This class contains all the logic to create and update the path to be followed by the player's figure.
    /// </summary>
    public class PlayerPath
    {
        #region Constants ---------------------------------

        /// <summary>
        /// The minimum distance required between the user's mouse or finger movement and the last point in the
        /// path to have the new positions considered a backtracking and the point ignored.
        /// </summary>
        public const int MinDistNotToIgnorePoint = 10;

        /// <summary>
        /// Minimum distance movement allowed.
        /// </summary>
        public const float MinPathStep = 1;

        /// <summary>
        /// The z coordinate of the path nodes.
        /// </summary>
        public const float PathZ = 0.0f;

        /// <summary>
        /// The width of the path.
        /// </summary>
        public const float PathWidth = 1;

        #endregion

        #region Private fields ----------------------------

        /// <summary>
        /// Figure that owns this path; its position is the implicit start of every segment, so node
        /// 0 is the first corner after the player and not the player itself.
        /// </summary>
        private Player player;
        /// <summary>
        /// Corners of the route in travel order, last one being the target; consecutive nodes
        /// differ in exactly one coordinate once AddPoint has validated them.
        /// </summary>
        private List<PathNode> nodes = new List<PathNode>();
        /// <summary>
        /// End of the last requested move before adaptation; drawn in the cancelled colour from the
        /// path end to show how far the input reached.
        /// </summary>
        private PathNode lastCancelledPos = new PathNode();

        /// <summary>
        /// Determines if the path being created will happen on top of a web thread (set to true) or on open space
        /// (set to false).
        /// </summary>
        private bool newThreadsPath;

        /// <summary>
        /// Determines if the creation of the path has been finalized, and new threads should be created (when set
        /// to true).
        /// </summary>
        private bool closed;

        /// <summary>
        /// Effect to be used to render the threads that form the path.
        /// </summary>
        private BasicEffect basicEffect;

        /// <summary>
        ///  The associated touch ID if this path was created with touch events.
        /// </summary>
        private int associatedTouchId = -1;

        /// <summary>
        /// Texture of the arrow that denotes the end of a path.
        /// </summary>
        private Texture2D arrowTexture;

        /// <summary>
        /// List of wall enemies.
        /// </summary>
        private List<WallEnemy> walls = new List<WallEnemy>();

        /// <summary>
        /// Vertices used to render the end of path arrow.
        /// </summary>
        VertexPositionColorTexture[] verticesArrow = new VertexPositionColorTexture[4];

        #endregion

        #region Public properties -------------------------

        /// <summary>
        /// Colour of the stretch between the adapted path end and the last requested position.
        /// </summary>
        public Color CancelledThreadColor { get { return Color.Red; } }

        /// <summary>
        /// Returns the player to which this path belongs.
        /// </summary>
        public Player Player { get { return player; } }

        /// <summary>
        /// Returns the family of nodes that make this path.
        /// </summary>
        public List<PathNode> Nodes { get { return nodes; } }

        /// <summary>
        /// Determines if the path being created should be of new threads or follow existing ones. Will set the color
        /// of the path when it is rendered.
        /// </summary>
        public bool NewThreadsPath { get { return newThreadsPath; } set { newThreadsPath = value; } }

        /// <summary>
        /// Determines if the creation of the path has been finalized, and new threads should be created (when set
        /// to true).
        /// </summary>
        public bool Closed { get { return closed; } set { closed = value; } }

        /// <summary>
        ///  The associated touch ID if this path was created with touch events.
        /// </summary>
        public int AssociatedTouchId { get { return associatedTouchId; } set { associatedTouchId = value; } }

        /// <summary>
        /// Target position of the path being created.
        /// </summary>
        public Point Target
        {
            // The target falls back to the player's own position while no nodes exist, so callers
            // always get a usable start point.
            get
            {
                if (nodes.Count > 0)
                {
                    return nodes[nodes.Count - 1].Pos;
                }
                return new Point(player.Pos.X, player.Pos.Y);
            }
        }

        /// <summary>
        /// A path with no nodes means the player has nowhere to go; AddPoint can still start one
        /// from the player's position.
        /// </summary>
        public bool Valid { get { return nodes.Count > 0; } }

        #endregion

        #region Constructor -------------------------------

        /// <summary>
        /// Initialize reads the player's graphics device and canvas, so the player must be fully
        /// set up before a path is built.
        /// </summary>
        public PlayerPath(Player player, Microsoft.Xna.Framework.Content.ContentManager content)
        {
            this.player = player;

            Initialize(content);
        }

        #endregion

        #region Initialization ----------------------------

        private void Initialize(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            // Load the effect.
            basicEffect = new BasicEffect(player.Graphics);
            // Both flags are needed for the ending arrow, which is drawn textured and tinted with
            // the per-vertex thread colour.
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;

            // Load textures.
            arrowTexture = content.Load<Texture2D>("Effects/Thread/FinalLinea");

            // Look for the enemies.
            EnemiesManager enemyMan = player.Canvas.EnemiesManager;
            // Walls are gathered once here, so enemies added to the manager later are never
            // checked by NewPointCrossesWall.
            for (int i = 0; i < enemyMan.NumEnemies; i++)
            {
                BaseEnemy enemy = enemyMan.GetEnemy(i);
                // The type check runs before the cast; an enemy reporting Wall that is not a
                // WallEnemy is skipped, not added as null.
                if (enemy.Type == EcoFishSetupInfo.EnemyType.Wall)
                {
                    WallEnemy wall = enemy as WallEnemy;
                    if (wall != null)
                    {
                        walls.Add(wall);
                    }
                }
            }
        }

        #endregion

        #region Update ---------------------------------

        /// <summary>
        /// Returns a unit direction from the player toward the first node that differs from the
        /// player's position, or zero when none is left.
        /// </summary>
        public Vector2 Update()
        {
            int diffX = 0;
            int diffY = 0;

            // Nodes the player already stands on are consumed here, so reaching a corner moves the
            // target to the next one.
            while (nodes.Count > 0)
            {
                diffX = nodes[0].Pos.X - player.Pos.X;
                diffY = nodes[0].Pos.Y - player.Pos.Y;
                // Only a non-zero offset is kept; normalizing a zero vector would produce NaN
                // components.
                if (diffX != 0 || diffY != 0)
                {
                    break;
                }

                nodes.RemoveAt(0);
            }

            if (nodes.Count == 0)
            {
                return Vector2.Zero;
            }

            // The offset is axis-aligned, so the result is one of (1,0), (-1,0), (0,1) or (0,-1),
            // e.g. (0,-35) becomes (0,-1).
            Vector2 direction = new Vector2(diffX, diffY);
            direction.Normalize();
            return direction;
        }

        #endregion

        #region Initial logic -------------------------

        /// <summary>
        /// Clears the path.
        /// </summary>
        public void Clear()
        {
            // Every flag returns to its open-space default so a fresh path starts as neither
            // new-threads nor closed.
            nodes.Clear();
            newThreadsPath = false;
            closed = false;
            associatedTouchId = -1;
            // With the cancelled position on the player, nothing is drawn in the cancelled colour
            // until the next AddPoint.
            lastCancelledPos.Pos = player.Pos;
        }

        /// <summary>
        /// Computes the total distance in pixels of the path so far.
        /// </summary>
        public float TotalDistance()
        {
            // Segments are measured from the player, so the first node's distance includes the
            // step out of the current position.
            Point from = player.Pos;
            float distance = 0;
            for (int i = 0; i < nodes.Count; i++)
            {
                Point nodePos = nodes[i].Pos;

                int diffX = nodePos.X - from.X;
                int diffY = nodePos.Y - from.Y;
                // Each segment is axis-aligned, so one difference is zero and this equals its
                // length; e.g. from (5,5) to (5,-20) adds 25.
                distance += Math.Abs(diffX + diffY);

                from = nodePos;
            }

            return distance;
        }

        /// <summary>
        /// Resets the last cancelled position to the end of the path.
        /// </summary>
        public void ResetLastCancelledPosition()
        {
            // Moving the cancelled position onto the end hides the cancelled stretch when it is
            // rendered.
            lastCancelledPos.Pos = nodes.Count > 0 ? nodes[nodes.Count - 1].Pos : player.Pos;
        }

        /// <summary>
        /// Starts a path, flushing the information of the previous one.
        /// </summary>
        public void StartNewPath()
        {
            Clear();
        }

        #endregion

        #region Routines to add a new point --------------

        /// <summary>
        /// Add a new point to the path. The new point will be corrected if needed, to satisfy the constraints:
        /// 1) Backtracking by the player is not allowed in open space, or beyond the fully web covered area.
        /// 2) The path should not cross the walls.
        /// 3) The path should not cross itself.
        /// 4) If the path is not making up new threads, the target of the path should be in web covered area.
        /// 5) If the path is being created with new threads, it should end over web.
        /// 6) If the last point is almost collinear to the previous one, it should be ignored.
        /// </summary>
        /// <param name="pt">New point to be added.</param>
        /// <returns>True if the point has been added, false otherwise.</returns>
        public bool AddPoint(Point pt)
        {
            // Get the last position of the path.
            Point last = nodes.Count > 0 ? nodes[nodes.Count - 1].Pos : player.Pos;
            // Previous corner, falling back to the player, gives the direction of the last segment
            // for the merge test below.
            Point prev = nodes.Count > 1 ? nodes[nodes.Count - 2].Pos : player.Pos;
            int prevDiffX = last.X - prev.X;
            int prevDiffY = last.Y - prev.Y;
            int diffX = pt.X - last.X;
            int diffY = pt.Y - last.Y;

            // Avoid touches moving in a vertical or horizontal direction beyond the screen borders.
            if (diffX < -10000000 || diffX > 10000000 || diffY < -10000000 || diffY > 10000000)
            {
                return false;
            }

            // Check if the new point will create a segment to have a 0-length.
            if (diffX == 0 && diffY == 0)
            {
                return false;
            }

            // Set the coordinate with the smaller difference to 0.
            if (Math.Abs(diffX) > Math.Abs(diffY))
            {
                diffY = 0;

                // Avoid a zero coordinate if there is movement.
                if (diffX > 0 && diffX < MinPathStep)
                {
                    diffX = (int)MinPathStep;
                }

                if (diffX < 0 && diffX > -MinPathStep)
                {
                    diffX = (int)-MinPathStep;
                }
            }
            else
            {
                diffX = 0;

                // Avoid a zero coordinate if there is movement.
                if (diffY > 0 && diffY < MinPathStep)
                {
                    diffY = (int)MinPathStep;
                }

                if (diffY < 0 && diffY > -MinPathStep)
                {
                    diffY = (int)-MinPathStep;
                }
            }

            // Store the position to cancel the current point.
            Point cancelledPos = new Point(last.X + diffX, last.Y + diffY);
            lastCancelledPos.Pos = cancelledPos;

            // Adapt the point as needed to follow the constraints stated.
            AdaptNewPoint(ref cancelledPos);

            // Update the movement since adaptation might have changed it.
            diffX = cancelledPos.X - last.X;
            diffY = cancelledPos.Y - last.Y;

            // Update existing last node or add a new one.
            if ((prevDiffX != 0 && diffX != 0) || (prevDiffY != 0 && diffY != 0))
            {
                // The new node lies in the same direction as the previous one, so simply update the last one. This
                // is because no thread changes direction between nodes.
                nodes[nodes.Count - 1].Pos = cancelledPos;
            }
            else
            {
                // Create a node to store the new position, and indicate its entry into the node family.
                nodes.Add(new PathNode(cancelledPos));
            }

            // Check if some of the created nodes are collinear or can be removed.
            RemoveUnnecessaryNodes();

            // Check if the path is valid.
            bool valid = ValidatePath();

            return valid;
        }

        /// <summary>
        /// Moves the last corner to an exact point, but only along the axis of its own segment, so
        /// the path stays axis-aligned.
        /// </summary>
        public bool ForceLastPointPos(Point pt)
        {
            if (nodes.Count == 0)
            {
                return false;
            }

            PathNode last = nodes[nodes.Count - 1];
            Point prev = nodes.Count > 1 ? nodes[nodes.Count - 2].Pos : player.Pos;

            bool canMove = true;

            // A horizontal last segment can only accept a point on the previous corner's row;
            // anything else leaves the node unchanged.
            if (last.Pos.X - prev.X != 0)
            {
                // Force in y.
                canMove = (pt.Y == prev.Y);

                if (canMove)
                {
                    last.Pos = pt;
                }
            }
            else
            {
                // Force in x.
                canMove = (pt.X == prev.X);

                if (canMove)
                {
                    last.Pos = pt;
                }
            }

            return canMove;
        }

        /// <summary>
        /// A path is valid when every segment, starting from the player, changes exactly one
        /// coordinate; zero-length and diagonal segments both fail.
        /// </summary>
        public bool ValidatePath()
        {
            bool valid = true;
            Point prev = player.Pos;

            // Make sure to iterate in the correct order.
            for (int i = 0; i < nodes.Count; i++)
            {
                Point pt = nodes[i].Pos;
                int diffX = pt.X - prev.X;
                int diffY = pt.Y - prev.Y;

                // Once false, valid stays false, yet the loop still walks the remaining nodes.
                valid = valid && ((diffX == 0 && diffY != 0) || (diffX != 0 && diffY == 0));

                prev = pt;
            }

            return valid;
        }

        /// <summary>
        /// Checks if the player is behind the last web thread created, and if so removes the last portion of the player's
        /// path since can't move outside the fully web covered area.
        /// </summary>
        public void CancelOutsideWebMovement()
        {
            // Keeps the longest prefix of nodes lying on web threads and drops everything from the
            // first node off the web.
            WebThread web = player.Canvas.Web;

            // Find the last thread that continues on the web cover area.
            int lastPathInWebIndex = -1;
            // Scanning stops at the first node off the web, so later nodes that land back on the
            // web are still removed.
            for (int i = 0; i < nodes.Count; i++)
            {
                if (!web.PointInWebThread(nodes[i].Pos))
                {
                    break;
                }

                lastPathInWebIndex = i;
            }

            // Set all threads from that one further to the path to be cancelled.
            if (lastPathInWebIndex < 0)
            {
                // Cancel the whole path.
                nodes.Clear();
            }
            else
            {
                // Cancel those up from the index found.
                nodes.RemoveRange(lastPathInWebIndex + 1, nodes.Count - (lastPathInWebIndex + 1));
            }
        }

        /// <summary>
        /// Removes the nodes that do not indicate a change in direction on the path. This happens when some of the
        /// nodes lie on exactly the same line formed by two adjacent nodes.
        /// </summary>
        public void RemoveUnnecessaryNodes()
        {
            // Check each node and test if it is in the middle of the line formed by its previous and past node. If
            // it is, then it does not affect the path.
            Vector2 prev = player.ActorPos;
            // prev starts at the actor's float position, which can differ from the integer player
            // position the rest of the path uses.
            int i = 0;
            // The last node is never examined as a middle point, so the path end is always kept.
            while (i < nodes.Count - 1)
            {
                bool openLine = true;
                Vector2 u = nodes[i].PosAsVect - prev;
                Vector2 v = nodes[i + 1].PosAsVect - prev;
                // Node i is removed when it shares an axis with both prev and the next node, as in
                // prev (0,0), node (0,5), next (0,9), leaving one straight segment.
                if ((v.X == 0 && u.X == 0) || (v.Y == 0 && u.Y == 0))
                {
                    openLine = false;
                }

                if (openLine)
                {
                    prev = nodes[i].PosAsVect;
                    ++i;
                }
                else
                {
                    // i is not advanced after a removal, so the node now at i is checked against
                    // the same prev.
                    nodes.RemoveAt(i);
                }
            }

            // Remove the first node if it corresponds to the player's position, meaning
            // it is not providing new information for the path.
            if (nodes[0].Pos == player.Pos)
            {
                nodes.RemoveAt(0);
            }
        }

        /// <summary>
        /// This method ensures that a new path is created by satisfying the following constraints:
        ///   1. Backtracking shouldn't be allowed when covering open space.
        ///   2. Player shouldn't be allowed to cross walls.
        ///   3. Thread being created shouldn't crossover the threads created by the player or the path itself.
        ///   4. If the path reaches the web, then the point is placed on the crossing point and the path
        ///      is set as a closed one.
        /// </summary>
        /// <param name="pt">Point to adapt.</param>
        private void AdaptNewPoint(ref Point pt)
        {
            // Act based on the type of path to create.
            if (newThreadsPath)
            {
                // Get the last point of the path.
                Point lastInPath = Target;

                // Check backtracking beyond limits, and fix if needed.
                bool backTracking = IsBackTracking(pt);
                // A rejected backward step in open space collapses to the current target, so the
                // path does not grow.
                if (backTracking)
                {
                    // Retrieve the last path position as pt.
                    pt = lastInPath;

                    // Since the point can't go backwards, return here.
                    return;
                }

                // The check uses the current end of the path, not the new point: while that end
                // lies on the web the move is judged by web rules.
                bool stillOnWeb = player.Canvas.Web.PointInWebThread(lastInPath);

                // If still on the web cover area, then no new threads can be created, so adapt the position following
                // the indicated constraints: no crossing with other threads, no stepping on uncovered spaces.
                if (stillOnWeb)
                {
                    AdaptNewPointWhenStillOnWeb(ref pt);
                    return;
                }

                // Outside the web cover area the new point can't cross walls or the player's own threads.
                Point crossPt;
                // Both checks run before the closing test so a blocked move is reset to the target
                // first and cannot close the path through a wall.
                bool crossesWall = NewPointCrossesWall(pt);
                bool crossesThread = NewPointCrossesOwnThread(pt, out crossPt);
                if (crossesWall || crossesThread)
                {
                    pt = lastInPath;
                }

                // Check if the player has got to a point in the web cover area.
                closed = NewPointCrossesThreads(pt, out crossPt);
                if (closed)
                {
                    pt = crossPt;
                }

                // Update the new point so that it continues in the same direction as previous threads. But do so only
                // if the new point is in the same direction as previous one.
                StraightenPath(ref pt);
            }
            else
            {
                // For paths of existing threads, just prevent the path from being created outside the web. Crossing
                // web threads is allowed so no need to check for it.
                AdaptNewPointToWeb(ref pt);
            }
        }

        #endregion

        #region Helper methods for new point creation ----

        /// <summary>
        /// When the path being followed/created by the player does not involve new threads, then just update the point
        /// ensuring the position is always over a web thread. If it is not, just place it over the web line closest
        /// to the point.
        /// </summary>
        /// <param name="pt">Point on the path to be adapted.</param>
        private void AdaptNewPointToWeb(ref Point pt)
        {
            // Points already on a thread are left as they are.
            WebThread web = player.Canvas.Web;

            if (!web.PointInWebThread(pt))
            {
                // The closest web point is accepted only if it shares a row or column with the
                // target; a diagonal jump would break the axis-aligned rule.
                pt = web.FindClosestPointOnWeb(pt);
                Point last = Target;
                if ((pt.X - last.X) * (pt.Y - last.Y) != 0)
                {
                    pt = last;
                }
            }
        }

        /// <summary>
        /// Ensures that player is still on web when creating a path that involves new threads. This means making sure
        /// the new point crosses only the cover web area (beyond the borders if needed), not crossing the 1 pixel wide
        /// lines that form the actors that denote each thread (i.e. only stepping around the vertices that connect
        /// threads), and not going through walls.
        /// </summary>
        /// <param name="pt">New point being added to a path</param>
        private void AdaptNewPointWhenStillOnWeb(ref Point pt)
        {
            // Applies while the path end is still on the web: the new point may stay on the web,
            // enter the uncovered area, or be pulled back.
            WebThread web = player.Canvas.Web;

            // If the point is still on the web area, check the path being created: stepping beyond the cover area, or
            // crossing the threads of the cover web.
            bool pointInWeb = web.PointInWebThread(pt);
            if (!pointInWeb)
            {
                // A point off the web but inside the uncovered area is allowed; that is how a
                // new-threads path leaves the covered area.
                bool insideUncovered = web.PointInsideUncoveredArea(pt);
                if (!insideUncovered)
                {
                    // Stepping beyond the fully covered area. Not allowed.
                    Point lastInPath = Target;
                    pt = lastInPath;
                }
            }
            else
            {
                // Check if the move is following from not lines of player's threads.
                CheckForSteppingInsideWeb(ref pt);
            }
        }

        /// <summary>
        /// Checks if the movement points have crossed another thread.
        /// </summary>
        /// <param name="pt">New point to the path.</param>
        /// <param name="crossPt">Point where it first crosses the web.</param>
        /// <returns>True if crosses any threads, false otherwise</returns>
        private bool NewPointCrossesThreads(Point pt, out Point crossPt)
        {
            // The segment runs from the current target to the proposed point, so only the newly
            // added stretch is tested against the web.
            WebThread web = player.Canvas.Web;

            // Form the segment to analyze movement of the player.
            Point last = Target;
            Segment2D seg = new Segment2D(
                new Vector2(last.X, last.Y),
                new Vector2(pt.X, pt.Y));
            Vector2 cross;
            Thread thread;
            bool crossesThreads = web.DoesSegmentCrossWeb(seg, out cross, out thread);
            if (crossesThreads)
            {
                // Return the exact point of the intersection.
                crossPt = new Point(
                    (int)Math.Round(cross.X),
                    (int)Math.Round(cross.Y));
            }
            else
            {
                // The zero point is a placeholder and is only meaningful when the method returns
                // true.
                crossPt = new Point(0, 0);
            }

            return crossesThreads;
        }

        /// <summary>
        /// Checks if the new point for the path is in backward direction and moves beyond the fully covered limit.
        /// </summary>
        /// <param name="pt">New point for the path being created.</param>
        /// <returns>True if is moving backward beyond limit, false otherwise.</returns>
        private bool IsBackTracking(Point pt)
        {
            // Backtracking is judged against the last segment, or the actor's facing while the
            // path is empty.
            Point last = Target;
            Point prev = nodes.Count > 1 ? nodes[nodes.Count - 2].Pos : player.Pos;

            // If on the web, then there is no problem to backtrack.
            if (player.Canvas.Web.PointInWebThread(last))
            {
                return false;
            }

            // If not on web, then check if it moves forward or backward. The way the movement is found is by
            // means of the dot product between the last movement segment and the newly proposed segment.
            Point newSeg = new Point(pt.X - last.X, pt.Y - last.Y);
            Point lastDir;

            // Check if there are points in the path.
            if (nodes.Count > 0)
            {
                // Use the last segment of the path to compute the backtracking.
                lastDir = new Point(last.X - prev.X, last.Y - prev.Y);
            }
            else
            {
                // Use the actor's direction, which should point towards the last cover area point in this case
                lastDir = new Point((int)Math.Round(player.ActorDir.X), (int)Math.Round(player.ActorDir.Y));
            }

            // Only a strictly negative dot product counts, so a perpendicular turn (dot 0) is
            // allowed, e.g. last (0,10) and new (5,0).
            int dot = lastDir.X * newSeg.X + lastDir.Y * newSeg.Y;
            return (dot < 0);
        }

        /// <summary>
        /// Checks if the segment for the newly proposed path intersects with any of the other lines for the path.
        /// </summary>
        /// <param name="pt">New point being added to the path.</param>
        /// <param name="crossPt">Crossing point between a segment of the path being created and an existing thread.</param>
        /// <returns>True if the new segment crosses the player's threads or the path, false otherwise.</returns>
        private bool NewPointCrossesOwnThread(Point pt, out Point crossPt)
        {
            // The new point shouldn't cross the path - segments created already.
            bool crosses = false;

            // Create the segment associated to the change in position.
            Point last = Target;
            Segment2D seg = new Segment2D(
                new Vector2(last.X, last.Y),
                new Vector2(pt.X, pt.Y));

            // A zero-length move cannot cross anything, and a segment test on it could report
            // spurious hits.
            if (seg.LengthSquared == 0)
            {
                crossPt = new Point(0, 0);
                return false;
            }

            // Determine the last collision point.
            Vector2 collision = new Vector2(0.0f, 0.0f);

            // Check if the player is not crossing the line on the last point of a thread created.
            WebThread web = player.Canvas.Web;

            // Check if it is already on the web: we may be only stepping on the line endings of the web,
            // so skip checking the last thread created by the player.
            bool stillOnWeb = (player.Pos == last);

            int finalIndex = stillOnWeb ? player.CreatedThreads.Count - 1 : player.CreatedThreads.Count;
            // The loop stops at the first crossing; collision keeps that thread's intersection
            // point.
            for (int i = 0; i < finalIndex && !crosses; i++)
            {
                Thread thread = player.CreatedThreads[i];
                crosses = thread.DoesSegmentCrossThread(seg, ref collision); 
            }

            // Check new path against others in the path.
            Vector2 actorPos = player.ActorPos;
            // The last node is excluded because the new segment starts from it and would always
            // touch its own segment.
            for (int i = 0; i < nodes.Count - 1 && !crosses; i++)
            {
                Vector2 nodePos = nodes[i].PosAsVect;
                // Path segments start at the actor's float position, matching
                // RemoveUnnecessaryNodes rather than the integer player position.
                Segment2D pathSegment = new Segment2D(actorPos, nodePos);
                Vector2? intersection;
                crosses = GeometryUtils2D.DoIntersect(seg, pathSegment, out intersection);
                if (crosses)
                {
                    collision = intersection.Value;
                    Point pt2 = new Point((int)Math.Round(collision.X), (int)Math.Round(collision.Y));
                    // Touching the path where it lies on a web thread does not count, so paths may
                    // meet themselves on the web.
                    crosses = !web.PointInWebThread(pt2);
                }
                actorPos = nodePos;
            }

            // Make returned position loose.
            crossPt = new Point((int)Math.Round(collision.X), (int)Math.Round(collision.Y));

            return crosses;
        }
        /// <summary>
        /// If the movement for the new point is still on the web cover area, then check that it does not cross the
        /// lines of the threads that composed it. Only steps around them are allowed, so the new point should lie
        /// on the line that originates that thread and shares a vertex with the previous created point.
        /// </summary>
        /// <param name="pt">Point for the new thread movement.</param>
        private void CheckForSteppingInsideWeb(ref Point pt)
        {
            WebThread web = player.Canvas.Web;

            // Check if both points are on the same line.
            Point last = Target;
            // Threads are collected at both ends so a move along one thread, or onto a
            // neighbouring thread, is recognised without a crossing test.
            List<Thread> threadsAtLast = new List<Thread>();
            List<Thread> threadsAtNew = new List<Thread>();
            web.FindThreads(last, ref threadsAtLast);
            web.FindThreads(pt, ref threadsAtNew);
            
            // Analyze if both points lie on the same line.
            bool stepping = false;
            int j;
            for (int i = 0; i < threadsAtLast.Count && !stepping; i++)
            {
                for (j = 0; j < threadsAtNew.Count && !stepping; j++)
                {
                    // Next and Prev accept moves that turn a corner where two connected threads
                    // meet.
                    stepping = threadsAtLast[i] == threadsAtNew[j] || threadsAtLast[i].Next == threadsAtNew[j] || threadsAtLast[i].Prev == threadsAtNew[j];
                }
            }

            // If both points lie on the same thread or connected threads, so there is no crossing, return now.
            if (stepping)
            {
                return;
            }
            
            // The points lie on different lines, so check if the new proposed point continues in the same direction
            // the other points did.
            bool sameDirection = true;
            Point toNewPt = new Point(pt.X - last.X, pt.Y - last.Y);
            // Every thread at the start point must allow the move: one thread whose inside
            // direction points away is enough to reject it.
            for (int i = 0; i < threadsAtLast.Count && sameDirection != false; i++)
            {
                Point dir = threadsAtLast[i].InsideDirNorm;
                int dprod = dir.X * toNewPt.X + dir.Y * toNewPt.Y;

                // A zero dot product still counts as the same direction, so moves along a thread's
                // own line are accepted.
                sameDirection = (dprod >= 0);
            }

            // If it doesn't head in the same direction, cancel the path.
            if (!sameDirection)
            {
                // The crossing test below still runs after pulling back; with a zero-length
                // segment it is expected to report nothing.
                pt = last;
            }

            // Check if there is a vertex in the crossing path that crosses a line from the web area, excluding the
            // lines of the last thread of the path.
            Segment2D seg = new Segment2D(
                new Vector2(last.X, last.Y),
                new Vector2(pt.X, pt.Y));
            Vector2 collision;
            Thread thread;
            // If the segment crosses a web line, the point is clipped to the crossing so the path
            // stops on the thread it would cut.
            bool crossesWeb = web.DoesSegmentCrossWeb(seg, out collision, out thread);
            if (crossesWeb)
            {
                pt = new Point((int)Math.Round(collision.X), (int)Math.Round(collision.Y));
            }
        }

        /// <summary>
        /// Checks if the new point for the path does not step over any wall.
        /// </summary>
        /// <param name="pt">New position being added to the path.</param>
        /// <returns>True if the new position crosses a wall, false otherwise.</returns>
        private bool NewPointCrossesWall(Point pt)
        {
            Point last = Target;
            Vector2 posLast = new Vector2(last.X, last.Y);
            Vector2 posPt = new Vector2(pt.X, pt.Y);
            // A zero-length move is answered directly; measuring a wall's distance to a point
            // segment is not needed.
            if (Vector2.DistanceSquared(posLast, posPt) == 0)
            {
                return false;
            }

            // Check if it goes over some wall.
            Segment2D moveSeg = new Segment2D(posLast, posPt);
            // Walls are padded by the player's collision radius, so the route must keep the whole
            // figure clear; touching exactly at the radius also counts.
            float radius = player.CollisionCircleRadius;
            for (int i = 0; i < walls.Count; i++)
            {
                float dist = walls[i].MinDistanceToSegment(moveSeg);
                if (dist <= radius)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// If a new point is being added to the path along with existing points, i.e. not on the initial point,
        /// then update the new point to the last point position if it does not face the direction of the thread
        /// being created and is close to it. This avoids threads that are too close together.
        /// </summary>
        /// <param name="pt">Point to be updated.</param>
        private void StraightenPath(ref Point pt)
        {
            // Nothing is straightened before a first corner exists or once the path has closed on
            // the web.
            if (nodes.Count == 0 || closed)
            {
                return;
            }

            // Compute the direction of the nodes at issue; it has to be parallel to the line, so one of the coordinates
            // need to be 0 or no updates are possible.
            Point prev;
            if (nodes.Count == 1)
            {
                prev = player.Pos;
            }
            else
            {
                prev = nodes[nodes.Count - 2].Pos;
            }

            Point last = nodes[nodes.Count - 1].Pos;

            Point dir = new Point(last.X - prev.X, last.Y - prev.Y);
            Point ptToLast = new Point(pt.X - last.X, pt.Y - last.Y);
            // The dot product of the proposed step with the last segment's direction tells whether
            // the point keeps going the same way.
            int prod = ptToLast.X * dir.X + ptToLast.Y * dir.Y;

            // Determine if the point is facing in the same direction. If so, there is no point in updating it.
            if (prod > 0)
            {
                return;
            }

            // Compute the minimum distance from both lines.
            int diff = Math.Abs(ptToLast.X) + Math.Abs(ptToLast.Y);

            // Update it only if the proposed point is close to the parallel line created by the last two nodes.
            if (diff < MinDistNotToIgnorePoint)
            {
                pt = last;
            }
        }

        #endregion

        #region Render functions -------------------------

        /// <summary>
        /// Renders the path.
        /// </summary>
        /// <param name="camera">Camera used to render the scene.</param>
        public void Render(ThreadRenderer renderer, BaseCamera camera)
        {
            // Always use the dashed version to render the path.
            renderer.DashThread = true;

            // Now use the thread renderer for the threads.
            renderer.StartRenderingThreads(camera);

            // Update the number of constant lengths.
            float constLen = 0.0f;

            // Draw the path.
            if (nodes.Count > 0)
            {
                // Segments are drawn from the path end back to the player so the dashing, carried
                // in constLen, stays continuous along the route.
                Color color = GetThreadColor();
                Vector3 pos = new Vector3(nodes[nodes.Count - 1].Pos.X, nodes[nodes.Count - 1].Pos.Y, PathZ);
                Vector3 last = new Vector3(0.0f, 0.0f, 0.0f);
                Vector3 lastLast = pos;
                Vector3 lastNorm = last;
                if (nodes.Count > 1)
                {
                    lastLast = new Vector3(nodes[nodes.Count - 2].Pos.X, nodes[nodes.Count - 2].Pos.Y, PathZ);
                    lastNorm = new Vector3(-(lastLast.Y - pos.Y), lastLast.X - pos.X, 0);

                    // Each component is reduced to 1 when non-zero and 0 otherwise before scaling
                    // by PathWidth.
                    lastNorm.X = Math.Abs(lastNorm.X) > 0.000001f ? lastNorm.X / lastNorm.X : 0.0f;
                    lastNorm.Y = Math.Abs(lastNorm.Y) > 0.000001f ? lastNorm.Y / lastNorm.Y : 0.0f;
                    lastNorm = lastNorm * PathWidth;
                }

                // Walks the corners backward; each step draws from pos back to the corner before
                // it.
                for (int i = nodes.Count - 2; i >= 0; i--)
                {
                    // Create the direction vectors to draw in the proper section the thread.
                    Vector3 lastLastLast = new Vector3(0, 0, 0);
                    Vector3 lastLastNorm = new Vector3(0, 0, 0);
                    // The first node has no earlier corner, so its outgoing normal stays zero and
                    // the player segment is drawn last.
                    if (i > 0)
                    {
                        lastLastLast = new Vector3(nodes[i - 1].Pos.X, nodes[i - 1].Pos.Y, PathZ);
                        lastLastNorm = new Vector3(-(lastLastLast.Y - lastLast.Y), lastLastLast.X - lastLast.X, 0);

                        lastLastNorm.X = Math.Abs(lastLastNorm.X) > 0.000001f ? lastLastNorm.X / lastLastNorm.X : 0.0f;
                        lastLastNorm.Y = Math.Abs(lastLastNorm.Y) > 0.000001f ? lastLastNorm.Y / lastLastNorm.Y : 0.0f;
                        lastLastNorm = lastLastNorm * PathWidth;
                    }

                    // Render the segment
                    Vector3 start = last + lastNorm, end = lastNorm + lastLastNorm;
                    renderer.RenderThread(pos, lastLast,
                        start, end,
                        color,
                        ref constLen);

                    // Move to the next.
                    pos = lastLast;
                    last = lastNorm;
                    lastLast = lastLastLast;
                    lastNorm = lastLastNorm;
                }

                // Render the initial segment to this path.
                lastLast = new Vector3(player.Pos.X, player.Pos.Y, PathZ);
                lastNorm = new Vector3(-(lastLast.Y - pos.Y), lastLast.X - pos.X, 0);
                // A zero-length final segment happens when the first node equals the player
                // position, and its normal cannot be reduced.
                if (lastNorm.LengthSquared() > 0)
                {
                    lastNorm.X = Math.Abs(lastNorm.X) > 0.000001f ? lastNorm.X / lastNorm.X : 0.0f;
                    lastNorm.Y = Math.Abs(lastNorm.Y) > 0.000001f ? lastNorm.Y / lastNorm.Y : 0.0f;
                }
                else
                {
                    // If not the case, directly assign something so that the linear offset is 0 in the thread renderer.
                    lastNorm = new Vector3(1, 0, 0);
                }
                lastNorm = lastNorm * PathWidth;
                // Start and end offsets are equal so the segment meeting the player has no corner
                // bevel at either end.
                Vector3 s = last + lastNorm, e = s;
                renderer.RenderThread(pos, lastLast,
                    s, e,
                    color,
                    ref constLen);
            }

            // The cancelled stretch starts dashing at 0.5, out of phase with the path, which
            // starts at 0.
            float constLenCancelled = 0.5f;
            RenderCancelledPoint(renderer, ref constLenCancelled);

            // Done rendering the threads.
            renderer.EndRenderingThreads();
        }

        private Color GetThreadColor()
        {
            if (!newThreadsPath || closed)
            {
                return Color.LightGreen;
            }
            else
            {
                return Color.Orange;
            }
        }

        private void RenderCancelledPoint(ThreadRenderer renderer, ref float constLen)
        {
            // A closed path hides the cancelled stretch because the route has already reached the
            // web.
            if (closed)
            {
                return;
            }

            Vector2 trueLast;
            if (nodes.Count == 0)
            {
                // With no nodes the stretch is drawn from the actor's float position, as in the
                // other render helpers.
                trueLast = player.ActorPos;
            }
            else
            {
                trueLast = nodes[nodes.Count - 1].PosAsVect;
            }
            Vector2 cancelPos = lastCancelledPos.PosAsVect;

            // This is a squared distance compared to MinPathStep, so anything over one pixel is
            // drawn.
            float distSq = Vector2.DistanceSquared(trueLast, cancelPos);
            if (distSq > MinPathStep)
            {
                Vector3 v1 = new Vector3(trueLast.X, trueLast.Y, PathZ);
                Vector3 v2 = new Vector3(cancelPos.X, cancelPos.Y, PathZ);
                Vector3 n = (v2 - v1);
                // The stretch is a straight segment, so one normal serves both ends.
                Vector3 normal = new Vector3(-n.Y, n.X, 0);
                normal.Normalize();
                normal = normal * PathWidth;

                // Render the segment.
                renderer.RenderThread(v1, v2,
                    normal, normal,
                    CancelledThreadColor,
                    ref constLen);
            }
        }

        /// <summary>
        /// Renders the arrow to denote where the path is going to finish. Used only when creating paths over a web
        /// with newly proposed threads.
        /// </summary>
        /// <param name="camera">Camera used to render the scene.</param>
        private void RenderEndingArrow(BaseCamera camera)
        {
            // Ignore the cases we do not process.
            if (nodes.Count == 0 || !closed)
            {
                // The arrow is drawn only once a path exists and has closed on the web.
                return;
            }

            // Render a quad at the final point of the path.
            float s = 4;
            Point lastA = Target;
            Point lastB = nodes.Count > 1 ? nodes[nodes.Count - 2].Pos : player.Pos;
            Vector2 dir = new Vector2(lastA.X - lastB.X, lastA.Y - lastB.Y);
            // A zero-length last segment would normalize to NaN, which the closed-path check above
            // is expected to rule out.
            dir.Normalize();
            Vector2 normal = new Vector2(-dir.Y, dir.X);

            Color color = GetThreadColor();
            // Vertices alternate sides in triangle-strip order so two triangles cover the quad
            // with the texture's tip at the path end.
            verticesArrow[0].Position = new Vector3(lastA.X + s * normal.X, lastA.Y + s * normal.Y, 0);
            verticesArrow[1].Position = new Vector3(lastA.X - 2 * s * dir.X + s * normal.X, lastA.Y - 2 * s * dir.Y + s * normal.Y, 0);
            verticesArrow[2].Position = new Vector3(lastA.X - s * normal.X, lastA.Y - s * normal.Y, 0);
            verticesArrow[3].Position = new Vector3(lastA.X - 2 * s * dir.X - s * normal.X, lastA.Y - 2 * s * dir.Y - s * normal.Y, 0);

            verticesArrow[0].Color = color;
            verticesArrow[1].Color = color;
            verticesArrow[2].Color = color;
            verticesArrow[3].Color = color;

            verticesArrow[0].TextureCoordinate = new Vector2(1, 0);
            verticesArrow[1].TextureCoordinate = new Vector2(1, 1);
            verticesArrow[2].TextureCoordinate = new Vector2(0, 0);
            verticesArrow[3].TextureCoordinate = new Vector2(0, 1);

            GraphicsDevice device = player.Graphics;
            // Culling is turned off because the winding of the strip depends on the path
            // direction.
            device.RasterizerState = RasterizerState.CullNone;
            basicEffect.Texture = arrowTexture;
            camera.SetBasicEffect(basicEffect);
            basicEffect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, verticesArrow, 0, 2);
        }

        #endregion
    }
}
