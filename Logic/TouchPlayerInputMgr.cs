/*
 * Turns presses and taps into a path the player follows, and each frame writes that path's
 * steering direction into the caller's PlayerInputs. A press near the player starts a path that
 * traces the finger to draw new threads. A press near an existing thread instead builds two
 * candidate routes along the web, one walking each thread's Prev chain and one walking its Next
 * chain, and keeps the shorter. While the finger stays down, Update extends a new-thread path with
 * finger positions converted to discretized world coordinates; on release one extrapolated point
 * is added. Taps toggle pause, and a quick second tap cancels. Render draws the path and spawns
 * pulsing waves at its target.
 */
namespace Logic
{
	using System;

	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

    using EcoFishSetupInfo;
    using Shared.Graphics;
    using Shared.Input;
    using Shared.Utils;
	using Graphics;

    /// <summary>
    /// Init must run before Activate, Update or Render, because those dereference the player,
    /// camera, effect and scratch paths that Init assigns; UnloadContent undoes Init's event
    /// subscriptions.
    /// </summary>
    public class TouchPlayerInputMgr
    {
        #region THRESHOLD VALUES
        /// <summary>
        /// Radius in world units around the player within which a press starts a new-threads path;
        /// OnLeftMouseButtonPressed doubles it while the player is already creating a thread.
        /// </summary>
        public const float MaxDistanceInUnitsToConsiderClosePoint = 25.0f;
        /// <summary>
        /// A press farther than this from the closest point on the web is ignored.
        /// </summary>
        public const float MaxDistanceInUnitsToConsiderCloseToThread = 50.0f;
        /// <summary>
        /// World positions from touches are snapped to multiples of this grid step.
        /// </summary>
        public const float PositionDiscretizationValue = 5.0f;
        /// <summary>
        /// A tap counts as the second tap of a double tap if it comes no later than this many
        /// seconds after the previous tap or cancellation.
        /// </summary>
        public const float MaxTimeBetweenTapsToConsiderDoubleTap = 0.25f;
        /// <summary>
        /// Presses and taps in the first fraction of a second after Activate are ignored.
        /// </summary>
        public const float TimeSinceActivationToStart = 0.05f;
        /// <summary>
        /// Seconds between successive target waves spawned by RenderTargetPoint.
        /// </summary>
        public const float TimeToGenerateANewWaveInTargetPt = 0.65f;
        /// <summary>
        /// Taps are ignored for this long after a path starts, so the tap that begins a path cannot
        /// also pause it.
        /// </summary>
        public const float TimeSinceThreadStartedToAllowPause = 0.5f;
        #endregion

        #region CONSTANTS
        /// <summary>
        /// The player may stay on the same position for up to this many consecutive updates before
        /// the movement is cancelled; the cancel happens on the eleventh.
        /// </summary>
        private const int MaxTicksStuck = 10;
        private const int NumDiscardedTouchesKept = 3;
        /// <summary>
        /// Seconds of finger motion extrapolated past the last touch when the finger is lifted
        /// while drawing a thread.
        /// </summary>
        private const float TimeToSimulateLastTouch = 0.06f;
        /// <summary>
        /// Size of the ring of recent finger velocity samples averaged by
        /// GetNextPointAccordingToSpeeds.
        /// </summary>
        private const int NumTrackedFingerSpeeds = 5;
        #endregion

        #region ATTRIBUTES
        private float MaxDistanceToConsiderClosePoint;
        /// <summary>
        /// Squared radii are precomputed so they can be compared directly against
        /// Vector2.DistanceSquared without a square root.
        /// </summary>
        private float MaxDistanceToConsiderClosePointSq = MaxDistanceInUnitsToConsiderClosePoint * MaxDistanceInUnitsToConsiderClosePoint;
        private float MaxDistanceToConsiderCloseToThread = MaxDistanceInUnitsToConsiderCloseToThread;
        private float MaxDistanceToConsiderCloseToThreadSq = MaxDistanceInUnitsToConsiderCloseToThread * MaxDistanceInUnitsToConsiderCloseToThread;

        private LightFishCamera camera;
        private InputManager inputManager;
        private ParticleSystemManager particleSystemMgr;
        private Player player;

        // State of the TouchPlayerInputMgr
        private bool active = false;
        private bool paused = false;
        /// <summary>
        /// Starts the TimeSinceActivationToStart grace period; reset to zero by Activate.
        /// </summary>
        private float timeSinceActivation = 0;
        /// <summary>
        /// The large starting value keeps the first tap from being read as a double tap.
        /// </summary>
        private float timeSinceLastTap = 1000;
        /// <summary>
        /// Starting at the threshold means the first rendered frame with a path spawns a wave at
        /// once.
        /// </summary>
        private float timeSinceLastWave = TimeToGenerateANewWaveInTargetPt;
        private float timeSinceThreadStarted = 0;

