/*
 * Runs one player's character, which walks along the canvas's web of threads and draws new threads
 * off it to claim area. Each frame UpdateInputs fills the shared PlayerInputs from the touch path,
 * the keyboard or a gamepad. Update then dispatches on State: it moves the CanvasPoint along
 * existing threads, or it grows or rewinds the chain in createdThreads, and finally it ticks the
 * shield and syncs the character and its animation. When a created chain reaches the web, the
 * chain is handed to Canvas.AddThreads. Event responses are queued in tickEvents during Update and
 * played later in AsyncUpdate. LoadContent must run before updates, because it builds the event
 * assets and subscribes callbacks that UnloadContent later removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Shared.Graphics;
using Shared.Utils;
using Shared.Particles;
using Shared.GameStateMachine;
using Shared.ResourceManagement;
using Shared.Input;

using Point = Microsoft.Xna.Framework.Point;
using Vector2 = Microsoft.Xna.Framework.Vector2;

using ECOS = EcoFishSetupInfo;
using PSD = Shared.Particles.ParticleSystemDesc;
using PSDM = Shared.Particles.ParticleSystemDescManager;

using Graphics;

using Logic.Enemies;

namespace Logic
{

    /// <summary>
    /// Through ICanvasFXActor, exposes its position, facing and up vectors, and its canvas force
    /// settings, so other systems can react to the player's presence.
    /// </summary>
    public class Player : Graphics.ICanvasFXActor
    {

        /// <summary>
        /// Passed to KillPlayer to describe how the player died; KillPlayer does not branch on the
        /// value.
        /// </summary>
        public enum KillReason
        {
            EnemyHitPlayer, //Hit the character
            EnemyHitPlayerOnInside, //hitting the thread the character is on
            EnemyHitThread, //Enemy hits a thread that's connected to the player
            EnemyCoveredByOtherPlayer, //One Player kills a covered enemy from another player
            NotKilled, //don't kill
        }

        /// <summary>
        /// Update and Render both switch on this value. Active is true only in Playing,
        /// JustRespawned and FinishedLevel.
        /// </summary>
        public enum State
        {
            WaitingEnemiesAppear,
            Playing,
            WaitingRespawn,
            JustRespawned,
            Dead,
            FinishedLevel,
        }

        /// <summary>
        /// Used as the thread flag for wall collision tests in FindRespawnPos. The movement code
        /// passes false instead.
        /// </summary>
        public const bool CollideAgainstWallsWhileOnThread = true;
        /// <summary>
        /// Tint applied to every created thread in RenderCreatedThreads.
        /// </summary>
        public static Color CreatedThreadsColor = new Color(0.8f, 0.9f, 0.2f);
        /// <summary>
        /// Static, so it scales the rewind speed of every Player at once. It is multiplied in
        /// UpdateGrowThreadsBackwards together with the per-setup rewind factor.
        /// </summary>
        public static float PlayerRewindSpeed = 1.0f;
        /// <summary>
        /// Static multiplier shared by all players. UpdateSpeed multiplies it into speed every
        /// Playing frame.
        /// </summary>
        public static float PlayerSpeedFactor = 1.0f;

        /// <summary>
        /// On respawn, elapsedShieldTime is set to targetShieldTime minus this, so the shield
        /// always has exactly 2 seconds left. For example, a target of 0 gives elapsed -2 and
        /// remaining 2.
        /// </summary>
        public const float ShieldTimeAfterRespawn = 2.0f;
        public const float VirtualStickCenterX = 0.15f;
        public const float VirtualStickCenterY = 0.8f;
        public const float VirtualStickOuterRadiusScreenCoords = 0.4f;
        public const float VirtualStickDeadZoneRadiusScreenCoords = 0.05f;
        /// <summary>
        /// AddAreaScore doubles the area score it is given; for example, 150 becomes 300.
        /// </summary>
        public const float AreaScoreMultiplier = 2f;

        PlayerManager manager;
        Character character;

        Pond.PondActor pondActor;

        AnimationManager animationManager;

        InputType inputType;
        PlayerInputs inputs;
        Vector2 virtualStickCenter;

        TouchPlayerInputMgr touchInputMgr;

        float virtualStickOuterRadius = 200.0f;
        float virtualStickDeadZoneRadius = 50.0f;
        /// <summary>
        /// Overwritten by InitPlayerProperties, then recomputed by UpdateSpeed at the start of each
        /// UpdatePlaying, so this initial value rarely survives.
        /// </summary>
        float speed = 120.0f;
        /// <summary>
        /// When true, IsValidInitialDir accepts any first direction for a new thread.
        /// </summary>
        bool allowUndoing;

        /// <summary>
        /// The player's integer position plus the list of threads it lies on. Almost every movement
        /// step reads this and then replaces or rewrites it.
        /// </summary>
        CanvasPoint point;
        /// <summary>
        /// Radius for wall collision tests and for the slowdown lookup in UpdateSpeed.
        /// </summary>
        float collisionCircleRadius = 5.0f;
        /// <summary>
        /// Unit facing vector and its perpendicular. They are only recomputed by UpdateDirAndUp
        /// once the player has moved at least one unit.
        /// </summary>
        Vector2 dir = new Vector2(1, 0);
        Vector2 up = new Vector2(0, 1);
        /// <summary>
        /// Sub-unit remainder carried between frames, because positions are stored as integer
        /// Points. For example, 120 speed × 0.016 s = 1.92 rounds to 2, and the -0.08 left over is
        /// carried into the next step.
        /// </summary>
        Vector2 accumMovement;

        /// <summary>
        /// The chain of threads being drawn, linked in order. The player sits at the end of the
        /// last one. It is cleared on death, on reset, and once the chain is handed to the canvas.
        /// </summary>
        List<Thread> createdThreads = new List<Thread>();
        /// <summary>
        /// True while the player is drawing. It selects between walking the web and
        /// UpdateNewThreadsActive in UpdatePlaying.
        /// </summary>
        bool creatingNewThread;

        State state;
        /// <summary>
        /// Counts down in Update while positive. KillPlayer sets it to the respawn delay, and
        /// WaitingRespawn ends when it reaches zero.
        /// </summary>
        float stateTimer;
        /// <summary>
        /// Default of 3, which InitPlayerProperties replaces in Survival games when the survival
        /// setup gives a positive count.
        /// </summary>
        int livesLeft = 3;
        /// <summary>
        /// Kept as a float; Score and LastScore truncate it to int when read.
        /// </summary>
        float score;
        float lastScore;
        /// <summary>
        /// Starts at 1. KillPlayer resets it to the lives left, and kills and power-ups add to it.
        /// </summary>
        float scoreMultiplier = 1f;
        bool shieldActive;
        float elapsedShieldTime;
        /// <summary>
        /// Shield length in seconds. RemainingShieldTime and the blink logic measure against it.
        /// </summary>
        float targetShieldTime;

        EventResponseAssets dieEventAssets;
        EventResponseAssets respawnEventAssets;
        /// <summary>
        /// A pool of four asset sets that GetFreeAreaCoveredAssets hands out in rotation.
        /// </summary>
        List<EventResponseAssets> areaCoveredEventAssets;
        /// <summary>
        /// Responses queued during Update and played, then cleared, in AsyncUpdate.
        /// </summary>
        protected List<PendingEventInfo> tickEvents = new List<PendingEventInfo>();

        #region Get functions

        internal GraphicsDevice Graphics
        {
            get
            {
                return manager.Graphics;
            }
        }

        public Character Character
        {
            get { return character; }
        }


        public InputType InputType
        {
            get { return inputType; }
        }

        public PlayerInputs Inputs
        {
            get { return inputs; }
        }

        public Vector2 VirtualStickCenter
        {
            get { return virtualStickCenter; }
        }


        public ECOS.PlayerSetupInfo SetupInfo
        {
            get { return manager.PlayerSetupInfo; }
        }

        public MegaTexture MegaTexture
        {
            get { return manager.MegaTexture; }
        }

        public MegaTextureBatch BatchRender
        {
            get { return manager.BatchRender; }
        }

        /// <summary>
        /// Setting replaces the whole CanvasPoint with one built from the canvas and the new point,
        /// so the old thread list is dropped.
        /// </summary>
        public Point Pos
        {
            get { return point.pos; }
            set { point = new CanvasPoint(Canvas, value); }
        }

        internal CanvasPoint CanvasPos
        {
            get { return point; }
        }

        /// <summary>
        /// Null when no thread is being drawn. Callers that dereference it check for null first or
        /// rely on the chain being non-empty.
        /// </summary>
        Thread LastThread
        {
            get
            {
                return (createdThreads.Count > 0) ? createdThreads[createdThreads.Count - 1] : null;
            }
        }

        internal Canvas Canvas
        {
            get { return manager.Canvas; }
        }

        public State CurrentState
        {
            get { return state; }

        }

        public int LivesLeft
        {
            get { return livesLeft; }
            set { livesLeft = value; }
        }

        /// <summary>
        /// True when any created thread has positive length. This differs from creatingNewThread,
        /// which can be true while the chain is empty or zero-length.
        /// </summary>
        public bool CreatingThread
        {
            get
            {
                foreach (Thread t in createdThreads)
                    if (t.Length > 0)
                        return true;
                return false;
            }
        }

        internal List<Thread> CreatedThreads
        {
            get { return createdThreads; }
        }

        public int Score
        {
            get { return (int)score; }
        }

        public int LastScore
        {
            get { return (int)lastScore; }
        }

        public float ScoreMultiplier
        {
            get { return scoreMultiplier; }
            protected set { scoreMultiplier = value; }
        }

        public Pond.PondActor PondActor
        {
            get { return pondActor; }
            set { pondActor = value; }
        }

        public float CollisionCircleRadius
        {
            get { return collisionCircleRadius; }
        }

        public TouchPlayerInputMgr TouchInputManager
        {
            get { return touchInputMgr; }
        }


        #region ICanvasFXActor Members

        public virtual bool GenerateCanvasForce
        {
            get { return true; }
        }

        public virtual Vector2 ActorPos
        {
            get { return new Vector2(Pos.X, Pos.Y); }
        }

        public virtual Vector2 ActorDir
        {
            get { return dir; }
        }

        public virtual Vector2 ActorUp
        {
            get { return up; }
        }

        /// <summary>
        /// The canvas and pond treat the player as present only in these states. While waiting to
        /// respawn or dead it exerts no force.
        /// </summary>
        public virtual bool Active
        {
            get { return (state == State.Playing || state == State.JustRespawned || state == State.FinishedLevel); }
        }

        public virtual Color ActorLightingColor
        {
            get { return new Color(64, 128, 255); }
        }

        public virtual float CanvasForce
        {
            get { return manager.PlayerSetupInfo.CanvasForce; }
        }

        public virtual float CanvasForceRadius
        {
            get { return manager.PlayerSetupInfo.CanvasForceRadius; }
        }
        #endregion

        public bool ShieldActive
        {
            get { return shieldActive; }
        }

        public float ElapsedShieldTime
        {
            get { return elapsedShieldTime; }
        }

        /// <summary>
        /// Can go negative briefly, before UpdatePowerUps zeroes both fields once the shield
        /// expires.
        /// </summary>
        public float RemainingShieldTime
        {
            get { return (targetShieldTime - elapsedShieldTime); }
        }

        #endregion

        /// <summary>
        /// Order matters: manager must be set before InitPlayerProperties reads it, and the
        /// character must exist before AddItems and the AnimationManager use it. When the start
        /// point lies on a thread, dir follows that thread's direction and up is dir rotated a
        /// quarter turn, for example (1,0) gives (0,1).
        /// </summary>
        public Player(PlayerManager manager, CanvasPoint iniPos)
        {

            this.manager = manager;

            inputs = new PlayerInputs();
            this.point = iniPos;


            touchInputMgr = new TouchPlayerInputMgr();

            InitPlayerProperties(manager.PlayerSetupInfo);
            
            EcoFishSetupInfo.CharacterRenderDesc renderData = manager.GameSetupInfo.User.CharacterConfig.GetSkin(manager.PlayerSetupInfo);
            character = new Character(Graphics, manager.Content, manager.BatchRender, manager.ParticleSystemManager, renderData);
            
            AddItems();


            animationManager = new AnimationManager(character, manager.PlayerSetupInfo.RenderDesc);

            if (point.threads.Count > 0)
            {
                Point d = point.threads[0].DirNorm;
                dir = new Vector2(d.X, d.Y);
                up = new Vector2(-dir.Y, dir.X);
            }
        }

        /// <summary>
        /// Attaches the equipped face and hat items, if any, as extra render parts of the
        /// character.
        /// </summary>
        private void AddItems()
        {
            ECOS.ItemShoppingInfo faceItem = manager.GameSetupInfo.User.CharacterConfig.GetFaceItem(manager.PlayerSetupInfo);
            if(faceItem != null)
            { 
                character.AddRenderPart(faceItem.Item);
            }

            ECOS.ItemShoppingInfo hatItem = manager.GameSetupInfo.User.CharacterConfig.GetHatItem(manager.PlayerSetupInfo);
            if (hatItem != null)
            {
                character.AddRenderPart(hatItem.Item);
            }

            
        }


        /// <summary>
        /// Subscribes or unsubscribes the gamepad handler and the animation manager's player
        /// events. Removal works because delegates to the same instance method compare equal.
        /// </summary>
        void RegisterCallbacks(bool register)
        {
            if (register)
            {
                manager.InputManager.GamePadUpdateEvent += new OnGamePadEvent(OnGamePadUpdate);
                
            }
            else
            {
                manager.InputManager.GamePadUpdateEvent -= new OnGamePadEvent(OnGamePadUpdate);
            }

            animationManager.RegisterPlayerEvents(this, register);
        }


        /// <summary>
        /// Copies per-player tuning from the setup. A Survival game overrides livesLeft only with a
        /// positive count, so zero or a missing survival info keeps the default.
        /// </summary>
        void InitPlayerProperties(ECOS.PlayerSetupInfo setupInfo)
        {
            inputType = setupInfo.InputType;
            speed = setupInfo.PlayerSpeed;
            allowUndoing = setupInfo.AllowUndoing;
            collisionCircleRadius = setupInfo.CollisionCircleRadius;

            ECOS.SurvivalSetupInfo survivalInfo = manager.GameSetupInfo.SurvivalInfo;
            if (manager.GameSetupInfo.GameType == EcoFishSetupInfo.GameType.Survival && survivalInfo != null)
            {
                if (survivalInfo.NumLivesLeft > 0)
                {
                    livesLeft = survivalInfo.NumLivesLeft;
                }

            }


        }

        /// <summary>
        /// Needs the camera as a LightFishCamera for the touch manager. It builds one asset set
        /// each for death and respawn and four for area-covered, and subscribes callbacks last,
        /// once all of them exist.
        /// </summary>
        public void LoadContent()
        {
            LightFishCamera cam = manager.Camera as LightFishCamera;
            touchInputMgr.Init(this, manager.Content, manager.InputManager, cam, manager.ParticleSystemManager);

            dieEventAssets = new EventResponseAssets(SetupInfo.KilledEventResponse, manager.ParticleSystemManager);
            respawnEventAssets = new EventResponseAssets(SetupInfo.RespawnedEventResponse, manager.ParticleSystemManager);

            areaCoveredEventAssets = new List<EventResponseAssets>(4);
            for (int i = 0; i < 4; ++i)
            {
                EventResponseAssets evAssets = new EventResponseAssets(SetupInfo.AreaCoveredEventResponse, manager.ParticleSystemManager);
                areaCoveredEventAssets.Add(evAssets);
            }

            RegisterCallbacks(true);
        }

        /// <summary>
        /// Unsubscribes first, because RegisterCallbacks reads manager and animationManager, and
        /// manager is nulled a few lines later.
        /// </summary>
        public void UnloadContent()
        {
            RegisterCallbacks(false);

            touchInputMgr.UnloadContent();
            touchInputMgr = null;

            manager = null;
            character = null;

            pondActor = null;

            dieEventAssets.UnloadContent();
            respawnEventAssets.UnloadContent();
            areaCoveredEventAssets.Clear();
        }

        /// <summary>
        /// Registers this player in the pond with its current force and radius. The values are
        /// copied once and are not refreshed if the setup changes.
        /// </summary>
        public void AddPondActor(Pond pond)
        {
            pondActor = new Pond.PondActor();
            pondActor.actor = this;
            pondActor.actuationRadius = CanvasForceRadius;
            pondActor.maxForce = CanvasForce;
            pond.AddActor(pondActor);
        }


        /// <summary>
        /// Clears any in-progress drawing and returns straight to Playing. Lives, score and shield
        /// are left untouched.
        /// </summary>
        public void Reset()
        {
            createdThreads.Clear();
            creatingNewThread = false;
            state = State.Playing;

            touchInputMgr.Reset();
        }


        public event PlayerDelegate PlayerKillsEnemyEvent;
        public event PlayerDelegate PlayerKillsPlayerEvent;
        public event PlayerDelegate PlayerFilledSpaceEvent;
        public event PlayerDelegate PlayerKilledEvent;
        public event PlayerDelegate PlayerAcquiredPowerUpEvent;
        public event TimeIncreaseDelegate TimeIncreasedEvent;

        #region Update
        public void UpdateInputs(float deltaTime)
        {
            touchInputMgr.Update(deltaTime, ref inputs);
            // A mouse path steers while it lasts; otherwise the player's keyboard or pad does.
            if (touchInputMgr.CurrentPath == null)
            {
                // Values below Keyboard are treated as gamepads; UpdateGamePad casts inputType
                // straight to PlayerIndex.
                if (inputType == InputType.Keyboard)
                    UpdateKeyboard(deltaTime);
                else if (inputType < InputType.Keyboard)
                    UpdateGamePad(deltaTime);
            }
        }

        /// <summary>
        /// Each frame this ticks the timer, runs the state's update, ticks power-ups, and then
        /// pushes the 2D position and axes into the 3D character at z = 0.
        /// </summary>
        public void Update(float deltaTime)
        {

            if (stateTimer > 0)
                stateTimer -= deltaTime;

            switch (state)
            {
                case State.WaitingEnemiesAppear:
                    UpdateWaitingEnemiesAppear(deltaTime);
                    break;

                case State.Playing:
                    UpdatePlaying(deltaTime);
                    break;

                case State.WaitingRespawn:
                    UpdateWaitingRespawn(deltaTime);
                    break;

                case State.JustRespawned:
                    UpdatePlaying(deltaTime);
                    // UpdateWaitingRespawn leaves stateTimer at or below zero, so this returns to
                    // Playing after a single UpdatePlaying in JustRespawned.
                    if (stateTimer <= 0)
                    {
                        state = State.Playing;
                    }

                    break;

                case State.Dead:
                    UpdateDeadOrFinished(deltaTime);
                    break;

                case State.FinishedLevel:
                    UpdateDeadOrFinished(deltaTime);
                    break;
            }

            // Runs in every state, so the shield keeps counting down even while the player waits
            // to respawn or is dead.
            UpdatePowerUps(deltaTime);

            Vector3 pos = new Vector3(ActorPos.X, ActorPos.Y, 0);
            Vector3 d = new Vector3(ActorDir.X, ActorDir.Y, 0);
            Vector3 u = new Vector3(ActorUp.X, ActorUp.Y, 0);
            character.Update(deltaTime, pos, d, u);

            animationManager.Update(deltaTime);
            // Set after animationManager.Update, so the animation sees this frame's drawing flag
            // on its next update.
            animationManager.CharacterCreatingNewLine = creatingNewThread;

        }

        /// <summary>
        /// Plays every response queued since the last call. The asset getter runs only now, so
        /// pooled assets are cleared right before they are reused.
        /// </summary>
        public virtual void AsyncUpdate(float deltaTime)
        {
            foreach (PendingEventInfo eventInfo in tickEvents)
            {
                EventResponseAssets assets = eventInfo.getResponseAssets();
                DoApplyEventResponse(eventInfo.response, assets, eventInfo.transform);
            }

            tickEvents.Clear();
        }

        #region Rendering
        /// <summary>
        /// Created threads are drawn only in Playing and JustRespawned. In WaitingRespawn and Dead
        /// nothing is drawn except the touch overlay.
        /// </summary>
        public void Render(float deltaTime)
        {
            touchInputMgr.Render(deltaTime);

            Shared.Graphics.BaseCamera camera = manager.Camera;
            switch (state)
            {
                default:
                    break;
                case State.Playing:
                    RenderCreatedThreads();
                    character.Render(deltaTime, camera);
                    break;
                case State.WaitingEnemiesAppear:
                    character.Render(deltaTime, camera);
                    break;
                case State.WaitingRespawn:
                case State.Dead:
                    break;
                case State.JustRespawned:
                    RenderCreatedThreads();
                    character.Render(deltaTime, camera);
                    break;
                case State.FinishedLevel:
                    character.Render(deltaTime, camera);
                    break;
            }
        }

        /// <summary>
        /// Draws a radius-5 circle at the position, a 40-unit arrow along dir and a 40-unit line
        /// along up, then each created thread in yellow.
        /// </summary>
        public void DebugRender()
        {
            {
                Vector3 v = new Vector3(point.pos.X, point.pos.Y, 0);
                manager.Drawer.DrawCircle(v, new Vector3(0, 0, 1), 5, 8, Color.White);
                manager.Drawer.DrawArrow(v, v + 40 * new Vector3(dir.X, dir.Y, 0), Color.LightBlue, 0.2f);
                manager.Drawer.DrawLine(v, v + 40 * new Vector3(up.X, up.Y, 0), Color.Blue);
            }

            foreach (Thread t in createdThreads)
            {
                t.DebugRender(Graphics, manager.Drawer, Color.Yellow);
            }

            character.DebugRender(manager.Drawer);
            touchInputMgr.DebugRender(manager.Drawer);
        }

        #endregion

        #endregion

        /// <summary>
        /// Stores the assets getter rather than calling it, so the asset choice and reset happen
        /// when AsyncUpdate plays the event.
        /// </summary>
        protected virtual void AddNewEventResponse(ECOS.CharacterEventResponseDesc response, GetFreeResponseAssetsDelegate getResponseAssets, Matrix transform)
        {
            tickEvents.Add(new PendingEventInfo(response, getResponseAssets, transform));
        }

        /// <summary>
        /// Applies one response at the given transform. It can add a canvas force, spawn particle
        /// systems allowed by the detail level, restart the asset set's wave systems at the
        /// transform's position, and play a volume-capped sound.
        /// </summary>
        protected virtual void DoApplyEventResponse(ECOS.CharacterEventResponseDesc response, EventResponseAssets assets, Matrix transform)
        {
            CanvasForceDesc force;

            if (response.UseDefaultCanvasForceReaction || response.ApplyCanvasForce)
            {
                // The event position is the transform's translation, flattened to 2D.
                Vector2 pos = new Vector2(transform.Translation.X, transform.Translation.Y);
                if (response.UseDefaultCanvasForceReaction)
                    force = new CanvasForceDesc(CanvasForceDesc.DefaultDesc);
                else
                    force = new CanvasForceDesc(pos, response.InitialForce, response.InitialRadius, response.FinalRadius, response.Duration);

                // Overrides the position in both branches, so even the default force appears at
                // the event's location.
                force.pos = pos;
                Canvas.AddCanvasForce(force);
            }
            foreach (ECOS.CharacterParticleSystemDesc ps in response.ParticleSystems)
            {
                PSD psDesc = PSDM.Instance.GetParticleSystemDesc(ps.ParticleSystemName);
                if (psDesc != null)
                {
                    // The rotation in degrees and the offset form the local matrix, which is then
                    // composed with the event transform so the offset and rotation are taken
                    // relative to the event.
                    float angle = MathHelper.ToRadians(ps.Rotation);
                    Matrix localTransform = Matrix.CreateRotationZ(angle);
                    localTransform.Translation = ps.Offset;
                    Matrix particleTransform = localTransform * transform;
                    ParticleSystem particleSystem = null;
                    // A system is created only when its LevelOfDetail is no higher than the
                    // current graphics detail level; for example, level 2 is skipped when the
                    // setting is 1.
                    if(ps.LevelOfDetail <= (int)global::Graphics.GraphicsSettings.GraphicsDetailLevel )
                    {
                        particleSystem = manager.ParticleSystemManager.CreateParticleSystem(psDesc, particleTransform);
                    }

                    if (particleSystem != null)
                    {
                        particleSystem.Tint = ps.Tint;
                    }
                }
            }

            // Null slots in the asset set are skipped. Each wave system is reset before it is
            // moved and added, so a reused one starts over.
            for (int i = 0; i < assets.waveSystems.Length; ++i)
            {
                WaveSystem ws = assets.waveSystems[i];
                if (ws != null)
                {
                    ws.Reset();
                    ws.Pos = transform.Translation;
                    manager.ParticleSystemManager.AddWaveSystem(ws);
                }
            }

            SoundFXManager sndManager=SoundFXManager.Instance;
            {
                if (sndManager.SoundAvailable(response.SoundFX.SoundFilename))    /* Check the SoundEffect exists */
                {
                    SoundEffect soundEffect = sndManager[response.SoundFX.SoundFilename];
                    // The FX volume option is read as a 0–100 percentage; for example, 80 caps
                    // volume at 0.8. With no user the cap is 1.
                    float maxFXVolume = (manager.GameSetupInfo.User != null) ? manager.GameSetupInfo.User.Options.FXVolume / 100f : 1;
                    float vol = MathHelper.Clamp(response.SoundFX.Volume, 0, maxFXVolume);
                    soundEffect.Play(vol, 0, 0);
                }
            }
        }

        #region Events

        /// <summary>
        /// Only acts while Playing and unshielded, so a JustRespawned or shielded player survives
        /// the hit. It drops the drawing, picks a respawn spot, resets the multiplier to the
        /// remaining lives (3 lives then a death gives 2) and queues the death response. It then
        /// enters Dead at zero lives or WaitingRespawn otherwise.
        /// </summary>
        public void KillPlayer(KillReason method, Point killPoint, BaseEnemy enemy)
        {
            if (state == State.Playing && !shieldActive)
            {
                livesLeft--;
                createdThreads.Clear();
                creatingNewThread = false;
                character.Active = false;

                // The respawn spot is chosen immediately from the death position, not when the
                // timer ends.
                point = FindRespawnPos();


                scoreMultiplier = (float)livesLeft;
                AddNewEventResponse(manager.PlayerSetupInfo.KilledEventResponse, GetDieResponseAssets, character.Transform);


                if (PlayerKilledEvent != null)
                    PlayerKilledEvent.Invoke(this);

                if (livesLeft <= 0)
                {
                    state = State.Dead;
                    stateTimer = 0.0f;
                    return;
                }

                state = State.WaitingRespawn;
                stateTimer = manager.PlayerSetupInfo.RespawnTimer;
            }
        }

        /// <summary>
        /// Finds the crossing nearest the segment's start, judged by its segment parameter, among
        /// all created threads. pos is written only when some thread is crossed.
        /// </summary>
        public bool SegmentIntersectsThreads(Segment2D segment, ref Vector2 pos, out Thread threadIntersected)
        {
            threadIntersected = null;
            float minT = float.MaxValue;

            foreach (Thread t in createdThreads)
            {
                Vector2 p = Vector2.Zero;
                if (t.DoesSegmentCrossThread(segment, ref p))
                {
                    float tt = segment.GetTFromPoint(p);
                    if (tt < minT)
                    {
                        minT = tt;
                        pos = p;
                        threadIntersected = t;
                    }

                }
            }

            // minT stays at MaxValue only when no thread was crossed.
            return (minT != float.MaxValue);
        }

        #endregion

        /// <summary>
        /// An enemy kill adds 0.5 to the multiplier and a player kill adds 1. The score passed in
        /// is added as given and remembered as lastScore, then the matching event fires.
        /// </summary>
        public void AddKillScore(bool isEnemyKilled, float score)
        {
            if (isEnemyKilled)
            {
                scoreMultiplier += 0.5f;
            }
            else
            {
                scoreMultiplier += 1f;
            }

            lastScore = score;
            this.score += lastScore;

            if (isEnemyKilled && PlayerKillsEnemyEvent != null)
                PlayerKillsEnemyEvent(this);
            else if (!isEnemyKilled && PlayerKillsPlayerEvent != null)
                PlayerKillsPlayerEvent(this);
        }

        public void AddAreaScore(int scoreToAdd)
        {
            score += (int)(scoreToAdd * AreaScoreMultiplier);
        }

        /// <summary>
        /// Starts at the closest web point to Pos. While that spot hits a wall, it walks 40 units
        /// forward and backward along the web, up to 20 times, preferring the forward spot.
        /// </summary>
        CanvasPoint FindRespawnPos()
        {
            Point p = Canvas.Web.FindClosestPointOnWeb(Pos);
            CanvasPoint res = new CanvasPoint(Canvas, p);

            Vector2 intPos = new Vector2(p.X, p.Y);
            bool collided = Canvas.CollideAgainstWalls(collisionCircleRadius, intPos, CollideAgainstWallsWhileOnThread, ref intPos);
            CanvasPoint f = new CanvasPoint(res);
            CanvasPoint b = new CanvasPoint(res);


            for (int i = 0; collided && i < 20; ++i)
            {

                // f and b keep walking from where they were, so after k steps each is 40·k units
                // from the start. Once no free spot is found after 20 steps, the closest web point
                // is returned.
                f = f.Forward(40);
                b = b.Backward(40);

                intPos = new Vector2(f.pos.X, f.pos.Y);
                collided = Canvas.CollideAgainstWalls(collisionCircleRadius, intPos, CollideAgainstWallsWhileOnThread, ref intPos);
                if (!collided)
                    res = f;
                else
                {
                    intPos = new Vector2(b.pos.X, b.pos.Y);
                    collided = Canvas.CollideAgainstWalls(collisionCircleRadius, intPos, CollideAgainstWallsWhileOnThread, ref intPos);
                    if (!collided)
                        res = b;
                }

            }

            return res;
        }

        /// <summary>
        /// depth is passed by ref across threads, so each thread is rendered at the depth the
        /// previous one left.
        /// </summary>
        void RenderCreatedThreads()
        {
            Canvas.ThreadRenderer.DashThread = false;

            Canvas.ThreadRenderer.StartRenderingThreads(manager.Camera);
            float depth = 0;
            foreach (Thread t in createdThreads)
            {
                t.Render(Canvas.ThreadRenderer, CreatedThreadsColor, ref depth);
            }
            Canvas.ThreadRenderer.EndRenderingThreads();
        }

        public void UpdatePlaying(float deltaTime)
        {
            UpdateSpeed();

            // Drawing starts only when the button is held and the point accepts the direction. It
            // seeds a thread from the current point to point + direction, one unit long for unit
            // directions, and drops the carried remainder.
            if (!creatingNewThread && inputs.createNewThread)
            {
                creatingNewThread = point.IsValidNewThreadDir(inputs.direction);
                if (creatingNewThread)
                {
                    createdThreads.Clear();
                    Point p1 = point.pos;
                    Point p2 = new Point(p1.X + (int)(inputs.direction.X), p1.Y + (int)(inputs.direction.Y));
                    createdThreads.Add(new Thread(Canvas, p1, p2));
                    accumMovement = Vector2.Zero;
                }
            }

            if (!creatingNewThread)
            {
                Vector2 lastPos = ActorPos;
                // The step uses the snapped movement direction plus the remainder carried from the
                // last frame.
                Vector2 playerMovement = speed * deltaTime * inputs.movDirection + accumMovement;
                AdaptPointToThreads(playerMovement);

                Vector2 newPos = ActorPos;
                // A wall hit snaps the position to the rounded collision result, clears the
                // remainder and re-finds which web threads pass through the new point.
                bool hasCollided = Canvas.CollideAgainstWalls(collisionCircleRadius, lastPos, false, ref newPos);
                if (hasCollided)
                {
                    accumMovement = new Vector2(0, 0);
                    Point npt = new Point((int)Math.Round(newPos.X), (int)Math.Round(newPos.Y));
                    point.pos = npt;
                    Canvas.Web.FindThreads(npt, ref point.threads);
                }

                AdaptPointToPath(lastPos, ref newPos);
                UpdateDirAndUp(lastPos, newPos);

            }
            else
            {
                UpdateNewThreadsActive(deltaTime);
            }

            // Speeds up the animation when the movement vector is longer than 0.5, since 0.25 is
            // 0.5 squared.
            bool speedUp = inputs.movDirection.LengthSquared() > 0.25f;

            character.SetAnimationSpeedUp(speedUp);

            CheckPlayerPosIsValid();
        }


        /// <summary>
        /// Keeps touch input off and the animation calm while waiting. When the timer ends it
        /// enters JustRespawned with a 2-second shield, queues the respawn response and turns the
        /// character and touch input back on.
        /// </summary>
        public void UpdateWaitingRespawn(float deltaTime)
        {
            touchInputMgr.Deactivate();


            character.SetAnimationSpeedUp(false);

            if (stateTimer <= 0)
            {
                state = State.JustRespawned;
                shieldActive = true;
                elapsedShieldTime = targetShieldTime - ShieldTimeAfterRespawn;
                AddNewEventResponse(manager.PlayerSetupInfo.RespawnedEventResponse, GetRespawnResponseAssets, character.Transform);
                character.Active = true;
                touchInputMgr.Activate();
            }
        }

        public void UpdateDeadOrFinished(float deltaTime)
        {
            touchInputMgr.Deactivate();

        }

        public void UpdateWaitingEnemiesAppear(float deltaTime)
        {
            // Leaves the waiting state once the enemies manager reports that it is playing.
            if (Canvas.EnemiesManager.CurrState == EnemiesManager.State.Playing)
            {
                state = State.Playing;
            }
        }

        /// <summary>
        /// Moves shorter than one unit keep the old axes, which avoids normalising a near-zero
        /// vector. up becomes the sum of the inside normals of threads perpendicular to dir. If
        /// those cancel, as opposite normals do, or none exist, it falls back to dir rotated a
        /// quarter turn.
        /// </summary>
        void UpdateDirAndUp(Vector2 posBefore, Vector2 posAfter)
        {
            if (Vector2.DistanceSquared(posBefore, posAfter) >= 1)
            {
                dir = posAfter - posBefore;
                dir.Normalize();
                if (point.threads.Count > 0)
                {
                    up = new Vector2(0, 0);
                    foreach (Thread t in point.threads)
                    {
                        Vector2 u = new Vector2(t.InsideDirNorm.X, t.InsideDirNorm.Y);
                        if (Math.Abs(Vector2.Dot(dir, u)) < 0.0001f)
                            up += u;
                    }
                    // Inside normals are integer unit Points, so one perpendicular normal gives
                    // exactly 1 and is kept.
                    if (up.LengthSquared() < 1)
                        up = new Vector2(-dir.Y, dir.X);
                    else
                        up.Normalize();
                }
                else
                {
                    up = new Vector2(-dir.Y, dir.X);
                }
            }
        }

        /// <summary>
        /// The canvas slowdown factor at the position scales the setup speed, together with the
        /// global PlayerSpeedFactor.
        /// </summary>
        void UpdateSpeed()
        {

            float slowDownFactor = Canvas.GetSlowdownFactorForPosition(collisionCircleRadius, ActorPos, true);
            speed = slowDownFactor * PlayerSpeedFactor * manager.PlayerSetupInfo.PlayerSpeed;
        }

        /// <summary>
        /// Skipped while drawing, because the player then sits on a created thread that is not yet
        /// in the web. Otherwise it drops threads no longer in the web, re-finds threads containing
        /// the point, and as a last resort attaches the nearest thread and logs its distance.
        /// </summary>
        void CheckPlayerPosIsValid()
        {
            if (createdThreads.Count > 0)
                return;

            WebThread web = Canvas.Web;
            for (int i = point.threads.Count - 1; i >= 0; --i)
            {
                int index = web.Threads.IndexOf(point.threads[i]);
                if (index < 0)
                    point.threads.RemoveAt(i);
            }

            if (point.threads.Count == 0)
            {
                foreach (Thread t in web.Threads)
                {
                    if (t.PointInThread(point.pos))
                    {
                        point.threads.Add(t);
                    }

                }

                if (point.threads.Count == 0)
                {
                    Log.WriteErrorLine("Error! Player is not on a thread!!!");
                    float bestDist = float.MaxValue;
                    Thread closestThread = null;
                    foreach (Thread t in web.Threads)
                    {
                        float dist = t.DistanceToPoint(point.pos);
                        if (dist < bestDist)
                        {
                            bestDist = dist;
                            closestThread = t;
                        }
                    }
                    Log.WriteErrorLine("Adding a thread that's " + bestDist + " units away from the player");
                    point.threads.Add(closestThread);
                }
            }
        }

        /// <summary>
        /// Projects the target point onto each thread the player is on and keeps the projection
        /// that moved farthest in Manhattan distance. For example, at a crossing moving right by 2,
        /// the horizontal thread gives 2 and the vertical gives 0, so horizontal wins. Because
        /// delta starts at -1, the first thread is taken even when nothing moved.
        /// </summary>
        void AdaptPointToThreads(Vector2 movement)
        {
            if (movement == Vector2.Zero)
                return;
            Vector2 newPos = new Vector2(point.pos.X + movement.X, point.pos.Y + movement.Y);
            Point pt = new Point((int)Math.Round(newPos.X), (int)Math.Round(newPos.Y));
            CheckPointInCanvasBounds(ref pt);
            CanvasPoint bestPoint = point;
            Thread bestThread = null;
            int totalDelta = -1;
            for (int i = 0; i < point.threads.Count; ++i)
            {
                CanvasPoint closerPoint = point.threads[i].AdaptPointToThread(pt);
                int delta = Math.Abs(closerPoint.pos.X - point.pos.X) + Math.Abs(closerPoint.pos.Y - point.pos.Y);
                if (delta > totalDelta)
                {
                    totalDelta = delta;
                    bestPoint = closerPoint;
                    bestThread = point.threads[i];
                }
            }
            point = bestPoint;

            // Keeps only the remainder along the chosen thread's axis. A remainder above 0.5 means
            // the projection was blocked, for example at a thread end, and it is dropped.
            if (bestThread != null)
            {
                if (bestThread.IsHorizontal)
                {
                    accumMovement.Y = 0;
                    accumMovement.X = newPos.X - point.pos.X;
                    if (Math.Abs(accumMovement.X) > 0.5f)
                        accumMovement.X = 0;
                }
                if (bestThread.IsVertical)
                {
                    accumMovement.X = 0;
                    accumMovement.Y = newPos.Y - point.pos.Y;
                    if (Math.Abs(accumMovement.Y) > 0.5f)
                        accumMovement.Y = 0;
                }
            }
        }


        /// <summary>
        /// While the button is held, this extends the chain, checks whether it closed on the web
        /// and handles walls. When the button is released, the chain rewinds.
        /// </summary>
        void UpdateNewThreadsActive(float deltaTime)
        {


            Vector2 posBefore = ActorPos;

            if (inputs.createNewThread)
            {
                UpdateCreatingNewThread(deltaTime);

                // A single segment that lies entirely on the existing web is not new area, so it
                // is discarded.
                if (createdThreads.Count == 1)
                {
                    if (Canvas.Web.ThreadInWeb(LastThread))
                        createdThreads.Clear();
                }

                // Closing on the web moves the player to the snapped end, gives the chain to the
                // canvas (which uses the threads passed in), clears the local list, and then
                // queues the area-covered response and event.
                if (CheckIfCreatedThreadIntersectsWeb())
                {
                    creatingNewThread = false;
                    point.pos = LastThread.EndPoint;
                    Canvas.AddThreads(createdThreads, this);


                    createdThreads.Clear();

                    AddNewEventResponse(manager.PlayerSetupInfo.AreaCoveredEventResponse, GetFreeAreaCoveredAssets, character.Transform);

                    if (PlayerFilledSpaceEvent != null)
                        PlayerFilledSpaceEvent(this);
                }

                Vector2 posAfter = ActorPos;

                AdaptPointToPath(posBefore, ref posAfter);

                // After a wall hit, the collided position is kept only if it shares X or Y with
                // the last thread's start, which keeps the segment axis-aligned; otherwise the
                // player stays put. The position is truncated rather than rounded.
                bool hasCollided = Canvas.CollideAgainstWalls(collisionCircleRadius, posBefore,false, ref posAfter);
                if (hasCollided)
                {

                    Thread lastThread = LastThread;
                    if (lastThread == null ||
                        ((lastThread.StartPoint.X - posAfter.X != 0) && (lastThread.StartPoint.Y - posAfter.Y != 0)))
                        posAfter = posBefore;

                    point.pos = new Point((int)posAfter.X, (int)posAfter.Y);

                    if (lastThread != null)
                    {
                        lastThread.EndPoint = point.pos;
                    }
                }
                UpdateDirAndUp(posBefore, posAfter);
            }
            else
            {
                // The arguments are swapped, so while rewinding dir points back the way the thread
                // was drawn, not the way the player is moving.
                UpdateGrowThreadsBackwards(deltaTime);
                Vector2 posAfter = ActorPos;
                UpdateDirAndUp(posAfter, posBefore);
            }
        }


        /// <summary>
        /// Does nothing without input. The same direction as the last segment extends it. A new
        /// direction starts a linked segment, unless it reverses the last one or, for the first
        /// segment, fails IsValidInitialDir. Afterwards the position follows the end, and a
        /// self-crossing step is undone.
        /// </summary>
        void UpdateCreatingNewThread(float deltaTime)
        {
            if (inputs.direction.X == 0 && inputs.direction.Y == 0)
                return;

            CanvasPoint lastPoint = point;
            Thread lastThread = LastThread;
            Vector2 lastDir = (lastThread != null) ? new Vector2(lastThread.DirNorm.X, lastThread.DirNorm.Y)
                                            : Vector2.Zero;
            Point endPoint = point.pos;
            if (inputs.direction.X == 0)
                accumMovement.X = 0;
            if (inputs.direction.Y == 0)
                accumMovement.Y = 0;

            if (inputs.direction != lastDir)
            {
                // A last thread whose DirNorm is (0,0) has no length, so it is removed before
                // turning.
                if (lastThread != null && lastDir.X == 0 && lastDir.Y == 0)
                {
                    createdThreads.Remove(lastThread);
                }
                bool isValidNewDir = (inputs.direction != -lastDir) && (createdThreads.Count > 0 || IsValidInitialDir(point, inputs.direction));
                if (isValidNewDir)
                {
                    Vector2 playerMovement = speed * deltaTime * inputs.direction + accumMovement;
                    Vector2 newPos = new Vector2(point.pos.X + playerMovement.X, point.pos.Y + playerMovement.Y);
                    endPoint = new Point((int)Math.Round(newPos.X), (int)Math.Round(newPos.Y));
                    CheckPointInCanvasBounds(ref endPoint);

                    // With no chain yet, a first segment is made only if its end leaves the web;
                    // otherwise the player just moves along the existing threads.
                    if (createdThreads.Count > 0 || !point.canvas.Web.PointInWebThread(endPoint))
                    {
                        Thread newThread = new Thread(point.canvas, point.pos, endPoint);
                        if (LastThread != null)
                        {
                            Thread.LinkThreads(LastThread, newThread);
                        }
                        createdThreads.Add(newThread);
                    }
                    // C# % keeps the sign of the left operand, so a 0.7 remainder becomes 0.2 and
                    // -0.7 becomes -0.2.
                    accumMovement = new Vector2((newPos.X - endPoint.X) % .5f, (newPos.Y - endPoint.Y) % .5f);
                }
            }
            else
            {
                Vector2 playerMovement = speed * deltaTime * inputs.direction + accumMovement;
                Vector2 newPos = new Vector2(point.pos.X + playerMovement.X, point.pos.Y + playerMovement.Y);
                endPoint = new Point((int)Math.Round(newPos.X), (int)Math.Round(newPos.Y));
                CheckPointInCanvasBounds(ref endPoint);
                // Reaching here means direction equals lastDir, which is non-zero, so lastThread
                // is not null.
                lastThread.EndPoint = endPoint;
                accumMovement = new Vector2(newPos.X - endPoint.X, newPos.Y - endPoint.Y);
            }

            // While drawing, the player's only thread is the last created one. With no chain, the
            // point is rebuilt from the canvas instead.
            point.pos = endPoint;
            if (createdThreads.Count > 0)
            {
                point.threads.Clear();
                point.threads.Add(LastThread);
            }
            else
            {
                point = new CanvasPoint(point.canvas, point.pos);
            }

            // If the new end crosses an earlier segment, the player and the last segment's end
            // return to where this step began.
            if (LastThread != null && IsCreatedThreadCrossingItself())
            {
                point = lastPoint;
                LastThread.EndPoint = lastPoint.pos;
                point.threads.Clear();
                point.threads.Add(LastThread);
            }

        }

        /// <summary>
        /// Rewinds the chain by speed × both rewind factors × deltaTime, removing whole segments
        /// while the distance covers them. For example, with l = 5 and a last segment of 3, that
        /// segment goes, and the previous one is shortened by 2. Once the chain is empty, drawing
        /// ends and the point is rebuilt from the canvas.
        /// </summary>
        void UpdateGrowThreadsBackwards(float deltaTime)
        {

            if (createdThreads.Count == 0)
            {
                creatingNewThread = false;
                point = new CanvasPoint(point.canvas, point.pos);
                return;
            }

            Thread lastThread = LastThread;
            Vector2 d = new Vector2(lastThread.DirNorm.X, lastThread.DirNorm.Y);

            float l = speed * SetupInfo.PlayerRewindSpeedFactor * PlayerRewindSpeed * deltaTime;

            Vector2 playerMovement = -l * d + accumMovement;
            float threadLength = lastThread.Length;
            while (threadLength <= l && lastThread != null)
            {
                point.pos = lastThread.StartPoint;
                l -= threadLength;

                createdThreads.Remove(lastThread);
                point.threads.Clear();
                if (createdThreads.Count > 0)
                {
                    lastThread = LastThread;
                    point.threads.Add(lastThread);
                    // The kept segment no longer points to the removed one.
                    lastThread.Next = null;
                    d = new Vector2(lastThread.DirNorm.X, lastThread.DirNorm.Y);
                    playerMovement = -l * d;
                    accumMovement = new Vector2(0, 0);
                    threadLength = lastThread.Length;
                }
                else
                    lastThread = null;
            }



            if (lastThread != null)
            {
                Vector2 newPos = new Vector2(point.pos.X + playerMovement.X, point.pos.Y + playerMovement.Y);
                Point endPoint = new Point((int)Math.Round(newPos.X), (int)Math.Round(newPos.Y));
                lastThread.EndPoint = endPoint;
                accumMovement = new Vector2(newPos.X - endPoint.X, newPos.Y - endPoint.Y);
                point.pos = endPoint;
            }
            else
            {
                creatingNewThread = false;
                point = new CanvasPoint(point.canvas, point.pos);
            }


        }

        /// <summary>
        /// Snaps to the first node of a valid touch path when this step carried the player past it,
        /// and moves the end of any open created thread with it.
        /// </summary>
        void AdaptPointToPath(Vector2 posBefore, ref Vector2 posAfter)
        {

            PlayerPath path = touchInputMgr.CurrentPath;
            if (path != null && path.Valid)
            {
                Vector2 dest = new Vector2(path.Nodes[0].Pos.X, path.Nodes[0].Pos.Y);
                Vector2 v1 = dest - posBefore;
                Vector2 v2 = dest - posAfter;

                float dp = Vector2.Dot(v1, v2);

                // A negative dot product means the step went past the path node, so the player
                // snaps onto the node. An open line's end snaps with it, when there is one.
                if (dp < 0)
                {
                    posAfter = dest;
                    point.pos = path.Nodes[0].Pos;

                    if (creatingNewThread && createdThreads.Count > 0)
                    {
                        createdThreads[createdThreads.Count - 1].EndPoint = point.pos;
                    }

                }
            }


        }

        /// <summary>
        /// When the last created thread hits the web, its end is clipped to the hit point. A lone
        /// first segment is tested from one unit past its start, because that start lies on the web
        /// and would always count; it needs a length above 1.
        /// </summary>
        bool CheckIfCreatedThreadIntersectsWeb()
        {
            Thread lastThread = LastThread;
            Point webPt;
            bool intersects = false;
            if (lastThread == null)
                return false;
            if (createdThreads.Count == 1)
            {
                if (lastThread.Length > 1)
                {
                    Point p = new Point(lastThread.StartPoint.X + lastThread.DirNorm.X, lastThread.StartPoint.Y + lastThread.DirNorm.Y);
                    Thread t = new Thread(lastThread.Canvas, p, lastThread.EndPoint);
                    intersects = lastThread.Canvas.Web.IntersectsWeb(t, out webPt);
                    if (intersects)
                    {
                        lastThread.EndPoint = webPt;
                    }
                }

            }
            else
            {
                intersects = Canvas.Web.IntersectsWeb(lastThread, out webPt);
                if (intersects)
                {
                    lastThread.EndPoint = webPt;
                }
            }

            return intersects;
        }

        /// <summary>
        /// Clamps each axis independently to the canvas edges.
        /// </summary>
        void CheckPointInCanvasBounds(ref Point pt)
        {
            Canvas c = Canvas;
            if (pt.X < c.Left)
                pt.X = c.Left;
            else if (pt.X > c.Right)
                pt.X = c.Right;

            if (pt.Y < c.Top)
                pt.Y = c.Top;
            else if (pt.Y > c.Bottom)
                pt.Y = c.Bottom;
        }

        /// <summary>
        /// With undoing disallowed, this rejects a first direction opposite to the inside normal of
        /// any thread the point is on. The direction is rounded to a Point for the comparison.
        /// </summary>
        bool IsValidInitialDir(CanvasPoint pt, Vector2 vDir)
        {
            if (allowUndoing)
                return true;

            bool res = true;
            Point dir = new Point((int)Math.Round(vDir.X), (int)Math.Round(vDir.Y));

            foreach (Thread t in pt.threads)
            {
                Point p = t.InsideDirNorm;
                Point opp = new Point(-p.X, -p.Y);
                if (dir == opp)
                    res = false;
            }

            return res;
        }

        /// <summary>
        /// Tests the last segment against all but the final two. The last is itself, and its
        /// predecessor shares an endpoint with it, so with three segments only index 0 is tested.
        /// </summary>
        bool IsCreatedThreadCrossingItself()
        {
            Thread lastThread = LastThread;
            Point inters = new Point();
            bool isCrossing = false;
            for (int i = 0; !isCrossing && i < createdThreads.Count - 2; ++i)
                isCrossing = Thread.Intersect(lastThread, createdThreads[i], ref inters);

            return isCrossing;
        }

        public void StartPowerUpReward(Enemies.PowerUp powerUp)
        {
            switch (powerUp.PowerUpType)
            {
                case EcoFishSetupInfo.PowerUpType.ScoreMultiplicator:
                    scoreMultiplier += powerUp.PowerUpScoreMultiplicatorInc;

                    break;
                case EcoFishSetupInfo.PowerUpType.Time:
                    if (TimeIncreasedEvent != null)
                    {
                        TimeIncreasedEvent(this, powerUp.PowerUpExtraTime);
                    }

                    break;
                case EcoFishSetupInfo.PowerUpType.Shield:
                    // Replaces any running shield, so a shorter pickup can cut a longer remaining
                    // shield down.
                    shieldActive = true;
                    elapsedShieldTime = 0f;
                    targetShieldTime = powerUp.PowerUpShieldDuration;
                    break;

                case EcoFishSetupInfo.PowerUpType.SlowDownEnemies:
                    manager.Canvas.EnemiesManager.StartPowerUp(powerUp);
                    break;
                case EcoFishSetupInfo.PowerUpType.ExtraLife:
                    livesLeft++;
                    break;
            }

            if (PlayerAcquiredPowerUpEvent != null)
                PlayerAcquiredPowerUpEvent(this);
        }

        /// <summary>
        /// In the last 3 seconds the shield blinks, shown when remaining mod 0.5 exceeds 0.25; for
        /// example, 2.8 shows and 2.6 hides. On expiry both timers reset to zero and the shield is
        /// hidden.
        /// </summary>
        void UpdatePowerUps(float deltaTime)
        {

            if (shieldActive)
            {
                character.RenderShield = true;
                elapsedShieldTime += deltaTime;
                float remaining = targetShieldTime - elapsedShieldTime;
                shieldActive = remaining > 0;

                if (remaining < 3f)
                {
                    bool render = ((remaining % 0.5f) > 0.25f);
                    character.RenderShield = render;
                }

                if (!shieldActive)
                {
                    elapsedShieldTime = 0;
                    targetShieldTime = 0f;
                    character.RenderShield = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the character from the setup's render description instead of the user's skin,
        /// without re-adding items, and reloads speed and the undo flag.
        /// </summary>
        public void UpdatePlayerFromEditor()
        {
            character = new Character(Graphics, manager.Content, manager.BatchRender, manager.ParticleSystemManager, manager.PlayerSetupInfo.RenderDesc);
            speed = manager.PlayerSetupInfo.PlayerSpeed;
            allowUndoing = manager.PlayerSetupInfo.AllowUndoing;
        }


        public void TriggerAreaCoveredEvent()
        {
            AddNewEventResponse(manager.PlayerSetupInfo.AreaCoveredEventResponse, GetFreeAreaCoveredAssets, character.Transform);
        }

        public void TriggerRespawnedEvent()
        {
            AddNewEventResponse(manager.PlayerSetupInfo.RespawnedEventResponse, GetRespawnResponseAssets, character.Transform);
        }

        #region update input

        /// <summary>
        /// direction takes the last pressed key in the order Left, Right, Up, Down, while
        /// movDirection sums them. For example, Left+Right gives direction (1,0) but no movement.
        /// Up is negative Y, and either Control key draws.
        /// </summary>
        public void UpdateKeyboard(float deltaTime)
        {
            KeyboardState ks = manager.InputManager.KeyboardState;

            inputs.direction = new Vector2(0, 0);
            inputs.movDirection = new Vector2(0, 0);

            if (ks.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Left))
            {
                inputs.direction = new Vector2(-1, 0);
                inputs.movDirection += new Vector2(-1, 0);
            }
            if (ks.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Right))
            {
                inputs.direction = new Vector2(1, 0);
                inputs.movDirection += new Vector2(1, 0);
            }
            if (ks.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Up))
            {
                inputs.direction = new Vector2(0, -1);
                inputs.movDirection += new Vector2(0, -1);
            }
            if (ks.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Down))
            {
                inputs.direction = new Vector2(0, 1);
                inputs.movDirection += new Vector2(0, 1);
            }

            inputs.thumbDirection = inputs.movDirection;

            inputs.createNewThread = ks.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.LeftControl) ||
                                        ks.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.RightControl);

        }


        /// <summary>
        /// The stick's Y is flipped to screen coordinates and then snapped to its dominant axis as
        /// a unit vector. For example, (0.6, 0.3) flips to (0.6, -0.3) and becomes (1, 0).
        /// thumbDirection keeps the analog value, and A or the right shoulder draws.
        /// </summary>
        public void UpdateGamePad(float deltaTime)
        {
            GamePadState gs = GamePad.GetState((PlayerIndex)inputType);

            inputs.direction = gs.ThumbSticks.Left;
            inputs.direction.Y = -inputs.direction.Y;
            inputs.thumbDirection = inputs.direction;
            inputs.createNewThread = (gs.Buttons.A == ButtonState.Pressed || gs.Buttons.RightShoulder == ButtonState.Pressed);


            float absX = Math.Abs(inputs.direction.X);
            float absY = Math.Abs(inputs.direction.Y);

            if (inputs.direction == Vector2.Zero)
                inputs.movDirection = inputs.direction;
            else if (absX >= absY)
                inputs.movDirection = new Vector2(inputs.direction.X / absX, 0);
            else
                inputs.movDirection = new Vector2(0, inputs.direction.Y / absY);

            inputs.direction = inputs.movDirection;


        }


        #endregion

        /// <summary>
        /// Takes the oldest of the four sets, moves it to the back and clears it, so each set is
        /// reused on every fourth request.
        /// </summary>
        protected EventResponseAssets GetFreeAreaCoveredAssets()
        {
            EventResponseAssets assets = areaCoveredEventAssets[0];
            areaCoveredEventAssets.RemoveAt(0);
            areaCoveredEventAssets.Add(assets);

            assets.Clear(manager.ParticleSystemManager);

            return assets;
        }

        /// <summary>
        /// Clears the single death asset set before handing it out again.
        /// </summary>
        protected EventResponseAssets GetDieResponseAssets()
        {
            dieEventAssets.Clear(manager.ParticleSystemManager);
            return dieEventAssets;
        }

        /// <summary>
        /// Clears the single respawn asset set before handing it out again.
        /// </summary>
        protected EventResponseAssets GetRespawnResponseAssets()
        {
            respawnEventAssets.Clear(manager.ParticleSystemManager);

            return respawnEventAssets;
        }

        /// <summary>
        /// Target of the GamePadUpdateEvent subscription made in RegisterCallbacks.
        /// </summary>
        public void OnGamePadUpdate(object sender, GamePadEventArgs args)
        {

        }
    }
}
