/*
 * Models the playable canvas. It owns the web, a closed loop of threads that bounds the
 * still-uncovered area, and keeps the uncovered, covered and total area counts. The constructor
 * builds the initial web from the level outline or a default rectangle, and LoadContent has to run
 * before Update, because Update uses the background without a null check. AddThreads is the
 * central step: it splits the web with a new path, keeps the larger side, scores the newly covered
 * area, kills actors on the discarded side, and fires ThreadsAddedEvent. The canvas also answers
 * wall-collision, slow-down, enemy-respawn and positional-sound queries, and the wall and
 * slow-down lists are only built when EnemiesManager is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using EcoFishSetupInfo;
using Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Shared;
using Shared.Input;
using Shared.Utils;
using System.Collections.ObjectModel;
using Logic.Enemies;
using Logic.Metrics;

using Color = Microsoft.Xna.Framework.Color;



namespace Logic
{
    /// <summary>
    /// Coordinates are centred on the origin, with the canvas spanning Left..Right and Top..Bottom.
    /// </summary>
    public class Canvas
    {
	    // Var
	    protected int width = 1000;
        protected int height = 560;
	    public int Width { get { return width; } }
        public int Height { get { return height; } }

	    /// <summary>
	    /// Stays -1 until the constructor sets it from the initial web's area or from width times
	    /// height.
	    /// </summary>
	    protected int totalArea = -1;
        public int TotalArea { get { return totalArea; } }
        /// <summary>
        /// Equals the current web's area after each successful AddThreads.
        /// </summary>
        protected int uncoveredArea;
        public int UncoveredArea {get { return uncoveredArea; }}

        /// <summary>
        /// Example: total 100000 and uncovered 80000 give 20000 covered.
        /// </summary>
        public int CoveredArea { get { return totalArea - uncoveredArea; } }

	    /// <summary>
	    /// The constructor replaces this default with the level value clamped to [0, 0.99].
	    /// </summary>
	    protected float percentageNeededToFinishLevel = 0.75f;

	    protected Color backgroundColor = new Color(0f, 0.05f, 0.275f);
	    /// <summary>
	    /// Alpha 0.5 here, but the level's mask replaces it, scaled by GammaCorrectionColors.
	    /// </summary>
	    protected Color uncoveredAreaMask = new Color(0f, 0f, 0f, 0.5f);

	    protected System.Random rand;

	    /// <summary>
	    /// Capacity handed to the force collection that AddCanvasForce draws from.
	    /// </summary>
	    public const int MaxNumCanvasForces = 128;
        /// <summary>
        /// Multiplying an XNA Color by a float scales all four channels, alpha included.
        /// </summary>
        public const float GammaCorrectionColors = 0.75f;

        /// <summary>
        /// Integer division truncates, so an odd width of 1001 gives Left -500 and Right 500.
        /// </summary>
        public int Left { get { return -width / 2; } }
        public int Right { get { return width / 2; } }
        public int Top { get { return -height / 2; } }
        public int Bottom { get { return height / 2; } }
        public float PercentageNeededToFinishLevel
        {
            get { return percentageNeededToFinishLevel; }
            set { percentageNeededToFinishLevel = value; }
        }

        public LevelDesc LevelDesc { get { return levelDesc; } }

        protected GameSetupInfo setupInfo;
        protected GraphicsDevice Graphics { get { return setupInfo.Graphics; } }
        protected Shared.Graphics.DrawHelper Drawer { get { return setupInfo.Drawer; } }

        protected LevelDesc levelDesc;

        protected float time;
        public float Time
        {
            get { return time; }
        }

        protected LightFishCamera camera;
        public LightFishCamera Camera
        {
            get { return camera; }
            set { camera = value; }
        }

        protected Graphics.Background.LevelBackground background;
        public Graphics.Background.LevelBackground Background
        {
            get { return background; }
        }

        protected ThreadRenderer threadRenderer;
        public ThreadRenderer ThreadRenderer
        {
            get { return threadRenderer; }
        }

        protected CanvasForceCollection forces;
        protected BackgroundTexture backgroundTexture;
        public BackgroundTexture BackgroundTexture
        {
            get { return backgroundTexture; }
        }
        public Color BackgroundColor
        {
            get { return backgroundColor; }
        }

        public Color UncoveredAreaMask
        {
            get { return uncoveredAreaMask; }
        }

        protected List<ICanvasFXActor> canvasActors = new List<ICanvasFXActor>();

        protected PlayerManager playerManager;
        public PlayerManager PlayerManager
        {
            get { return playerManager; }
            set { playerManager = value; }
        }

        protected EnemiesManager enemiesManager;
        public EnemiesManager EnemiesManager
        {
            get { return enemiesManager; }
            set
            {
                enemiesManager = value;
                // Iniciar el walls y slow down areas.
                GenerateListOfAreas();
            }
        }

        /// <summary>
        /// Four spawn points. Entry 0 is the web point closest to the level's player start, and the
        /// rest are the midpoints of web threads 1 to 3.
        /// </summary>
        protected CanvasPoint[] validInitialPos;
        public ReadOnlyCollection<CanvasPoint> ValidInitialPoints
        {
            get { return new ReadOnlyCollection<CanvasPoint>(validInitialPos); }
        }

        protected WebThread web;
        public WebThread Web
        {
            get { return web; }
        }

        protected bool finished;
        public bool Finished
        {
            get { return finished; }
            set
            {
                // The event fires only on a false-to-true change. Setting true again does not
                // refire it, and setting false rearms it.
                if (!finished)
                {
                    // Passamos de nivel no acabado a acabado
                    if (value && finishedEvent != null)
                    {
                        finishedEvent(this);
                    }
                }
                finished = value;
            }
        }

        /// <summary>
        /// Polygon drawn over the uncovered area. It has to be regenerated whenever the web
        /// changes.
        /// </summary>
        protected UncoveredAreaPolygon uncoveredAreaPolygon;
        protected float timeSinceFinished = 0.0f;
        public float TimeSinceFinished {
            get { return timeSinceFinished; }
        }
        /// <summary>
        /// Seconds after finishing over which the uncovered mask and the thread colour fade
        /// linearly to zero.
        /// </summary>
        public const float TimeSinceFinishedToFadeOutPollutedArea = 4.0f;

        protected List<Enemies.WallEnemy> walls = new List<WallEnemy>();
        protected List<Enemies.SlowDownAreaEnemy> slowDownAreas = new List<SlowDownAreaEnemy>();

        /// <summary>
        /// FIFO queue of killed enemies waiting to come back. CheckRespawns takes entries from the
        /// front.
        /// </summary>
        protected List<BaseEnemy> enemiesWaitingToRespawn = new List<BaseEnemy>();

        // Delegates
	    private PlayerDelegate addThreadsDelegate;
        public event PlayerDelegate ThreadsAddedEvent
        {
            add
            {
                PlayerDelegate newDelegate = addThreadsDelegate;
                PlayerDelegate command;
                // Lock-free subscribe: it builds the combined delegate and swaps it in only if the
                // field still holds the value it started from, and retries if another thread
                // changed it in between.
                do
                {
                    command = newDelegate;
                    PlayerDelegate value2 = (PlayerDelegate)Delegate.Combine(command, value);
                    newDelegate = System.Threading.Interlocked.CompareExchange(ref addThreadsDelegate, value2, command);
                } while (newDelegate != command);
            }
            remove
            {
                PlayerDelegate newDelegate = addThreadsDelegate;
                PlayerDelegate command;
                do
                {
                    // Same compare-and-swap retry as add, using Delegate.Remove, so concurrent
                    // removals do not lose each other's changes.
                    command = newDelegate;
                    PlayerDelegate value2 = (PlayerDelegate)Delegate.Remove(command, value);
                    newDelegate = System.Threading.Interlocked.CompareExchange(ref addThreadsDelegate, value2, command);
                } while (newDelegate != command);
            }
        }

        /// <summary>
        /// Backing field for GameFinishedEvent. It is only invoked from the Finished setter.
        /// </summary>
        private PlayerDelegate finishedEvent;
        public event PlayerDelegate GameFinishedEvent
        {
            add
            {
                PlayerDelegate newDelegate = finishedEvent;
                PlayerDelegate command;
                do
                {
                    command = newDelegate;
                    PlayerDelegate value2 = (PlayerDelegate)Delegate.Combine(command, value);
                    // Compare-and-swap retry as in ThreadsAddedEvent, so concurrent subscriptions
                    // are not lost.
                    newDelegate = System.Threading.Interlocked.CompareExchange(ref finishedEvent, value2, command);
                } while (newDelegate != command);
            }
            remove
            {
                PlayerDelegate newDelegate = finishedEvent;
                PlayerDelegate command;
                do
                {
                    command = newDelegate;
                    PlayerDelegate value2 = (PlayerDelegate)Delegate.Remove(command, value);
                    newDelegate = System.Threading.Interlocked.CompareExchange(ref finishedEvent, value2, command);
                } while (newDelegate != command);
            }
        }

        // Methods
        public Canvas(GameSetupInfo setupInfo, LightFishCamera camera)
		{
            this.setupInfo = setupInfo;
            this.camera = camera;
            levelDesc = setupInfo.Level;

            // The level's size overrides the field defaults before the sizes are used below.
            width = levelDesc.Width;
            height = levelDesc.Height;

            rand = new System.Random();
            // Crear web
            List<Thread>  initialThreads = GenerateInitialThreads();
            // A level outline is used only if it yields a closed loop of at least four threads.
            // Otherwise the canvas falls back to the full rectangle.
            if (initialThreads != null && initialThreads.Count>=4)
            {
                web = new WebThread(this, initialThreads);
                // Para obtener el area del primer web
                totalArea = (int)web.Area;
                uncoveredArea = totalArea;
            }
            else
            {
                // Web por defecto, simplemente el rectangulo BG
                web = new WebThread(this);

                // For the default rectangle the reference area is simply width times height, for
                // example 1000 × 560 = 560000.
                totalArea = width * height;
                uncoveredArea = totalArea;
            }

            threadRenderer = new ThreadRenderer(Graphics);

            // The cap of 0.99 keeps the level finishable without covering the whole area.
            percentageNeededToFinishLevel = MathHelper.Clamp(levelDesc.PercentageCoveredToFinish, 0.0f, 0.99f);
            forces = new CanvasForceCollection(MaxNumCanvasForces);

            uncoveredAreaMask = levelDesc.UncoveredAreaMask * GammaCorrectionColors;
            uncoveredAreaPolygon = new UncoveredAreaPolygon(this, uncoveredAreaMask);
            // The gamma factor also scales alpha, so the next line makes the background opaque
            // again.
            backgroundColor = levelDesc.BackgroundColor * GammaCorrectionColors;
            backgroundColor.A = 255;

            time = 0.0f;
            finished = false;
            timeSinceFinished = 0.0f;

/*
            Crear hilos iniciales
            Los 4 primeros puntos son las colisiones con web
            */
            validInitialPos = new CanvasPoint[4];
            // Each spawn point is the midpoint (t = 0.5) of one of the web's first four threads.
            for (int i = 0; i < validInitialPos.Length; ++i)
            {
                validInitialPos[i] = web.Threads[i].GetPointFromT(0.5f);
            }

            // El primero es el punto inicial en el que empieza un player
            Point pt = new Point((int)setupInfo.Level.PlayerStartingPoint.X,
                                (int)setupInfo.Level.PlayerStartingPoint.Y);
            // The level's start point may lie off the web, so it is snapped to the nearest web
            // point before becoming player 0's spawn.
            Point closestPt = web.FindClosestPointOnWeb(pt);

            validInitialPos[0] = new CanvasPoint(this, closestPt);

		}

        // Inicializar graficos necesarios. Crear back buffer, etc..
		public virtual void LoadContent(ParticleSystemManager partSystemMgr)
		{
            // Thread textures are loaded before the background and before the polygon is built
            // from the current web.
            threadRenderer.LoadContent(setupInfo.Content);

            // The background and background texture share one CanvasInfo, so both match the canvas
            // bounds.
            CanvasInfo canvasInfo = CreateCanvasInfo();
            background = new Graphics.Background.LevelBackground();
            background.Init(Graphics, setupInfo.Content, camera, levelDesc.Background, canvasInfo, levelDesc.LevelPosition);
            background.LoadContent(levelDesc.IPhoneBackgroundImage);

            uncoveredAreaPolygon.GeneratePolygonForWeb(this, uncoveredAreaMask);

            // Wraps the background's polluted render target, so it reflects whatever the
            // background draws there.
            backgroundTexture = new BackgroundTexture(setupInfo.Graphics, canvasInfo, background.PollutedRenderTarget);
		}

        /// <summary>
        /// After this call the instance cannot be used again: the lists and helpers are nulled, and
        /// Update or Render would fail.
        /// </summary>
        public void UnloadContent()
        {
            if (background != null)
            {
                background.UnloadContent();
            }
            background = null;

            forces = null;
            setupInfo = null;
            playerManager = null;

            threadRenderer.UnloadContent();
            threadRenderer = null;
            backgroundTexture = null;

            canvasActors.Clear();
            canvasActors = null;

            walls.Clear();
            walls = null;
            slowDownAreas.Clear();
            slowDownAreas = null;

            enemiesWaitingToRespawn.Clear();
            enemiesWaitingToRespawn = null;

            validInitialPos = null;
            web = null;
        }

        /// <summary>
        /// Restores a fresh level state: the uncovered area goes back to the reference total, the
        /// web is rebuilt, and players are moved to their spawn points. Elapsed time and the
        /// finished flag are not touched.
        /// </summary>
        public void Reset()
        {
            // Poner todo el área sin cubrir
            uncoveredArea = totalArea;

            // Reset rebuilds the level's first web: the custom outline if the level has one,
            // otherwise the default rectangle.
            List<Thread> initialThreads = GenerateInitialThreads();
            // Uses the same rule as the constructor, so a Reset reproduces the starting outline.
            web = (initialThreads != null && initialThreads.Count >= 4) ? new WebThread(this, initialThreads) : new WebThread(this);

            // Generar nuevo poligono del web
            uncoveredAreaPolygon.GeneratePolygonForWeb(this, uncoveredAreaMask);

            // Posición inicial jugadores
            if (playerManager != null)
            {
                // Player ids index the four-entry validInitialPos array. The spawn points
                // themselves are not recomputed here.
                for (int id = 0; id < playerManager.NumPlayers; ++id)
                {
                    playerManager.GetPlayer(id).Pos = validInitialPos[id].pos;
                }
            }
        }

        /// <summary>
        /// Turns the level's InitialPoints into a closed ring of axis-aligned threads, or returns
        /// null if the outline cannot be used. It needs at least four points. Example:
        /// (0,0),(10,0),(10,10),(0,10) gives four threads, starting with the closing edge
        /// (0,10)→(0,0).
        /// </summary>
        public List<Thread> GenerateInitialThreads()
        {
            if (levelDesc.InitialPoints == null || levelDesc.InitialPoints.Count < 4)
            {
                return null;
            }

            List<Thread> initialThreads = new List<Thread>();

            int numInitialPoints = levelDesc.InitialPoints.Count;
            // The walk starts from the last point, so the first segment closes the loop back to
            // the first point.
            Point lastInitialPoint = levelDesc.InitialPoints[numInitialPoints - 1].ToPoint();

            for (int i = 0; i < numInitialPoints; ++i)
            {
                Point initialPoint = levelDesc.InitialPoints[i].ToPoint();
                int dX = initialPoint.X - lastInitialPoint.X;
                int dY = initialPoint.Y - lastInitialPoint.Y;
                // A point equal to the previous one adds no thread, so repeated points are skipped
                // instead of producing zero-length threads.
                if (dX != 0 || dY != 0)
                {
                    // Solo nos permitimos líneas horizontales o verticales
                    if (dX != 0 && dY != 0)
                    {
                        return null;
                    }
                    
                    Segment2D segment = 
                        new Segment2D(new Vector2(lastInitialPoint.X, lastInitialPoint.Y), new Vector2(initialPoint.X, initialPoint.Y));
                    // Si estamos añadiendo threads en más de 1 dirección, tenemos que asegurarnos de que crucen
                    // con algún thread anterior
                    foreach (Thread thread in initialThreads)
                    {
                        Vector2 collisionPos = new Vector2();
                        // Crossing an earlier thread is allowed only at either end of the new
                        // segment; any other intersection means a self-crossing outline. Positions
                        // are truncated to int before the comparison.
                        if (thread.DoesSegmentCrossThread(segment, ref collisionPos))
                        {
                            int cPosX = (int)collisionPos.X;
                            int cPosY = (int)collisionPos.Y;
                            if (cPosX != lastInitialPoint.X || cPosY != lastInitialPoint.Y)
                            {
                                if (cPosX != initialPoint.X || cPosY != initialPoint.Y)
                                {
                                    return null;
                                }
                            }
                        }
                    }
                    

                    // Each thread is linked to the one before it as it is added, which forms a
                    // doubly linked chain.
                    Thread newThread = new Thread(this, lastInitialPoint, initialPoint);
                    if (initialThreads.Count > 0)
                    {
                        initialThreads[initialThreads.Count - 1].Next = newThread;
                        newThread.Prev = initialThreads[initialThreads.Count - 1];
                    }

                    initialThreads.Add(newThread);
                    lastInitialPoint = initialPoint;
                }
            }

            // Removing duplicate points can leave fewer than four threads, and such an outline is
            // rejected here.
            if (initialThreads.Count < 4)
            {
                return null;
            }
            // Linking the last and first threads turns the chain into a ring.
            initialThreads[0].Prev = initialThreads[initialThreads.Count - 1];
            initialThreads[initialThreads.Count - 1].Next = initialThreads[0];
            return initialThreads;
        }


        public void Update(float deltaTime)
        {
            Profiler.Instance.StartProfiling("Canvas.Update()", Color.LightPink);

            // Level time stops at finishing. From then on only timeSinceFinished advances, which
            // drives the fade in Render.
            if (!finished)
            {
                time += deltaTime; 
            }
            else
            {
                timeSinceFinished += deltaTime;
            }

            background.Update(deltaTime);

            uncoveredAreaPolygon.Update(deltaTime);

            // Only the timed forces in the collection advance here.
            foreach (TimedCanvasForce force in forces)
            {
                force.Update(deltaTime);
            }

            Profiler.Instance.EndProfiling("Canvas.Update()");
        }

		/// <summary>
		/// Only enemy respawns are handled here; one queued enemy at most returns per call.
		/// </summary>
		public void AsyncUpdate(float deltaTime)
		{
            Profiler.Instance.StartProfiling("Canvas.AsyncUpdate()", Color.LightPink);

            // Comprobar respawn enemigos
            CheckRespawns();

            Profiler.Instance.EndProfiling("Canvas.AsyncUpdate()");
        }

        public void Render(float deltaTime)
        {
            Profiler.Instance.StartProfiling("Canvas.Render()", Color.LightPink);

            // Actualizar lo de uncovered background
            if (background != null)
            {
                Profiler.Instance.StartProfiling("Canvas.background.RenderUncoveredTexture");
                background.RenderUncoveredTexture(deltaTime);
                Profiler.Instance.EndProfiling("Canvas.background.RenderUncoveredTexture");

                Profiler.Instance.StartProfiling("Canvas.background.Render");
                background.Render(deltaTime, false);
                Profiler.Instance.EndProfiling("Canvas.background.Render");
            }

            // Renderizar máscara
            Profiler.Instance.StartProfiling("Canvas.RenderUncoveredAreaPolygon");
            // Fully opaque until the level is finished.
            float uncoveredMaskAlpha = 1.0f;
            if (finished)
            {
                // Example: 2 s after finishing, 1 − 2/4 = 0.5. From 4 s on the value is clamped to
                // 0.
                uncoveredMaskAlpha = Math.Max(0.0f, 1.0f - (timeSinceFinished / TimeSinceFinishedToFadeOutPollutedArea));
            }
            uncoveredAreaPolygon.Render(uncoveredMaskAlpha);
            Profiler.Instance.EndProfiling("Canvas.RenderUncoveredAreaPolygon");

            // Dibujar anillos
            Profiler.Instance.StartProfiling("Canvas.RenderWeb");
            // The threads fade together with the mask, using the same alpha.
            Color threadsColor = ThreadsColor * uncoveredMaskAlpha;
            web.Render(threadRenderer, camera, threadsColor);
            Profiler.Instance.EndProfiling("Canvas.RenderWeb");

            Profiler.Instance.EndProfiling("Canvas.Render()");
        }

        public void DebugRender()
        {
            Vector3[] vertices = new Vector3[4] {
                new Vector3(Left, Top, 0),
                new Vector3(Right, Top, 0),
                new Vector3(Right, Bottom, 0),
                new Vector3(Left, Bottom, 0)
            };

            for (int i = 0; i < 4; ++i)
            {
                // The modulo links vertex 3 back to vertex 0 and closes the outline.
                Drawer.DrawLine(vertices[i], vertices[(i + 1) % 4], Color.Blue);
            }

            background.DebugRender(Drawer);

            foreach (Thread t in web.Threads)
            {
                t.DebugRender(Graphics, Drawer, Color.Red);
            }
        }

        /// <summary>
        /// Cuts the web with a player's new path. The larger of the two resulting webs is kept, and
        /// everything in the smaller one is lost to that player's cut.
        /// </summary>
        public void AddThreads(List<Thread> newThreads, Player player)
        {
            // Paths a crear dependiendo del thread seleccionado
            WebThread webThreadSide1;
            WebThread webThreadSide2;
            // Produces the two webs on either side of the new path. If either is null, nothing
            // changes and no event fires.
            web.CreateWebThreadOptions(newThreads, out webThreadSide1, out webThreadSide2);
            if (webThreadSide1 == null || webThreadSide2 == null)
            {
                return;
            }

            WebThread newBestWeb;
            WebThread invalidatedWeb;
            // A tie keeps side 1.
            if (webThreadSide1.Area >= webThreadSide2.Area)
            {
                newBestWeb = webThreadSide1;
                invalidatedWeb = webThreadSide2;
            }
            else
            {
                newBestWeb = webThreadSide2;
                invalidatedWeb = webThreadSide1;
            }
            web = newBestWeb;

            // Equals the covered area after the cut. It is computed before uncoveredArea changes,
            // because the next line needs the old CoveredArea.
            int newAreaLeft = totalArea - (int)newBestWeb.Area;

            // Newly covered area. Example: total 100000 with 20000 already covered and a new web
            // of 50000 gives 50000 − 20000 = 30000. The result is clamped to zero.
            int cleanedUpArea = Math.Max(0, newAreaLeft - CoveredArea);
            // Once this is set, CoveredArea reflects the cut.
            uncoveredArea = (int)newBestWeb.Area;

            // Matar a los enemigos dentro del area sin probar
            KillEnemiesAndPlayersInArea(invalidatedWeb, player);

            // Scores
            // Porcentaje del área cleaneada
            int areaScore = CalcCoveredAreaScore(cleanedUpArea);
            // The score comes from the newly covered part only, not the cumulative coverage.
            player.AddAreaScore(areaScore);

            MetricsManager.Instance.AddMetricsEvent(
                new AreaCoveredEvent(time, player, cleanedUpArea, (float)cleanedUpArea / (float)totalArea, (float)newAreaLeft / (float)totalArea, areaScore));

            // Generar nuevo poligono del web
            uncoveredAreaPolygon.GeneratePolygonForWeb(this, uncoveredAreaMask);

            // Check powerup
            CheckAndSpawnPowerUp(cleanedUpArea);

            // Subscribers are notified after the web, the polygon and the scores have all been
            // updated.
            if (addThreadsDelegate != null)
            {
                addThreadsDelegate(this);
            }
        }

        /// <summary>
        /// Divides both axes by the back-buffer height, so y spans 0..1 and x spans 0..aspect, with
        /// the centre of the view at (aspect/2, 0.5). Example: at 1280×720, (0,0) maps to about
        /// (0.889, 0.5).
        /// </summary>
        public Vector2 ConvertToNormalizedPos(Vector2 pos)
        {
            GraphicsDevice device = Graphics;
            int resWidth = device.PresentationParameters.BackBufferWidth;
            int resHeight = device.PresentationParameters.BackBufferHeight;
            float aspectRatio = (float)resWidth / resHeight;

            float x = 0.5f * aspectRatio + pos.X / resHeight;
            float y = 0.5f + pos.Y / resHeight;
            Vector2 normalizedPos = new Vector2(x, y);

            return normalizedPos;
        }

        /// <summary>
        /// Point overload: converts to Vector2 and uses the same mapping.
        /// </summary>
        public Vector2 ConvertToNormalizedPos(Point pt)
        {
            Vector2 posInCameraSpace = new Vector2(pt.X, pt.Y);
            return ConvertToNormalizedPos(posInCameraSpace);
        }

        static protected Color ThreadsColor = Color.White;
	    
        // Match killers are inside "uncovered area"
        protected void KillEnemiesAndPlayersInArea(WebThread area, Player player)
        {
            // The player who made the cut is never killed here, even if it stands in the discarded
            // area.
            for (int i = 0; i < playerManager.NumPlayers; ++i)
            {
                Player otherPlayer = playerManager.GetPlayer(i);
                bool areInside = area.PointInsideUncoveredArea(otherPlayer.Pos);
                if (areInside)
                {
                    // Killing other players
                    if (otherPlayer != player)
                    {
                        otherPlayer.KillPlayer(Player.KillReason.EnemyCoveredByOtherPlayer, otherPlayer.Pos, null);
                    }
                }
            }

            // Enemies inside the discarded area or on its threads die, background actors and
            // already-dead enemies excepted.
            for (int i = 0; i < enemiesManager.NumEnemies; ++i)
            {
                BaseEnemy enemy = enemiesManager.GetEnemy(i);

                // Por ahora solo maátamos a los que no son de fondo
                if (enemy.IsBackgroundActor)
                {
                    continue;
                }

                if (enemy.Dead)
                {
                    continue;
                }

                bool isInsideArea = area.PointInsideUncoveredArea(enemy.PosAsPoint);
                bool isInsideWeb = area.PointInWebThread(enemy.PosAsPoint);
                if (isInsideArea || isInsideWeb)
                {
                    float killScore = enemy.KillEnemy();
                    // Killing a power-up grants its reward instead of kill score.
                    if (enemy.Type != EnemyType.PowerUp)
                    {
                        player.AddKillScore(true, killScore);
                    }
                    else
                    {
                        // Power Up
                        Enemies.PowerUp powerUpEnemy = enemy as Enemies.PowerUp;
                        player.StartPowerUpReward(powerUpEnemy);
                    }

                    // Añadir evento de métrica para la muerte del enemigo
                    MetricsManager.Instance.AddMetricsEvent(new EnemyKilledEvent(time, player, enemy));
                }
            }
                
        }

        /// <summary>
        /// Quadratic in the covered share: the area is scaled so the whole canvas counts 1000, then
        /// squared and multiplied by 0.1. Example: 30000 of 100000 → 300 → 90000 → 9000, while two
        /// cuts of 15000 give only 2250 each.
        /// </summary>
        protected int CalcCoveredAreaScore(int coveredArea)
        {
            float areaScalar = 1000.0f / (float)totalArea;
            float scoreFactor = areaScalar * coveredArea;
            float realScoreFactor = scoreFactor * scoreFactor;
            realScoreFactor *= 0.1f;

            return (int)realScoreFactor;
        }

        protected void CheckAndSpawnPowerUp(float areaCovered)
        {
            // The power-up check compares the newly covered fraction with the level threshold, not
            // total coverage.
            float areaPercentage = areaCovered / (float)totalArea;
            if (areaPercentage >= setupInfo.Level.PercentageCoveredToSpawnPowerUp)
            {
                enemiesManager.SpawnPowerUp();
            }
        }

        /// <summary>
        /// Copies the canvas bounds into the structure the background code uses.
        /// </summary>
        public CanvasInfo CreateCanvasInfo()
        {
            CanvasInfo info = new CanvasInfo();
            info.Left = Left;
            info.Width = Width;
            info.Top = Top;
            info.Height = Height;

            return info;
        }

        // Fill/empty lists of deformation actors ///////////////////
        public void FillActorsList(ref List<ICanvasFXActor> actors)
        {
            // The caller's list is reused and cleared first, so it ends up holding all players
            // plus the enemies that generate canvas forces.
            actors.Clear();

            // Jugadores
            for (int id = 0; id < playerManager.NumPlayers; ++id)
            {
                actors.Add(playerManager.GetPlayer(id));
            }

            // Enemigos
            for (int id = 0; id < enemiesManager.NumEnemies; ++id)
            {
                if (enemiesManager.GetEnemy(id).GenerateCanvasForce)
                {
                    actors.Add(enemiesManager.GetEnemy(id));
                }
            }
        }
        /// <summary>
        /// Allocation is handled by the shared force collection, which is created with
        /// MaxNumCanvasForces slots.
        /// </summary>
        public TimedCanvasForce AddCanvasForce(CanvasForceDesc desc)
        {
            TimedCanvasForce force = forces.CreateTimedForce(desc);
            return force;
        }

        /// <summary>
        /// Runs from the EnemiesManager setter, so wall collisions and slow-downs only see enemies
        /// present when the manager is assigned.
        /// </summary>
        public void GenerateListOfAreas()
        {
            walls.Clear();
            for (int i = 0; i < enemiesManager.NumEnemies; ++i)
            {
                // Among wall enemies, only the Wall and Lava types block movement.
                WallEnemy wall = enemiesManager.GetEnemy(i) as WallEnemy;
                if (wall != null)
                {
                    if (wall.Type == EnemyType.Wall || wall.Type == EnemyType.Lava)
                    {
                        walls.Add(wall);
                    }
                }

                SlowDownAreaEnemy slowDownArea = enemiesManager.GetEnemy(i) as SlowDownAreaEnemy;
                if (slowDownArea != null && slowDownArea.Type == EnemyType.SlowDownArea)
                {
                    slowDownAreas.Add(slowDownArea);
                }
            }
        }

        /// <summary>
        /// Pushes a circle out of overlapping walls, with Lava included only when requested. pos is
        /// updated in place across walls, so each later wall tests the already-pushed position.
        /// Returns whether any wall overlapped.
        /// </summary>
        public bool CollideAgainstWalls(float radius, Vector2 iniPos, bool collideAgainstLava, ref Vector2 pos)
        {
            bool collisionFound = false;
            for (int i = 0; i < walls.Count; ++i)
            {
                if (collideAgainstLava || walls[i].Type != EnemyType.Lava)
                {
                    Vector2 pushedOutPos;
                    if (walls[i].IsCircleOverlapping(pos, radius, out pushedOutPos))
                    {
                        collisionFound = true;
                        // Comprobar si estamos colisionando con la posición anterior tb
                        Vector2 pushedOutPosFromIni;
                        // If the starting position also overlaps this wall, the push-out from the
                        // starting position is used instead of the one from the moved position.
                        if (!walls[i].IsCircleOverlapping(iniPos, radius, out pushedOutPosFromIni))
                        {
                            pos = pushedOutPos;
                        }
                        else
                        {
                            // Discard
                            pos = pushedOutPosFromIni;
                        }
                    }
                 }
            }

            return collisionFound;
        }

        /// <summary>
        /// Returns the strongest (smallest) applicable factor among live overlapping areas, or 1.0
        /// when none apply. Example: overlapping areas with 0.5 and 0.7 give 0.5.
        /// </summary>
        public float GetSlowdownFactorForPosition(float radius, Vector2 pos, bool isPlayer)
        {
            float slowDownFactor = 1.0f;
            for (int i = 0; i < slowDownAreas.Count; ++i)
            {
                Vector2 pushedOutPos;
                if (!slowDownAreas[i].Dead && slowDownAreas[i].IsCircleOverlapping(pos, radius, out pushedOutPos))
                {
                    // Each area decides separately whether it affects players, enemies or both.
                    if (isPlayer && slowDownAreas[i].SlowDownPlayers ||
                        !isPlayer && slowDownAreas[i].SlowDownEnemies)
                    {
                        slowDownFactor = Math.Min(slowDownFactor, slowDownAreas[i].SlowDownFactor);
                    }
                }
            }

            return slowDownFactor;
        }

        // Enemies respawning ////////////////////////////////////////////////////////
        public void AddEnemyToRespawnQueue(BaseEnemy enemy)
        {
            // Enemies killed in tutorial or time-trial games are never queued.
            if (setupInfo.IsTutorial || setupInfo.GameType == GameType.TimeTrial)
            {
                // No respawn en tutorial o en modo tiempo 
                return;
            }

            // Añadir solo si no estaba
            if (enemiesWaitingToRespawn.IndexOf(enemy) < 0)
            {
                // An enemy already in the queue is not added again.
                enemiesWaitingToRespawn.Add(enemy);
            }
        }

        public void CheckRespawns()
        {
            if (enemiesWaitingToRespawn.Count == 0)
            {
                return;
            }

            // The cap shrinks as the uncovered area shrinks, so progress reduces how many enemies
            // can come back.
            int maxRespawns = MaxNumEnemies();
            int currNumEnemies = enemiesManager.NumActiveEnemies;
            if (currNumEnemies < maxRespawns)
            {
                // FIFO order, and only one respawn per call even if several slots are free.
                BaseEnemy enemyToRespawn = enemiesWaitingToRespawn[0];
                enemiesWaitingToRespawn.RemoveAt(0);
                enemiesManager.RespawnEnemy(enemyToRespawn);
            }
        }

        public int MaxNumEnemies()
        {
            // Fraction of the reference area that is still uncovered, from 1.0 at the start down
            // to 0.
            float areaPercentage = UncoveredArea / (float)TotalArea;
            float maxAllowedEnemies = enemiesManager.NumEnemiesAtStart * areaPercentage;
            // Math.Round rounds halves to the even number. Example: 5 starting enemies with 50%
            // uncovered gives 2.5, which rounds to 2.
            maxAllowedEnemies = (float)Math.Round(maxAllowedEnemies);
            return (int)maxAllowedEnemies;
        }

        // Killer
        public void SpawnLineKiller(Player player, Thread thread, Vector2 pos)
        {
            // Handled by the enemies manager with the cutting player, the thread and the position.
            enemiesManager.SpawnLineKiller(player, thread, pos);
        }

        // Sound FX
        public void PlaySound(SoundFXDesc soundFX, Vector2 pos)
        {
            // Volume depends on the nearest player. With no players the distance stays at
            // MaxValue, and no sound plays.
            float minSqDistToAPlayer = float.MaxValue;
            for (int i = 0; i < playerManager.NumPlayers; ++i)
            {
                minSqDistToAPlayer = Math.Min(minSqDistToAPlayer, Vector2.DistanceSquared(playerManager.GetPlayer(i).ActorPos, pos));
            }

            // Squared distances avoid a square root for sounds that will be skipped anyway.
            if (minSqDistToAPlayer > soundFX.RadiusForNoSound * soundFX.RadiusForNoSound)
            {
                return;
            }

            // Volume falls linearly from full at RadiusForMaxVolume to zero at RadiusForNoSound.
            // Example: radii 100 and 300 at distance 200 give 1 − 100/200 = 0.5, which is capped
            // at 1 when closer than the max-volume radius.
            float distToAPlayer = (float)Math.Sqrt(minSqDistToAPlayer);

            // Calcular volumen
            float soundVolume = 1.0f - (distToAPlayer - soundFX.RadiusForMaxVolume) / (soundFX.RadiusForNoSound - soundFX.RadiusForMaxVolume);
            soundVolume = Math.Min(1.0f, soundVolume);
            soundVolume *= soundFX.Volume;
            // The user's FX option is a percentage, so 80 caps the volume at 0.8. Without a user
            // the cap is 1.
            float maxFXVolume = setupInfo.User != null ? setupInfo.User.Options.FXVolume / 100.0f : 1.0f;
            soundVolume = MathHelper.Clamp(soundVolume, 0.0f, maxFXVolume);

            // Obtener sonido
            Shared.ResourceManagement.SoundFXManager soundMgr = Shared.ResourceManagement.SoundFXManager.Instance;
            // Sounds that are missing or have a clamped volume of zero are skipped.
            if (soundMgr.SoundAvailable(soundFX.SoundFilename) && soundVolume > 0.0f)
            {
                // Crear sonido
                Microsoft.Xna.Framework.Audio.SoundEffect soundEffect = soundMgr[soundFX.SoundFilename];
                soundEffect.Play(soundVolume, 0.0f, 0.0f);
            }
        }
    }

}