        // Info for the user's movement
        private Point lastPlayerPos = new Point(0, 0);
        /// <summary>
        /// The path being followed; null means no movement. It always points to one of the three
        /// reusable PlayerPath instances below, never to a separately allocated path.
        /// </summary>
        private PlayerPath currPath;
        
        // Info for the target point
        private BasicEffect effect;
        private WaveSystemDesc targetPtWaveDesc;
        private WaveSystemDesc targetClosedPathWaveDesc;
        /// <summary>
        /// Last wave spawned at the target, kept so it can follow a moving target and be hidden
        /// when the path ends.
        /// </summary>
        private WaveSystem lastWave;
        private int ticksStuck = 0;

        // Temporary variables for calculating
        private PlayerPath left;
        /// <summary>
        /// left and right are reused for every route-through-threads search and newThreadsPath for
        /// every drawn thread, so starting a new route overwrites any currPath that points to the
        /// same instance.
        /// </summary>
        private PlayerPath right;
        private PlayerPath newThreadsPath;

        // Touch info
        private int[] discardedTouchIds = new int[NumDiscardedTouchesKept] { -1, -1, -1 };
        
        /// <summary>
        /// Index 0 holds the newest velocity sample in world units per second; older samples shift
        /// toward the end.
        /// </summary>
        private Vector2[] lastFingerSpeeds = new Vector2[NumTrackedFingerSpeeds];
        private Vector2 lastTouchPos = Vector2.Zero;
        #endregion

        #region PROPERTIES
        public LightFishCamera Camera
        {
            get
            {
                return camera;
            }
            set
            {
                camera = value;
            }
        }

        public InputManager InputManager
        {
            get
            {
                return inputManager;
            }
            set
            {
                inputManager = value;
            }
        }

        public Player Player
        {
            get
            {
                return player;
            }
            set
            {
                player = value;
            }
        }

        /// <summary>
        /// Reads through player, so it is only usable while a player is assigned.
        /// </summary>
        private GraphicsDevice Graphics
        {
            get
            {
                return player.Graphics;
            }
        }

        /// <summary>
        /// Falls back to the player's own position when there is no path.
        /// </summary>
        private Point TargetPos
        {
            get
            {
                if (currPath == null)
                {
                    return player.Pos;
                }
                return currPath.Target;
            }
        }
        
        public PlayerPath CurrentPath
        {
            get
            {
                return currPath;
            }
        }

        public bool Active 
        {
            get 
            {
                return active;
            }
        }

        public bool Paused
        {
            get
            {
                return paused;
            }
        }
        #endregion

        #region CONSTRUCTORS
        public TouchPlayerInputMgr()
        {
            InitDebugInfo();
        }
        #endregion

        #region INITIALIZATION
        /// <summary>
        /// Wires the manager to the game objects, allocates the three reusable paths and the target
        /// effect, and subscribes to tap, mouse-press, player-killed and area-filled events. The
        /// gesture manager singleton is created if none exists yet, so calling Init more than once
        /// subscribes the handlers more than once.
        /// </summary>
        public void Init(Player player, Microsoft.Xna.Framework.Content.ContentManager content, InputManager inputManager, LightFishCamera camera, ParticleSystemManager particleSystemMgr)
        {
            float screenWidth = player.Graphics.PresentationParameters.BackBufferWidth;
            float worldWidth = camera.Width;

            this.player = player;
            this.inputManager = inputManager;
            this.camera = camera;
            this.particleSystemMgr = particleSystemMgr;

            left = new PlayerPath(player, content);
            right = new PlayerPath(player, content);
            newThreadsPath = new PlayerPath(player, content);

            effect = new BasicEffect(this.Graphics);

            effect.DiffuseColor = new Vector3(1, 1, 1);
            effect.VertexColorEnabled = true;
            effect.TextureEnabled = false;

            CreateTargetPointWaveDesc();

            if (CustomGestureManager.Instance == null)
            {
                CustomGestureManager.Create();
            }

            CustomGestureManager.Instance.TapEvent += OnTapGesture;
            InputManager.LeftMouseButtonPressedEvent += OnLeftMouseButtonPressed;

            player.PlayerKilledEvent += OnPlayerKilled;
            player.PlayerFilledSpaceEvent += OnPlayerFillsArea;
        }

        /// <summary>
        /// Removes every subscription made in Init and drops the references; after this, Update or
        /// Render would fail on the null fields unless Init is called again.
        /// </summary>
        public void UnloadContent() 
        {
            if (CustomGestureManager.Instance != null)
            {
                CustomGestureManager.Instance.TapEvent -= OnTapGesture;
            }
            player.PlayerKilledEvent -= OnPlayerKilled;
            player.PlayerFilledSpaceEvent -= OnPlayerFillsArea;

            InputManager.LeftMouseButtonPressedEvent -= OnLeftMouseButtonPressed;
            
            camera = null;
            inputManager = null;
            player = null;

            left = null;
            right = null;
            newThreadsPath = null;
            currPath = null;
        }

        /// <summary>
        /// Both wave descriptions share one colour ramp that fades from transparent to bright blue
        /// and back. The closed-path variant is cloned from the target-point one and then given a
        /// longer life, later fade and faster expansion.
        /// </summary>
        private void CreateTargetPointWaveDesc()
        {
            targetPtWaveDesc = new WaveSystemDesc();
            targetPtWaveDesc.Name = "Target Point Wave Desc";

            targetPtWaveDesc.EmitterDuration = 0.1f;
            targetPtWaveDesc.EmitterGenerationFrequency = 1;
            targetPtWaveDesc.FadeOutStartTime = 0.25f;
            targetPtWaveDesc.FadeOutDuration = 0.15f;
            targetPtWaveDesc.WaveDuration = 0.5f;
            targetPtWaveDesc.WaveSize = 2;
            targetPtWaveDesc.WaveSpeed = 60;

            targetClosedPathWaveDesc = targetPtWaveDesc.Clone();
            targetClosedPathWaveDesc.Name = "Target Closed Path Wave Desc";
            targetClosedPathWaveDesc.FadeOutStartTime = 0.5f;
            targetClosedPathWaveDesc.FadeOutDuration = 0.25f;
            targetClosedPathWaveDesc.WaveDuration = 0.75f;
            targetClosedPathWaveDesc.WaveSpeed = 75;

            Vector4[] colors = new Vector4[5]{
                    new Vector4(0, 0, 0, 0),
                    new Vector4(0.3f, 0.5f, 0.75f, 1),
                    new Vector4(0.5f, 0.8f, 1, 1),
                    new Vector4(0.3f, 0.5f, 0.75f, 1),
                    new Vector4(0, 0, 0, 0)
            };
            targetClosedPathWaveDesc.WaveColors = colors;

            // The same array instance is assigned to both descriptions, so changing an element of
            // one changes the other.
            targetPtWaveDesc.WaveColors = colors;
        }
        #endregion

        #region UNITY FUNCTIONS
        // AUXILIAR
        private void InitDebugInfo()
        {
        }
        #endregion

        /// <summary>
        /// Raised by CancelMovement when a path that was not a new-threads path ends; the handler
        /// receives the player, and currPath is already null by then.
        /// </summary>
        public event PlayerDelegate FinishedMovementThroughThreads;
        /// <summary>
        /// Raised by CancelMovement when a path still flagged as a new-threads path ends.
        /// </summary>
        public event PlayerDelegate FinishedMovementNewThreads;
        /// <summary>
        /// Raised only when a single tap switches movement into the paused state, not when it
        /// resumes.
        /// </summary>
        public event PlayerDelegate PlayerPausesMovement;
        /// <summary>
        /// Raised after a double tap has already cancelled the movement, so FinishedMovement events
        /// fire first.
        /// </summary>
        public event PlayerDelegate PlayerCancelsMovement;

        #region PUBLIC FUNCTIONS
        /// <summary>
        /// Does nothing if already active. CancelMovement sets timeSinceLastTap to zero, so it is
        /// overwritten afterwards with a large value to keep the first tap after activation from
        /// counting as a double tap.
        /// </summary>
        public void Activate()
        {
            if (active)
            {
                return;
            }

            active = true;
            CancelMovement();
            timeSinceLastTap = 1000;

            timeSinceActivation = 0;
        }

        /// <summary>
        /// Ends any current path, raising the matching FinishedMovement event if one existed.
        /// </summary>
        public void Deactivate()
        {
            active = false;
            CancelMovement();
        }

        /// <summary>
        /// Deactivate runs first so that Activate's early return for an already active manager does
        /// not skip re-initialization.
        /// </summary>
        public void Reset()
        {
            Deactivate();
            Activate();
        }
        
        /// <summary>
        /// Advances the timers, extends a path being drawn, checks whether the player is stuck,
        /// then fills playerInput from the current path. When there is no path, or the path is
        /// paused, every direction is zeroed so the player stops. A following path whose Update
        /// returns a zero direction is treated as finished and cancelled; a new-threads path is
        /// kept even with zero direction because it may still grow.
        /// </summary>
        public void Update(float dt, ref PlayerInputs playerInput)
        {
            if (!active) 
            {
                return;
            }

            // Requires Init to have created the gesture manager instance.
            CustomGestureManager.Instance.Update(dt);

            timeSinceLastTap += dt;
            timeSinceActivation += dt;
            timeSinceThreadStarted += dt;

            UpdateCreatingThread(dt);

            CheckPlayerStuck();

            if (currPath != null)
            {
                // The player automatically creates threads
                playerInput.createNewThread = currPath.NewThreadsPath;

                // If we're not dragging the path, stop adding temporary points and start fixing them
                if (!inputManager.LeftMouseButtonPressed)
                {
                    // Called each frame without a press, so released paths stop keeping temporary
                    // points.
                    currPath.ResetLastCancelledPosition();
                }

                // Update path and movement direction if not paused
                if (!paused)
                {
                    Vector2 direction = currPath.Update();
                    playerInput.movDirection = direction;
                    playerInput.thumbDirection = direction;
                    playerInput.direction = direction;

                    // Cancelling here clears currPath, but this frame's playerInput already holds
                    // the zero direction.
                    if (direction.LengthSquared() == 0 && !currPath.NewThreadsPath)
                    {
                        CancelMovement();
                    }
                }
                else
                {
                    playerInput.movDirection = Vector2.Zero;
                    playerInput.thumbDirection = Vector2.Zero;
                    playerInput.direction = Vector2.Zero;
                }
            }
            else
            {
                playerInput.createNewThread = false;
                playerInput.movDirection = Vector2.Zero;
                playerInput.thumbDirection = Vector2.Zero;
                playerInput.direction = Vector2.Zero;
            }
        }

        /// <summary>
        /// Spawns or moves the target wave and draws the path when one exists. With no path it
        /// makes the lingering wave fully transparent and rewinds the wave timer so the next path's
        /// first frame spawns a new wave immediately.
        /// </summary>
        public void Render(float dt)
        {
            if (!active)
            {
                return;
            }

            if (currPath != null)
            {
                Point target = TargetPos;
                RenderTargetPoint(new Vector2(target.X, target.Y), dt);
                currPath.Render(player.Canvas.ThreadRenderer, camera);
            } 
            else
            {
                if (lastWave != null)
                {
                    lastWave.Tint = new Vector4(0, 0, 0, 0);
                    lastWave = null;
                }
                timeSinceLastWave = TimeToGenerateANewWaveInTargetPt;
            }
        }

        public void DebugRender(DrawHelper drawer)
        {
        }

        /// <summary>
        /// Grows a new-threads path while the finger is held, appending the finger's world position
        /// and recording its velocity. On the first frame after release it appends one point
        /// extrapolated from recent velocity; if that still does not close the path, the path is
        /// converted into an ordinary following path. Closed or non-drawing paths are left
        /// untouched.
        /// </summary>
        private void UpdateCreatingThread(float deltaTime) 
        {
            if (currPath == null || !currPath.NewThreadsPath)
            {
                return;
            }

            if (currPath.Closed)
            {
                return;
            }

            Point p = InputManager.MousePos;

            if (!InputManager.LeftMouseButtonPressed)
            {
                Point nextPos = GetNextPointAccordingToSpeeds();
                currPath.AddPoint(nextPos);

                if (!currPath.Closed)
                {
                    // After this call the path is no longer flagged as a new-threads path, so
                    // later frames return early above and the release branch runs only once.
                    CancelOutsideWebMovement();
                }
                return;
            }

            Vector2 pos = ConvertToWorldPos(new Vector2(p.X, p.Y));
            Point realPos = new Point((int)pos.X, (int)pos.Y);

            currPath.AddPoint(realPos);

            UpdateFingerSpeed(deltaTime, pos);
        }

        /// <summary>
        /// Clears pause and the path, then raises the FinishedMovement event that matches the path
        /// kind. Resetting timeSinceLastTap to zero means a tap within
        /// MaxTimeBetweenTapsToConsiderDoubleTap after any cancellation is treated as a double tap.
        /// </summary>
        private void CancelMovement()
        {
            // Both flags are captured before currPath is cleared, because the event choice depends
            // on them.
            bool finishedMovement = currPath != null;
            bool newThreadMovement = (currPath != null && currPath.NewThreadsPath);

            paused = false;
            timeSinceLastTap = 0;

            currPath = null;

            if (finishedMovement)
            {
                if (newThreadMovement && FinishedMovementNewThreads != null)
                {
                    FinishedMovementNewThreads.Invoke(player);
                }
                else if (!newThreadMovement && FinishedMovementThroughThreads != null)
                {
                    FinishedMovementThroughThreads.Invoke(player);
                }
            }
        }

        /// <summary>
        /// Lets the path discard what lies outside the web; if no nodes remain the whole movement
        /// is cancelled, otherwise the path stops being a drawing path and is detached from the
        /// touch.
        /// </summary>
        private void CancelOutsideWebMovement()
        {
            if (currPath != null)
            {
                // If there could not be created any valid temporary points, the movement is canceled
                currPath.CancelOutsideWebMovement();

                if (currPath.Nodes.Count == 0)
                {
                    CancelMovement();
                    return;
                }

                currPath.NewThreadsPath = false;
                currPath.AssociatedTouchId = -1;
            }
        }

        /// <summary>
        /// Counts consecutive updates in which the player has not moved while following a
        /// non-empty, unpaused path. Paused paths, empty paths and open paths still being drawn are
        /// exempt because a stationary player is expected there. Any movement or exemption resets
        /// the counter and records the current position.
        /// </summary>
        private void CheckPlayerStuck()
        {
            if (currPath == null ||
                currPath.Nodes.Count == 0 ||
                paused ||
                (currPath.NewThreadsPath && !currPath.Closed) ||
                lastPlayerPos.X != player.Pos.X ||
                lastPlayerPos.Y != player.Pos.Y)
            {
                ticksStuck = 0;
                lastPlayerPos = player.Pos;
                return;
            }

            ticksStuck++;

            // With MaxTicksStuck at 10 the cancel happens on the eleventh consecutive stationary
            // update.
            if (ticksStuck > MaxTicksStuck)
            {
                ticksStuck = 0;
                CancelMovement();
            }
        }

        /// <summary>
        /// Sets currPath to a route from the player along the web to target, or leaves currPath
        /// unchanged if the player is creating a thread or either direction fails to reach the
        /// target. If the target lies on the player's current thread, the route is the target
        /// alone. Otherwise both directions are built and the shorter total distance wins, with
        /// ties going to the right path. The player's canvas position must list at least one
        /// thread, since index 0 is read without a check.
        /// </summary>
        public void CreatePathThroughThread(Point target)
        {
            if (player.CreatingThread)
            {
                return;
            }

            // We create a left and right path with the points in those threads.
            // When we find the threads that have an intersection with the given position, we create the path in the temporary path,
            // then we select the minimum path and use it in the player
            // Note: this could be changed depending on the expected behaviour, and maybe taking better dcisions (presse path, curvature, etc.)
            CanvasPoint canvaspt = player.CanvasPos;
            Thread playerThread = canvaspt.threads[0];


            if (playerThread.PointInThread(target))
            {
                left.StartNewPath();
                left.AddPoint(target);
                // Forcing the last point's position makes the path end exactly on target instead
                // of at an adjusted position chosen by AddPoint.
                left.ForceLastPointPos(target);
                currPath = left;
                return;
            }

            bool foundLeft = CreateLeftPathTroughThreadsToPoint(target, ref left);
            bool foundRight = CreateRightPathTroughThreadsToPoint(target, ref right);

            // Both directions must succeed; a failure in either is logged and no path is assigned,
            // even if the other direction found the target.
            if (!foundLeft || !foundRight)
            {
                Log.WriteErrorLine("Couldn't find path to target (" + target.X + ", " + target.Y + ") point");
                Log.WriteErrorLine("Player pos = (" + canvaspt.pos.X + ", " + canvaspt.pos.Y + ") - " + canvaspt.threads.Count + " threads");
                Log.WriteErrorLine("Thread: " + playerThread.StartPoint + " -> " + playerThread.EndPoint + ", prev = " + playerThread.Prev + ", next = " + playerThread.Next);
                return;
            }

            float distLeft = left.TotalDistance();
            float distRight = right.TotalDistance();

            if (distLeft < distRight)
            {
                currPath = left;
            }
            else
            {
                currPath = right;
            }
        }

        // The points in the left path are the start points for the threads and ONE point inside the thread that has the target point
        // For example, if the player starts in thread 0, and the target is in thread 4:
        // 0.P1 -> 0.start (P2) -> 1.start (P3) -> 2.start (P4) -> 3.start (P5) -> 4.PT
        private bool CreateLeftPathTroughThreadsToPoint(Point target, ref PlayerPath left)
        {
            // Walks the Prev chain from the player's thread, adding each visited thread's start
            // point, until a thread containing target is reached. The walk stops with false if the
            // chain ends in null or loops back to the player's thread, so in a ring of N threads
            // at most N start points are added. The thread the player stands on is never tested
            // for the target here; CreatePathThroughThread handles that case first.
            left.StartNewPath();

            CanvasPoint canvasPt = player.CanvasPos;
            Thread playerThread = canvasPt.threads[0]; // Thread where the player is standing on
            Thread currThread = playerThread;
            bool foundThread = false;

            do
            {
                left.AddPoint(currThread.StartPoint);
                currThread = currThread.Prev;

                if (currThread != null && currThread.PointInThread(target))
                {
                    left.AddPoint(target);
                    left.ForceLastPointPos(target);
                    foundThread = true;
                }
            } while (!foundThread && currThread != null && currThread != playerThread);

            if (!foundThread)
            {
                Log.WriteLine("Couldn't find a thread where the point is!");
                if (currThread == null)
                {
                    Log.WriteErrorLine("The thread the player is on finishes on a null thread!");
                }
                else
                {
                    Log.WriteErrorLine("The thread the player is on returns to itself before finding the given thread pos!");
                }
            }

            return foundThread;
        }

        // The points in the right path are the end points for the threads and ONE point inside the thread that has the target point
        // For example, if the player starts in thread 0, and the target is in thread 4:
        // 0.P1 -> 0.end (P2) -> 1.end (P3) -> 2.end (P4) -> 3.end (P5) -> 4.PT
        private bool CreateRightPathTroughThreadsToPoint(Point target, ref PlayerPath right)
        {
            // Mirror of the left search using EndPoint and the Next chain, with the same stop
            // conditions and the same limit of one visit per thread in a ring.
            right.StartNewPath();

            CanvasPoint canvasPt = player.CanvasPos;
            Thread playerThread = canvasPt.threads[0]; // Thread where the player is standing on
            Thread currThread = playerThread;
            bool foundThread = false;

            do
            {
                right.AddPoint(currThread.EndPoint);
                currThread = currThread.Next;

                if (currThread != null && currThread.PointInThread(target))
                {
                    right.AddPoint(target);
                    right.ForceLastPointPos(target);
                    foundThread = true;
                }
            } while (!foundThread && currThread != null && currThread != playerThread);

            if (!foundThread)
            {
                Log.WriteLine("Couldn't find a thread where the point is!");
                if (currThread == null)
                {
                    Log.WriteErrorLine("The thread the player is on finishes on a null thread!");
                }
                else
                {
                    Log.WriteErrorLine("The thread the player is on returns to itself before finding the given thread pos!");
                }
            }

            return foundThread;
        }

        /// <summary>
        /// Finds the closest point on the web to pos, truncating pos to integers for the lookup,
        /// and returns it through threadPos even when the result is false. The distance test uses
        /// the untruncated pos and includes the boundary.
        /// </summary>
        public bool IsCloseToThread(Vector2 pos, out Vector2 threadPos)
        {            
            Point tPos = player.Canvas.Web.FindClosestPointOnWeb(new Point((int)pos.X, (int)pos.Y));
            threadPos = new Vector2(tPos.X, tPos.Y);
            float distSq = Vector2.DistanceSquared(pos, threadPos);

            return distSq <= MaxDistanceToConsiderCloseToThreadSq;
        }

        /// <summary>
        /// Maps a screen pixel to world space by centring it, scaling to the camera's world size
        /// and offsetting by the camera position, then snapping to the grid. For example, with an
        /// 800x480 back buffer, a 400x240 world view and the camera at (100, 50), a touch at (600,
        /// 120) becomes (200, -120), then (0.25, -0.25), then (200, -10), which is already on the
        /// 5-unit grid.
        /// </summary>
        private Vector2 ConvertToWorldPos(Vector2 screenPos)
        {
            Vector2 pos = new Vector2();
            
            float screenWidth = this.Graphics.PresentationParameters.BackBufferWidth;
            float screenHeight = this.Graphics.PresentationParameters.BackBufferHeight;
            float worldWidth = camera.Width;
            float worldHeight = camera.Height;
            float camX = camera.Pos.X;
            float camY = camera.Pos.Y;

            // Origin moved to the centre of the screen
            pos.X = screenPos.X - 0.5f * screenWidth;
            pos.Y = screenPos.Y - 0.5f * screenHeight;

            // [-0.5, 0.5]
            pos.X = pos.X / screenWidth;
            pos.Y = pos.Y / screenHeight;

            // [(-worldWidth / 2, -worldHeight / 2), (worldWidth / 2, worldHeight / 2)]
            pos.X = pos.X * worldWidth + camX;
            pos.Y = pos.Y * worldHeight + camY;

            pos = DiscretizePosition(pos);
            return pos;
        }

        /// <summary>
        /// Snaps each coordinate to the nearest multiple of PositionDiscretizationValue. For
        /// example, (12.4, 13) becomes (2.48, 2.6), rounds to (2, 3) and returns (10, 15).
        /// Math.Round uses round-half-to-even by default, so 12.5 goes to 10 while 17.5 goes to 20.
        /// </summary>
        private Vector2 DiscretizePosition(Vector2 pos)
        {
            pos.X = pos.X / TouchPlayerInputMgr.PositionDiscretizationValue;
            pos.Y = pos.Y / TouchPlayerInputMgr.PositionDiscretizationValue;

            pos.X = (float)Math.Round(pos.X);
            pos.Y = (float)Math.Round(pos.Y);

            pos.X = pos.X * TouchPlayerInputMgr.PositionDiscretizationValue;
            pos.Y = pos.Y * TouchPlayerInputMgr.PositionDiscretizationValue;
            return pos;
        }

        /// <summary>
        /// Accumulates time and, once it passes TimeToGenerateANewWaveInTargetPt, spawns a wave at
        /// pos; in between, the most recent wave is moved to follow pos. Spawning reads currPath,
        /// which Render only calls this with when a path exists. Closed paths and following paths
        /// use the longer, faster wave; open paths still being drawn use the short one.
        /// </summary>
        public void RenderTargetPoint(Vector2 pos, float dt)
        {
            timeSinceLastWave += dt;

            if (timeSinceLastWave > TimeToGenerateANewWaveInTargetPt)
            {
                WaveSystemDesc waveDesc = (currPath.Closed || !currPath.NewThreadsPath) ? targetClosedPathWaveDesc : targetPtWaveDesc;
                lastWave = particleSystemMgr.CreateWaveSystem(waveDesc, new Vector3(pos.X, pos.Y, 0));
                timeSinceLastWave = 0;
            }
            else if (lastWave != null)
            {
                lastWave.Pos = new Vector3(pos.X, pos.Y, 0);
            }
        }

        /// <summary>
        /// Clears the velocity history and anchors lastTouchPos at the press point, so the first
        /// velocity sample measures motion from where the finger landed instead of from an earlier
        /// touch.
        /// </summary>
        private void ResetFingerInfo(Vector2 initialPos)
        {
            for (int i = 0; i < NumTrackedFingerSpeeds; ++i)
            {
                lastFingerSpeeds[i] = Vector2.Zero;
            }

            lastTouchPos = initialPos;
        }

        /// <summary>
        /// Converts the displacement since the previous sample into units per second, shifts the
        /// history one slot toward older entries and stores the new sample at index 0.
        /// </summary>
        private void UpdateFingerSpeed(float deltaTime, Vector2 pos)
        {
            Vector2 currSpeed = (1.0f / deltaTime) * (pos - lastTouchPos);

            // Discard the oldest calculation
            for (int i = NumTrackedFingerSpeeds - 1; i >= 1; --i)
            {
                lastFingerSpeeds[i] = lastFingerSpeeds[i - 1];
            }

            lastFingerSpeeds[0] = currSpeed;

            lastTouchPos = pos;
        }

        /// <summary>
        /// Predicts where the finger would be TimeToSimulateLastTouch seconds after release by
        /// averaging the five velocity samples, scaling by that time and keeping only the dominant
        /// axis. For example, an average of (200, -50) units per second gives an offset of (12,
        /// -3), which becomes (12, 0) added to the last node. Equal magnitudes pick the Y axis, and
        /// slots still zero after a reset pull the average down. An empty or missing path yields
        /// the default point (0, 0).
        /// </summary>
        private Point GetNextPointAccordingToSpeeds()
        {
            if (currPath == null || currPath.Nodes.Count == 0)
            {
                return new Point();
            }

            Vector2 avgSpeed = lastFingerSpeeds[0];

            for (int i = 1; i < lastFingerSpeeds.Length; ++i)
            {
                avgSpeed += lastFingerSpeeds[i];
            }

            avgSpeed *= 1.0f / NumTrackedFingerSpeeds;

            Vector2 offset = TimeToSimulateLastTouch * avgSpeed;

            if (Math.Abs(offset.X) > Math.Abs(offset.Y))
            {
                offset = new Vector2((float)Math.Round(offset.X), 0);
            }
            else
            {
                offset = new Vector2(0, (float)Math.Round(offset.Y));
            }

            Point lastPtPos = currPath.Nodes[currPath.Nodes.Count - 1].Pos;
            Point p = new Point(lastPtPos.X + (int)offset.X, lastPtPos.Y + (int)offset.Y);

            return p;
        }

        #endregion

        #region CALLBACKS
        /// <summary>
        /// Decides what a new press means. Near the player it starts a new-threads path at the
        /// press. Otherwise, if it lands near a thread, it builds a route to the closest web point
        /// and keeps the previous path if no route can be built. Presses during the activation
        /// grace period, or far from both the player and the web, are ignored.
        /// </summary>
        public void OnLeftMouseButtonPressed(object sender, MouseEventArgs args)
        {
            if (!active || timeSinceActivation < TimeSinceActivationToStart)
            {
                Log.WriteLine("Touch discarded because the input manager is not currently active or it's not been long enough since activation");
                return;
            }

            Vector2 pos = ConvertToWorldPos(new Vector2(args.X, args.Y));

            ResetFingerInfo(pos);

            // If we are close to the player, mark the input as a new threads path
            float maxDistanceSq = MaxDistanceToConsiderClosePointSq;

            // If we're currently creating a thread, increase the distance for the input (this has demonstrated to give a very good user experience)
            if (player.CreatingThread)
            {
                // Four times the squared radius doubles the radius, from 25 to 50 units.
                maxDistanceSq *= 4;
            }

            if (Vector2.DistanceSquared(player.ActorPos, pos) < maxDistanceSq)
            {
                Log.WriteLine("Starting a new cut-through thread at (" + pos.X + ", " + pos.Y + ").");

                // Create a new curr path and mark it as new thread
                newThreadsPath.StartNewPath();
                newThreadsPath.AddPoint(new Point((int)pos.X, (int)pos.Y));
                newThreadsPath.NewThreadsPath = true;
                // Marks the path as owned by touch id 0; CancelOutsideWebMovement later resets
                // this to -1.
                newThreadsPath.AssociatedTouchId = 0;
                currPath = newThreadsPath;

                timeSinceThreadStarted = 0;
                paused = false;
            }
            else
            {
                // Else, if it's close to a thread, create a path through that thread to target the thread
                Vector2 threadPos;

                if (IsCloseToThread(pos, out threadPos))
                {
                    Log.WriteLine("Tap is close to a thread: " + threadPos.X + ", " + threadPos.Y);

                    // currPath is cleared first so a failure can be detected:
                    // CreatePathThroughThread leaves it untouched when it finds no route or the
                    // player is creating a thread, and the old path is then restored.
                    PlayerPath previousPath = currPath;
                    currPath = null;
                    CreatePathThroughThread(new Point((int)threadPos.X, (int)threadPos.Y));

                    if (currPath == null)
                    {
                        currPath = previousPath;
                    }
                    else
                    {
                        // The route along the threads is also flagged as a drawing path, so
                        // UpdateCreatingThread appends finger positions to it while the press
                        // lasts and converts it back on release.
                        currPath.NewThreadsPath = true;
                        currPath.AssociatedTouchId = 0;
                        timeSinceThreadStarted = 0;
                        paused = false;
                    }
                }
                else
                {
                    Log.WriteLine("Left mouse button press is NOT close to a thread: " + pos.X + ", " + pos.Y);
                }
            }
        }

        /// <summary>
        /// A single tap toggles pause, raising PlayerPausesMovement only when entering the paused
        /// state. A tap within MaxTimeBetweenTapsToConsiderDoubleTap of the previous tap or
        /// cancellation cancels the movement instead. Because pause is toggled before that check
        /// and CancelMovement then clears it, a double tap always leaves the manager unpaused.
        /// </summary>
        public void OnTapGesture(object sender, GestureEventArgs args)
        {
            // Do not accept a tap if there's no current path or not enough time or input manager is not active
            if (!active || timeSinceActivation < TimeSinceActivationToStart || currPath == null)
            {
                return;
            }

            // If a thread has just been started, disable pausing to avoid deadlocks
            if (timeSinceThreadStarted < TimeSinceThreadStartedToAllowPause)
            {
                // Early return leaves timeSinceLastTap unchanged, so ignored taps do not start a
                // double-tap window.
                return;
            }
            
            paused = !paused;

            if (timeSinceLastTap <= TouchPlayerInputMgr.MaxTimeBetweenTapsToConsiderDoubleTap)
            {
                CancelMovement();

                if (PlayerCancelsMovement != null)
                {
                    PlayerCancelsMovement.Invoke(player);
                }
            }
            else
            {
                if (paused)
                {
                    if (PlayerPausesMovement != null)
                    {
                        PlayerPausesMovement.Invoke(player);
                    }
                }
            }

            // Set after the branch so the next tap measures from this one, including after a
            // cancel.
            timeSinceLastTap = 0;
        }

        /// <summary>
        /// Raises the matching FinishedMovement event if a path was active.
        /// </summary>
        public void OnPlayerKilled(object sender)
        {
            // If the player was killed, cancel the movement and the input manager
            CancelMovement();
        }

        /// <summary>
        /// Same handling as a kill: the path ends and the matching FinishedMovement event is
        /// raised.
        /// </summary>
        public void OnPlayerFillsArea(object sender)
        {
            // If the player fills an area, cancel the movement and the input manager
            CancelMovement();
        }
        #endregion
    }
}
