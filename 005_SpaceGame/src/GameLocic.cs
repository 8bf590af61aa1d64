/*
 * Boots and runs the game. The constructor reads the config and string files, picks the display
 * modes, and attaches the framework components. Initialize reports hardware figures and starts the
 * job system. LoadContent loads fonts on the UI thread and then starts a background thread that
 * fills the global texture, model, effect and particle dictionaries and builds the screens. Until
 * that thread sets loadingComplete, Draw shows an animated loading screen and Update rethrows any
 * loader exception. After that, each Update waits for the previous collision pass, delivers its
 * events, starts the next pass, and then updates the active screen chosen by globals.GameState,
 * which ChangeGameState switches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using torravan.Storage;
using dotgametracker;

using torravan.Awards;
using Velronor.GUI.DebugMenu;

using JobProfilerRemote;
using BulletRecoil;
using System.IO;
using System.Globalization;

namespace SpaceGame
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class GameLocic : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Milliseconds Draw sleeps after each loading-screen frame. This caps that loop at roughly
        /// 40 frames per second (1000 / 25), plus the time spent drawing.
        /// </summary>
        private const int my_loading_ms_waittime = 25;

        /// <summary>
        /// Created in the constructor and hidden right away. ShowFPS reads and writes its Visible
        /// flag and checks for null first, so the property also works before the counter exists.
        /// </summary>
        private static FPS_Counter fps_counter = null;

        /// <summary>
        /// The screen fields below are assigned on the loading thread, so they stay null until
        /// loadingComplete turns true. Update and Draw reach them only after that flag is set.
        /// </summary>
        public IntroScreen introScreen;
        public BattleScreen battleScreen;
        public BriefingScreen briefingScreen;
        public MissionSelectionScreen missionSelectionScreen;
        public ShipYardScreen shipYardScreen;
        public SkirmishShipYardScreen skirmishShipYardScreen;
        public TraderScreen traderScreen;

        public MainScreen_PC mainScreen_PC;

        private GameScreen my_active_screen;

        /// <summary>
        /// Kept in a static field so the static LoadTextures can assign its tonemap texture at the
        /// end of loading.
        /// </summary>
        private static ColorCorrectionPostFX the_post_correction_fx = null;

        /// <summary>
        /// Drawn by the loading branch of Draw. It is loaded on the UI thread before the loader
        /// thread starts, so it is ready on the first loading frame.
        /// </summary>
        private Texture2D loadingBG;

        /// <summary>
        /// Background thread started by LoadContent. Success is signalled through loadingComplete
        /// and failure through my_loading_thread_exception.
        /// </summary>
        private System.Threading.Thread loadingThread;
        private float rotation;

        /// <summary>
        /// Written true by the loading thread once every resource and screen exists. Update and
        /// Draw check it each frame to choose between the loading screen and normal play.
        /// </summary>
        private bool loadingComplete;

        /// <summary>
        /// Null unless globals.debug_enableDebugMenu was set. Update tests for null before reading
        /// Visible, and holds back screen input while the menu is shown.
        /// </summary>
        private DebugMenu my_dbg_menu = null;
        /// <summary>
        /// Created in Initialize and sent one set of hardware statistics.
        /// </summary>
        public Tracker myTracker;

        /// <summary>
        /// Variable will be reset by the non-ui thread at the end of loading.
        /// This thread will check the variable each update. When the variable
        /// is not null anymore, it will re-throw the exception. I did this
        /// because we dont get exception messages from the other thread.
        /// </summary>
        protected Exception my_loading_thread_exception = null;

        /// <summary>
        /// Native SDL2 entry points bound by the shared library file name. They can be called only
        /// where that library loads. LockMouseToWindow uses the window grab.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")]
        public static extern void SDL_SetWindowGrab(IntPtr window, bool grabbed);

        /// <summary>
        /// SDL reports system RAM in megabytes. Initialize shifts the value left by 20 to turn it
        /// into bytes.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")]
        public static extern int SDL_GetSystemRAM();

        /// <summary>
        /// Receives three 256-entry ramps of 16-bit values, one per colour channel, which SetGamma
        /// builds.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")]
        public static extern int SDL_SetWindowGammaRamp(IntPtr window, short[] red, short[] green, short[] blue);

        /// <summary>
        /// Record of memory totals and availabilities. Initialize fills only TotalPhysical.
        /// </summary>
        public struct MemoryStatus
        {
            public uint Length;
            public uint MemoryLoad;
            public ulong TotalPhysical;
            public ulong AvailablePhysical;
            public ulong TotalPageFile;
            public ulong AvailablePageFile;
            public ulong TotalVirtual;
            public ulong AvailableVirtual;
        }

        /// <summary>
        /// Debug-menu readout. GC.GetTotalMemory(false) gives managed heap bytes without forcing a
        /// collection, and the value is divided by 1048576 and shown with two decimals, e.g.
        /// 52428800 bytes reads "50.00 MB". The setter ignores any value it is given.
        /// </summary>
        [DebugMenuItemDisplayAttribute("Total Memory")]
        public static string MemoryUsed
        {
            get { return ((double)GC.GetTotalMemory(false) / (1024.0d * 1024.0d)).ToString(".00") + " MB"; }
            set { }
        }

        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        };

        /// <summary>
        /// Grabs input for the window of globals.game so the pointer stays inside it. It runs once
        /// after loading starts and again on every Update while the game is active, so the grab is
        /// renewed whenever the window is active again.
        /// </summary>
        protected void LockMouseToWindow()
        {
            SDL_SetWindowGrab(globals.game.Window.Handle, true);
        }

        /// <summary>
        /// Debug-menu switch for the FPS counter. It reads false and drops writes while the counter
        /// does not exist.
        /// </summary>
        [DebugMenuItemBoolean("Rendering.FPS", DefaultBooleanNames.VisibleInvisible)]
        static public bool ShowFPS
        {
            get { return fps_counter != null && fps_counter.Visible; }
            set { if (fps_counter != null) fps_counter.Visible = value; }
        }

        /// <summary>
        /// Debug-menu counter. Update compares it with LastFakeSignOutOfGamer, and any change, up
        /// or down, runs the same reset as a real sign-out of the first player. The new value is
        /// then stored, so each change fires the reset once.
        /// </summary>
        [DebugMenuItemInteger("Fake Gamer Sign Out", Min = 0, Max = 100, Step = 1)]
        static public int FakeSignOutOfGamer=0;
        static public int LastFakeSignOutOfGamer=0;
        [DebugMenuItemBoolean("Game.Disable Collision", DefaultBooleanNames.YesNo)]
        static public bool DisableCollisionManagerUpdate = false;

        /// <summary>
        /// Order matters in this constructor. The content and graphics managers must exist before
        /// readConfig writes fullscreen, multisampling and vsync into globals.graphics. The strings
        /// must be read before the storage visualization asks for "loading_data" and "saving_data"
        /// below.
        /// </summary>
        public GameLocic() {
            my_is_game_object_update_enabled = true;
            device_selection_timeout = 100;
            Content = globals.content = new ZalnoVia.XnaUtilities.JadeContentManager(Services);
            globals.graphics = new GraphicsDeviceManager(this);

            // Keeps display modes that are at least 1024 wide or 768 high and use the Color
            // format. A mode is skipped when its resolution equals the last one added, e.g. two
            // adjacent 1024x768 entries leave one. Only adjacent repeats are removed, so the
            // adapter's ordering decides whether other duplicates survive.
            globals.SupportedDisplayModes = new List<DisplayMode>();
            int lastWidth = 0, lastHeight = 0;
            foreach (DisplayMode dm in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                if (dm.Height >= 768 || dm.Width >= 1024)
                {
                    if (dm.Format == SurfaceFormat.Color && (lastWidth != dm.Width || lastHeight != dm.Height)) {
                        globals.SupportedDisplayModes.Add(dm);
                        lastWidth = dm.Width;
                        lastHeight = dm.Height;
                    }
                }
            }

            // Fills globals.resX, resY, useBloom, gamma-related flags, language and strings, all
            // of which the rest of the constructor reads.
            readConfig();
            globals.graphics.PreferredBackBufferWidth = globals.resX;
            globals.graphics.PreferredBackBufferHeight = globals.resY;
            globals.graphics.GraphicsProfile = GraphicsProfile.HiDef;

            // Scale factor for 2D layout relative to baseResY, capped so it never exceeds 1.
            // GetTitleSafeArea later multiplies it by 0.955.
            globals.resizeFactor = globals.resY / globals.baseResY;

            if (globals.resizeFactor > 1.0f)
                globals.resizeFactor = 1.0f;

            // Ratio of the configured width to height, e.g. 1920 / 1080 ≈ 1.78. LoadContent
            // compares it with 1.34 to decide whether to build a narrower 4:3 rectangle.
            globals.aspectRatioRes = (float)globals.resX / (float)globals.resY;

            // Seeds the previous keyboard state so the first edge checks in Update, such as F12,
            // compare against a real snapshot.
            globals.oldKeyState = Keyboard.GetState();
            globals.bloom = new BloomComponent(this);
            // Bloom preset 1 when bloom is enabled in the config, preset 0 otherwise. The
            // component is initialized directly here.
            if (globals.useBloom)
            {
                globals.bloom.Settings = BloomSettings.PresetSettings[1];
            }
            else
                globals.bloom.Settings = BloomSettings.PresetSettings[0];

            globals.bloom.Initialize();
            this.Components.Add(the_post_correction_fx=new ColorCorrectionPostFX(this));

            if (globals.debug_enableDebugMenu)
                Components.Add(my_dbg_menu = new DebugMenu(this));

            // Storage, awards, the award popup and the input mediator are hooked to this game
            // through their Attach factories. The container name set here is the one the storage
            // manager saves into.
            globals.storage_manager = StorageManager.Attach(this);
            globals.storage_manager.SimulateSlowIO = false;
            globals.storage_manager.SaveContainerName = "Solar Struggle";

            StorageVisualization viz = StorageVisualization.Attach(this);
            viz.FontName = "Content/titillium31_hud";
            viz.LoadingString = globals.strings["loading_data"];
            viz.SavingString = globals.strings["saving_data"];

            // Awards are registered before the handler is attached. From then on every achieved
            // award calls OnAwardAchieved, which saves the first player's data.
            globals.award_manager = AwardManager.Attach(this);
            OneTimeAwards.RegisterAwards(globals.award_manager);
            globals.award_manager.OnAwardAchieved += new Action<string>(OnAwardAchieved);

            AwardAchievedPopup popup_renderer = AwardAchievedPopup.Attach(this);
            popup_renderer.PopupRenderer = new SSXAwardPopupDrawer(globals.strings);
            // Places award popups 250 pixels from the left and 100 pixels above the bottom of the
            // configured height.
            popup_renderer.CustomPosition = new Vector2(250, globals.resY - 100);

            globals.input_mediator = InputMediator.Attach(this);

            globals.quadRenderer = new QuadRendererComponent(this);
            Components.Add(globals.quadRenderer);
            globals.quadBatches = new QuadBatchManager(this);
            Components.Add(globals.quadBatches);

            globals.audioManager = new AudioManager(this);
            Components.Add(globals.audioManager);

            globals.lensFlare = new LensFlareComponent(this);
            globals.lensFlare.Initialize();
            Components.Add(fps_counter=new FPS_Counter(this));
            // Hide the FPS counter at startup.
            fps_counter.Visible = false;

            // Construction stops with ApplicationException when the default adapter cannot provide
            // a 24-bit depth buffer with an 8-bit stencil, because SelectStencilMode has no
            // fallback.
            globals.graphics.PreferredDepthStencilFormat = SelectStencilMode();

            globals.mouseCursor = new MouseCursor();

            // Lets graphics_PreparingDeviceSettings pick the adapter and the multisample count
            // whenever the device is created or reset.
            globals.graphics.PreparingDeviceSettings +=
                new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);

            // Variable time step: Update runs once per frame with the real elapsed time, which
            // Update then multiplies by TimeScale.
            IsFixedTimeStep = false;

            globals.shipFactory.DumpDictionary();
        }

        /// <summary>
        /// An award unlock starts an asynchronous save of the first local player. Nothing happens
        /// when the player list is empty or slot 0 holds null.
        /// </summary>
        private void OnAwardAchieved(string obj) {
            if (globals.players.Count > 0 && globals.players[0] != null) {
                globals.players[0].AsyncSaveData();
            }
        }

        /// <summary>
        /// Only a sign-out of the gamer tied to the first player sends the game back to player
        /// selection. Other gamers signing out are ignored.
        /// </summary>
        private void OnSignedInGamerSignedOut(object sender, SignedOutEventArgs e) {
            if (globals.players.Count > 0 && globals.players[0] != null &&
                globals.players[0].Gamer == e.Gamer) {
                HandleResetToPlayerSelection();
            }
        }

        /// <summary>
        /// Clearing the storage device means the next player must choose storage again. The info
        /// screen is hidden so an open dialog does not stay on top of the main screen in its
        /// waiting state.
        /// </summary>
        private void HandleResetToPlayerSelection() {
            globals.storage_manager.StorageDevice = null;
            MainScreen_PC.ShowMainScreenInState(MainScreen_PC.MainScreenState.WaitForMasterPlayer);
            globals.info_screen.Hide();
        }

        /// <summary>
        /// Self-check for ClosestPointOnLineSegment on the segment (0,0,0)–(0,0,10). The endpoints
        /// map to themselves, points beyond either end clamp to the nearer end, e.g. (0,0,-10)
        /// gives (0,0,0), and (5,0,5) projects onto (0,0,5). The first mismatch throws
        /// InvalidDataException.
        /// </summary>
        void TestLineSegmentOperations() {
            var line = new SolarStruggle.col.LineSegment();
            line.start = new Vector3(0, 0, 0);
            line.end = new Vector3(0, 0, 10);

            var test_points = new Vector3[] {
                new Vector3(0, 0, 0),
                new Vector3(0, 0, 10),
                new Vector3(0, 0, -10),
                new Vector3(0, 0, 20),
                new Vector3(5, 0, 5)
            };
            var expectations = new Vector3[] {
                new Vector3(0, 0, 0),
                new Vector3(0, 0, 10),
                new Vector3(0, 0, 0),
                new Vector3(0, 0, 10),
                new Vector3(0, 0, 5)
            };

            for ( int i = 0; i < test_points.Length; ++i)
            {
                Vector3 p = test_points[i];
                Vector3 e = expectations[i];
                Vector3 result;
                IntersectionHelper.ClosestPointOnLineSegment(ref p, ref line.start, ref line.end, out result);
                // The tolerance is float.Epsilon, the smallest positive float, so a component
                // passes only when it matches exactly.
                if (Math.Abs(result.X - e.X) > float.Epsilon ||
                    Math.Abs(result.Y - e.Y) > float.Epsilon ||
                    Math.Abs(result.Z - e.Z) > float.Epsilon) {
                    throw new InvalidDataException("Expection is off the result");
                }
            }
        }

        /// <summary>
        /// Self-check for convex polygon collision and transforms with three triangles. poly2 is
        /// poly1 shifted by (5,2), and poly3 is poly1 turned 90 degrees and then shifted by (5,2).
        /// </summary>
        void TestConvexPolyOperations() {
            Vector2 t = new Vector2(5, 2);
            var poly1 = new SolarStruggle.col.ConvexPolygon(new Vector2[] {
                new Vector2(0, 0),
                new Vector2(1, 0),
                new Vector2(0, 1)
            });
            var poly2 = new SolarStruggle.col.ConvexPolygon(new Vector2[] {
                new Vector2(0, 0) + t,
                new Vector2(1, 0) + t,
                new Vector2(0, 1) + t
            });
            var poly3 = new SolarStruggle.col.ConvexPolygon(new Vector2[] {
                new Vector2(5, 2),
                new Vector2(5, 3),
                new Vector2(4, 2)
            });

            poly1.TransformGeometry();
            poly2.TransformGeometry();
            poly3.TransformGeometry();

            // A radius-2 sphere centred at (0.5, 0, 0.5) covers the unit triangle at the origin,
            // so the sphere-polygon test must report a hit.
            var sphere = new SolarStruggle.col.CollisionSphere(new Vector3(0.5f, 0, 0.5f), 2);
            sphere.DisplacedPosition = sphere.Position;
            var weak = Vector3.Zero;
            if (!IntersectionHelper.TestSphereConvexPolygon(sphere, poly1, ref weak)) {
                throw new InvalidDataException("No intersection!");
            }

            // The 3D position's X and Z feed the polygon's 2D X and Y, so (5, 0, 2) should place
            // poly1 on poly2 vertex for vertex.
            poly1.DisplacedPosition = new Vector3(t.X, 0, t.Y);
            poly1.TransformGeometry();
            for (int i = 0; i < poly1.WorldPoints.Length; ++i) {
                if (Vector2.DistanceSquared(poly1.WorldPoints[i], poly2.WorldPoints[i]) > float.Epsilon) {
                    throw new InvalidDataException("Transform is off");
                }
            }

            // Turning 90 degrees with the shift still applied must give poly3. (1,0) turns into
            // (0,1) and then (5,3), and (0,1) into (-1,0) and then (4,2), so the rotation is
            // expected counterclockwise and applied before the translation.
            poly1.DisplacedRotation = MathHelper.ToRadians(90);
            poly1.TransformGeometry();
            for (int i = 0; i < poly1.WorldPoints.Length; ++i) {
                if (Vector2.DistanceSquared(poly1.WorldPoints[i], poly3.WorldPoints[i]) > float.Epsilon) {
                    throw new InvalidDataException("Rot-Transform is off");
                }
            }
        }

        /// <summary>
        /// Attaches a new Player, built from the gamertag and the gamer, to each gamer as they sign
        /// in through the gamer's Tag.
        /// </summary>
        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e) {
            e.Gamer.Tag = new Player(e.Gamer.Gamertag, e.Gamer);
        }

        /// <summary>
        /// Runs on device creation and reset. An adapter whose description contains a particular
        /// marker string replaces the chosen one and the reference device is switched on. Then 4x
        /// multisampling is set when the adapter reports that count supported, otherwise 2x,
        /// otherwise the sample count is left as it was.
        /// </summary>
        void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e) {
            foreach (var adapter in GraphicsAdapter.Adapters) {
                if (adapter.Description.Contains("PerfHUD")) {
                    e.GraphicsDeviceInformation.Adapter = adapter;
                    GraphicsAdapter.UseReferenceDevice = true;
                    break;
                }
            }

            // QueryRenderTargetFormat writes its closest supported format and depth back into
            // format and depth. The 2x query therefore starts from the values the 4x query
            // returned.
            int qualityLevels = 0;
            GraphicsAdapter ga = e.GraphicsDeviceInformation.Adapter;
            SurfaceFormat format = ga.CurrentDisplayMode.Format;
            DepthFormat depth = e.GraphicsDeviceInformation.PresentationParameters.DepthStencilFormat;
            if ( ga.QueryRenderTargetFormat(GraphicsProfile.HiDef, format,
                depth, 4, out format, out depth, out qualityLevels) ) {
                e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;
            }
            else if ( ga.QueryRenderTargetFormat(GraphicsProfile.HiDef, format,
                    depth, 2, out format, out depth, out qualityLevels) ) {
                e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 2;
            }
        }

        /// <summary>
        /// Returns Depth24Stencil8 when the default adapter accepts it with its current display
        /// format and no multisampling. Any other result throws, so callers never get a weaker
        /// depth format.
        /// </summary>
        private DepthFormat SelectStencilMode() {
            GraphicsAdapter ga = GraphicsAdapter.DefaultAdapter;
            SurfaceFormat format = ga.CurrentDisplayMode.Format;
            DepthFormat depth;
            int samples;
            if (ga.QueryRenderTargetFormat(GraphicsProfile.HiDef, format, DepthFormat.Depth24Stencil8, 0, out format, out depth, out samples)) {
                return DepthFormat.Depth24Stencil8;
            }

            throw new ApplicationException("Could Not Find Stencil Buffer for Default Adapter");
        }

        /// <summary>
        /// Sends the hardware snapshot once: screen size, CPU, memory, OS and GPU go into one
        /// dictionary and are posted through the tracker before the job system starts.
        /// </summary>
        protected override void Initialize() {
            MemoryStatus status;
            status.TotalPhysical = (ulong)SDL_GetSystemRAM() << 20;
            myTracker = new dotgametracker.Tracker(4, "gametracker.example", 80, "tracker/", "YOUR_TRACKER_KEY");
            Dictionary<string, object> stats = new Dictionary<string, object>();
            // The size is read from the created device's back buffer, which can differ from the
            // configured resolution.
            stats["screenx"] = globals.graphics.GraphicsDevice.PresentationParameters.BackBufferWidth;
            stats["screeny"] = globals.graphics.GraphicsDevice.PresentationParameters.BackBufferHeight;
            stats["cpuspeed"] = NativeStatHelpers.getCPUClock(0); // Core 0 has always the right frequency...
            stats["cputype"] = NativeStatHelpers.getCPUType(0);
            stats["cpucores"] = NativeStatHelpers.getAvailableCPUCores();
            // Shifting right by 20 turns bytes into megabytes, e.g. 8589934592 >> 20 = 8192.
            stats["physicalmemory"] = NativeStatHelpers.getAvailablePhysicalMemory() >> 20; // in MegaBytes
            stats["pagefilememory"] = NativeStatHelpers.getAvailablePagefileMemory() >> 20; // in MegaBytes
            stats["osversion"] = Environment.OSVersion.Version.ToString();
            // The GPU entry is added only when a default adapter exists.
            if (GraphicsAdapter.DefaultAdapter != null) {
                stats["gpudevice"] = GraphicsAdapter.DefaultAdapter.Description;
            }

            stats["distributor"] = 2;
            myTracker.track(11, stats);

            // Started before base.Initialize, which in this framework calls LoadContent, so the
            // job system is already running when the loading thread begins.
            globals.jobSystem.Start();
            base.Initialize();
            globals.graphics.GraphicsDevice.PresentationParameters.BackBufferFormat = SurfaceFormat.Color;
        }

        /// <summary>
        /// Registers a mesh with the instanced renderer and stores the returned id under the mesh
        /// name. The indexer overwrites an earlier id for the same name instead of throwing.
        /// </summary>
        void LoadAsteroid(string mesh_name) {
            globals.instanced_model_id_map[mesh_name] = globals.instanced_renderer.InitializeMeshForInstancing(mesh_name);
        }

        /// <summary>
        /// Loads the level's resources
        /// </summary>
        protected override void LoadContent() {
            // Must be false before the thread starts, so Draw shows the loading screen and Update
            // skips screen logic until the loader finishes.
            loadingComplete = false;
 
            // The caches are emptied first because the loader fills them with Add, which throws
            // ArgumentException on any key already present.
            globals.textures.Clear();
            globals.textures_3d.Clear();
            globals.effects.Clear();
            globals.models.Clear();
            globals.particleSystems.Clear();

            // Fetched on the UI thread so the loading branch of Draw can start the music as soon
            // as the cue is prepared.
            globals.curMusic = globals.audioManager.GetCue("Music");
            globals.curMusic.SetVariable("Mood", 0);

            // From here on, every spawn or destruction of a game object registers or unregisters
            // its collidable with the collision manager.
            globals.objects.GameObjectSpawned += new Action<GameObject>(OnGameObjectSpawned);
            globals.objects.GameObjectDestroyed += new Action<GameObject>(OnGameObjectDestroyed);

            // Safe Space for Strings
            globals.TitleSafe = GetTitleSafeArea(0.8f);
            // Starts as the full title-safe rectangle and is replaced below only when the screen
            // is wider than 4:3.
            globals.TitleSafe4_3 = globals.TitleSafe;
            if (globals.graphics.GraphicsDevice.PresentationParameters.BackBufferWidth != globals.resX) // workaround if resolution is not the same after reset
            {
                globals.resX = globals.graphics.GraphicsDevice.PresentationParameters.BackBufferWidth;
                globals.resY = globals.graphics.GraphicsDevice.PresentationParameters.BackBufferHeight;
            }
            // On wide screens this centres a 4:3 rectangle. At 1920x1080 the 4:3 width is 1080 *
            // 4/3 = 1440, giving X = (1920 − 1440) / 2 = 240 and a width of 1920 − (1920 − 1440) =
            // 1440. Top and Height come from TitleSafe. The 1.34 threshold sits just above 4/3 ≈
            // 1.333, so a 4:3 screen keeps the default.
            if (globals.aspectRatioRes > 1.34f)
            {
                globals.TitleSafe4_3 = new Rectangle((int)Math.Round(((float)globals.resX - ((float)globals.resY * (4.0f / 3.0f))) / 2.0f), globals.TitleSafe.Top,
                    (int)Math.Round(((float)globals.resX) - ((float)globals.resX - ((float)globals.resY * (4.0f / 3.0f)))), globals.TitleSafe.Height);
            }

            // The sprite batch, camera and vertex declaration are created on the UI thread before
            // the loader starts. The loading screen draws through ForegroundBatch.
            globals.ForegroundBatch = new SpriteBatch(globals.graphics.GraphicsDevice);

            globals.camera = new Camera();

            globals.vDec = new VertexDeclaration(SpriteVertex.VertexElements);
            
            //Gamefonts
            globals.Titillium22 = globals.content.Load<SpriteFont>(@"Content\Titillium22");
            // All fonts load on the UI thread because the loading screen needs Titillium22 and
            // Titillium31_hud before the loader finishes. Titillium36 and Titillium36_hud both
            // load the same asset.
            globals.Titillium34 = globals.content.Load<SpriteFont>(@"Content\Titillium34");
            globals.Titillium40 = globals.content.Load<SpriteFont>(@"Content\Titillium40");
            globals.Titillium36 = globals.content.Load<SpriteFont>(@"Content\Titillium36_hud");
            globals.Titillium36_hud = globals.content.Load<SpriteFont>(@"Content\Titillium36_hud");
            globals.GothamNights = globals.content.Load<SpriteFont>(@"Content\GothamNights");
            globals.Titillium31_hud = globals.content.Load<SpriteFont>(@"Content\titillium31_hud");
            
            // reposition Titillium22 spacing to account for updated engine
            globals.Titillium22.Spacing -= 3;
            // Spacing is shifted after loading: 22 tightens by 3, while 34 and 40 widen by 1. Any
            // text measured with these fonts depends on the adjusted values.
            globals.Titillium34.Spacing += 1;
            globals.Titillium40.Spacing += 1;
            
            // Background image of the loading screen. LoadTextures later also stores the same
            // asset as "Title".
            loadingBG = globals.content.Load<Texture2D>(@"Content\Textures\title");
            
            // Added before the loader runs, so "Loading" is in the dictionary from the first
            // loading frame.
            globals.textures.Add("Loading", globals.content.Load<Texture2D>(@"Content\Textures\loading"));
            
            // Loader body, run off the UI thread. Textures must load before effects, because
            // LoadEffects reads textures_3d["noise3d"]. Screens are built only after textures,
            // models and effects exist. Any exception is stored for Update to rethrow, and
            // loadingComplete then stays false.
            ThreadStart threadStart = () =>
            {
                try
                {
                    // Each signed-in gamer's presence shows Loading during the load and switches
                    // to AtMenu once it succeeds.
                    foreach (SignedInGamer sg in Gamer.SignedInGamers) {
                        sg.Presence.PresenceMode = GamerPresenceMode.Loading;
                    }

                    LoadTextures();
                    LoadModels();
                    LoadEffects();
                    // The sky box and the star-dust nebula are built here so their textures and
                    // effects are already in the dictionaries.
                    globals.skyBox = new SkyBox();
                    globals.stardust = new Nebular("StarDust", new Vector3(0.0f, 0, 0), Vector3.Zero, 100, true, 20, "StarDust1", 0.0f);

                    introScreen = new IntroScreen();
                    battleScreen = new BattleScreen();
                    briefingScreen = new BriefingScreen();
                    missionSelectionScreen = new MissionSelectionScreen();
                    shipYardScreen = new ShipYardScreen();
                    skirmishShipYardScreen = new SkirmishShipYardScreen();
                    traderScreen = new TraderScreen();
                    mainScreen_PC = new MainScreen_PC();

                    // Particle systems and the counter come after the screens. The counter is also
                    // added to Components so it updates and draws with the game.
                    LoadParticleSystems();
                    globals.counter = new Counter(this);
                    Components.Add(globals.counter);
                    globals.radialBlur = new RadialBlur();
                    // Applies the configured gamma to the window's ramp. The first argument is not
                    // read by SetGamma.
                    SetGamma(false, globals.gamma);
                    // The debug renderer and the info screen are created last. Update reads
                    // globals.info_screen on every frame once loadingComplete is true.
                    DebugRenderer.Instance.LoadContent(this);
                    globals.info_screen = new InfoScreen(globals.content);

                    // Setting this hands Update and Draw over to the screens on their next frame,
                    // so everything they use must be assigned above this line.
                    loadingComplete = true;

                    foreach (SignedInGamer sg in Gamer.SignedInGamers) {
                        sg.Presence.PresenceMode = GamerPresenceMode.AtMenu;
                    }

                }
                catch (Exception e)
                {
                    my_loading_thread_exception = e;
                }

                return;
            };
            // The thread starts last, and LoadContent returns without waiting for it.
            loadingThread = new System.Threading.Thread(threadStart);
            loadingThread.Start();

            LockMouseToWindow();
        }

        /// <summary>
        /// Inits all particle systems and puts them in a HashTable 
        /// for acces by their key
        /// </summary>
        private static void LoadParticleSystems()
        {
            // These keys are the ones drawParticleSystems reads. A key missing here makes that
            // method throw KeyNotFoundException, and a repeated key makes Add throw.
            globals.particleSystems.Add("Explosion", new ExplosionParticleSystem(globals.game, globals.content));
            globals.particleSystems.Add("ExplosionSmoke", new ExplosionSmokeParticleSystem(globals.game, globals.content));
            globals.particleSystems.Add("ExplosionBig", new BigExplosionParticleSystem(globals.game, globals.content));
            globals.particleSystems.Add("ExplosionSmokeBig", new BigExplosionSmokeParticleSystem(globals.game, globals.content));
            globals.particleSystems.Add("ExplosionSmall", new SmallExplosionParticleSystem(globals.game, globals.content));
            globals.particleSystems.Add("ExplosionSmokeSmall", new SmallExplosionSmokeParticleSystem(globals.game, globals.content));
            globals.particleSystems.Add("Engine", new EngineParticleSystem(globals.game, globals.content));
            globals.particleSystems.Add("TrailSmokeSmall", new SmallTrailSmokeParticleSystem(globals.game, globals.content));
            globals.particleSystems.Add("BoostExhaust", new BoosterExhaustParticleSystem(globals.game, globals.content));
            globals.particleSystems.Add("Spark", new SparkParticleSystem(globals.game, globals.content));
            globals.particleSystems.Add("Muzzle", new MuzzleParticleSystem(globals.game, globals.content));
            globals.particleSystems.Add("Nebular", new NebularParticleSystem(globals.game, globals.content));
            globals.particleSystems.Add("Shield", new BlueSparkParticleSystem(globals.game, globals.content));
        }

        /// <summary>
        /// Inits all effecs and puts them in a HashTable 
        /// </summary>
        private void LoadEffects()
        {
            // "billboardEffect" and "engineEffect" load the same Billboard asset under two keys.
            globals.effects.Add("planetEffect", globals.content.Load<Effect>(@"Content\Effects\Nightfall"));
            globals.effects.Add("cloudsEffect", globals.content.Load<Effect>(@"Content\Effects\CloudsShader"));
            globals.effects.Add("atmosphereEffect", globals.content.Load<Effect>(@"Content\Effects\AtmosphereShader"));
            globals.effects.Add("billboardEffect", globals.content.Load<Effect>(@"Content\Effects\Billboard"));
            globals.effects.Add("engineEffect", globals.content.Load<Effect>(@"Content\Effects\Billboard"));
            globals.effects.Add("skySphereEffect", globals.content.Load<Effect>(@"Content\Effects\SkySphere"));
            globals.effects.Add("particleEffect", globals.content.Load<Effect>(@"Content\Effects\PointSprite"));
            globals.effects.Add("post_radialBlur", globals.content.Load<Effect>(@"Content\Effects\post_radialBlur"));
            // Cloned, so the stored effect keeps its own parameter values separate from the
            // instance the content manager returned.
            globals.effects.Add("normalMappingSelfIllumination", globals.content.Load<Effect>(@"Content\Models\NormalMappingWithSelfIllumination").Clone());
            // The sky sphere's cube map is bound once here and not set again in this class.
            globals.effects["skySphereEffect"].Parameters["SkyboxTexture"].SetValue(globals.content.Load<TextureCube>(@"Content\Models\Textures\sky"));
            // Wraps the stored billboard effect, so the key "billboardEffect" must exist before
            // this line.
            globals.billboard_effect = new globals.BillboardEffect(globals.effects["billboardEffect"]);
            // Needs textures_3d["noise3d"] from LoadTextures, which is why LoadEffects runs after
            // LoadTextures.
            globals.shieldEffect = new ShieldEffect(globals.content.Load<Effect>(@"Content\Effects\ShieldEffect"), globals.textures_3d["noise3d"]);
            // Used only by Draw when the debug renderer is enabled.
            my_basic_effect = new BasicEffect(globals.graphics.GraphicsDevice);
        }

        /// <summary>
        /// Inits all Models and puts them in a HashTable 
        /// for acces by their key
        /// </summary>
        private void LoadModels() {
            // Created first because LoadAsteroid registers meshes with it.
            globals.instanced_renderer = new InstancedMeshesRenderer(globals.content);
            globals.models.Add("Planet", globals.content.Load<Model>(@"Content\Models\Planet"));

            {
                // These meshes go to the instanced renderer, not the models dictionary, and are
                // later found through instanced_model_id_map by name.
                var asteroids_to_preload = new[] {
                    "Asteroid_Big_Yellow_1", "Asteroid_Big_Yellow_2", "Asteroid_Big_Yellow_3",
                    "Asteroid_Big_Yellow_4", "Asteroid_Big_Yellow_5",
                    "Asteroid_Middle_Yellow_1", "Asteroid_Middle_Yellow_2", "Asteroid_Middle_Yellow_3",
                    "Asteroid_Middle_Yellow_4", "Asteroid_Middle_Yellow_5", "Asteroid_Middle_Yellow_6",
                    "Asteroid_Mini_Yellow_1", "Asteroid_Mini_Yellow_2", "Asteroid_Mini_Yellow_3",
                    "Asteroid_Small_Yellow_1", "Asteroid_Small_Yellow_2", "Asteroid_Small_Yellow_3",
                    "debris1", "debris2", "artifact1", "artifact2", "artifact3"
                    };

                foreach (string asteroid in asteroids_to_preload) {
                    LoadAsteroid(asteroid);
                }
            }

            // Each model is stored under a gameplay key that can differ from its asset name, e.g.
            // "Transporter_Small" loads Frachter_klein.
            globals.models.Add("Drone", globals.content.Load<Model>(@"Content\Models\Drone"));
            globals.models.Add("Outlaw_Scout", globals.content.Load<Model>(@"Content\Models\Outlaw_Scout"));
            globals.models.Add("Outlaw_Interceptor", globals.content.Load<Model>(@"Content\Models\Outlaw_Interceptor"));
            globals.models.Add("Outlaw_Bomber", globals.content.Load<Model>(@"Content\Models\Outlaw_Bomber"));
            globals.models.Add("Outlaw_Transporter_Big", globals.content.Load<Model>(@"Content\Models\Outlaw_Transporter_big"));
            globals.models.Add("Military_Scout", globals.content.Load<Model>(@"Content\Models\Military_Scout"));
            globals.models.Add("Military_Interceptor", globals.content.Load<Model>(@"Content\Models\Military_Interceptor"));
            globals.models.Add("Military_Bomber", globals.content.Load<Model>(@"Content\Models\Military_Bomber"));
            globals.models.Add("Military_Destroyer", globals.content.Load<Model>(@"Content\Models\Military_Destroyer"));
            globals.models.Add("Military_Battleship", globals.content.Load<Model>(@"Content\Models\Military_Battleship"));
            globals.models.Add("Konsortium_Scout", globals.content.Load<Model>(@"Content\Models\Konsortium_Scout"));
            globals.models.Add("Konsortium_Interceptor", globals.content.Load<Model>(@"Content\Models\Konsortium_Interceptor"));
            globals.models.Add("Konsortium_Bomber", globals.content.Load<Model>(@"Content\Models\Konsortium_Bomber"));
            globals.models.Add("Konsortium_Destroyer", globals.content.Load<Model>(@"Content\Models\Konsortium_Destroyer"));
            globals.models.Add("Konsortium_Battleship", globals.content.Load<Model>(@"Content\Models\Konsortium_Battleship"));
            globals.models.Add("Transporter_Small", globals.content.Load<Model>(@"Content\Models\Frachter_klein"));
            globals.models.Add("Transporter_Big", globals.content.Load<Model>(@"Content\Models\Transporter_big"));
            globals.models.Add("Satellite", globals.content.Load<Model>(@"Content\Models\Satellite"));
            globals.models.Add("Weapon_Laser", globals.content.Load<Model>(@"Content\Models\Weapon_Laser"));
            globals.models.Add("Weapon_Gatling", globals.content.Load<Model>(@"Content\Models\Weapon_Gatling"));
            globals.models.Add("Weapon_Gatling_Big", globals.content.Load<Model>(@"Content\Models\Weapon_Gatling_big"));
            globals.models.Add("Weapon_Plasma", globals.content.Load<Model>(@"Content\Models\Weapon_Plasma"));

            globals.models.Add("Military_Turret_Small_R", globals.content.Load<Model>(@"Content\Models\Turret_Small_R"));
            globals.models.Add("Military_Turret_Small_L", globals.content.Load<Model>(@"Content\Models\Turret_Small_L"));
            globals.models.Add("Military_Turret_Small", globals.content.Load<Model>(@"Content\Models\Military_Turret_Small"));
            globals.models.Add("Consortium_Turret_Single", globals.content.Load<Model>(@"Content\Models\Turret_Consortium_Single"));
            globals.models.Add("Consortium_Turret_Dual", globals.content.Load<Model>(@"Content\Models\Turret_Consortium_Dual"));
            globals.models.Add("Consortium_Turret_Big_Single", globals.content.Load<Model>(@"Content\Models\Konsortium_Turret_Big"));
            globals.models.Add("Consortium_Turret_Big_Dual", globals.content.Load<Model>(@"Content\Models\Konsortium_Turret_Big_Dual"));
            globals.models.Add("Consortium_Cannon_Base", globals.content.Load<Model>(@"Content\Models\Konsortium_Cannon_Base"));
            globals.models.Add("Consortium_Cannon", globals.content.Load<Model>(@"Content\Models\Konsortium_Cannon"));
            
            globals.models.Add("Outlaw_Cannon_Base", globals.content.Load<Model>(@"Content\Models\Outlaw_Cannon_Base"));
            globals.models.Add("Outlaw_Cannon", globals.content.Load<Model>(@"Content\Models\Outlaw_Cannon"));
            globals.models.Add("Outlaw_Turret", globals.content.Load<Model>(@"Content\Models\Outlaw_Turret"));
            globals.models.Add("Outlaw_Turret_Big", globals.content.Load<Model>(@"Content\Models\Outlaw_Turret_Big"));

            globals.models.Add("Military_Cannon_Base", globals.content.Load<Model>(@"Content\Models\Military_Cannon_Base"));
            globals.models.Add("Military_Cannon", globals.content.Load<Model>(@"Content\Models\Military_Cannon"));
            globals.models.Add("Military_Cannon_Laser", globals.content.Load<Model>(@"Content\Models\Military_Laser_big"));
            globals.models.Add("Military_Turret_Big_Base", globals.content.Load<Model>(@"Content\Models\Military_Turret_Big_Base"));
            globals.models.Add("Military_Turret_Big", globals.content.Load<Model>(@"Content\Models\Military_Turret_Big"));


            globals.models.Add("Mine", globals.content.Load<Model>(@"Content\Models\Mine"));
            globals.models.Add("Missile_Guided", globals.content.Load<Model>(@"Content\Models\guided_missile"));
            globals.models.Add("Missile_Unguided", globals.content.Load<Model>(@"Content\Models\unguided_missile"));
            globals.models.Add("Torpedo", globals.content.Load<Model>(@"Content\Models\torpedo"));
            globals.models.Add("Circle", globals.content.Load<Model>(@"Content\Models\circle"));
            globals.models.Add("SkySphere", globals.content.Load<Model>(@"Content\Models\SphereHighPoly"));
            globals.models.Add("Powerup", globals.content.Load<Model>(@"Content\Models\powerup"));

            // Planet table. The fourth argument is the parent's list index, or -1 for a body
            // without a parent. pd.Count − k counts back from the entry being added: Deimos is
            // added when Count is 5, giving 4 (Mars), and Phobos at Count 6 uses 6 − 2 = 4, also
            // Mars. Jupiter sits at index 7 and each of its four moons resolves to 7, and Saturn's
            // five moons all resolve to 12.
            var pd = new List<PlanetData>();
            pd.Add(new PlanetData(PLANETS.Mercury, 90.0f, 15000.0f, -1, 0.02439f, 1.0f));
            pd.Add(new PlanetData(PLANETS.Venus, 180.0f, 35000.0f, -1, 0.06051f, 1.0f));
            pd.Add(new PlanetData(PLANETS.Earth, 270.0f, 45000.0f, -1, 0.06378f, 1.0f));
            pd.Add(new PlanetData(PLANETS.Earth_Moon, 0.0f, 9000.0f, pd.Count - 1, 0.01738f, 2.0f));
            pd.Add(new PlanetData(PLANETS.Mars, 360.0f, 55000.0f, -1, 0.03397f, 1.0f));
            pd.Add(new PlanetData(PLANETS.Mars_Deimos, 0.0f, 6000.0f, pd.Count - 1, 0.5f, 2.0f));
            pd.Add(new PlanetData(PLANETS.Mars_Phobos, 135.0f, 8000.0f, pd.Count - 2, 0.25f, 2.0f));
            pd.Add(new PlanetData(PLANETS.Jupiter, 45.0f, 65000.0f, -1, 0.12f, 1.0f));
            pd.Add(new PlanetData(PLANETS.Jupiter_Callisto, 45.0f, 10000.0f, pd.Count - 1, 0.01738f, 2.0f));
            pd.Add(new PlanetData(PLANETS.Jupiter_Europa, 135.0f, 12000.0f, pd.Count - 2, 0.01738f, 2.0f));
            pd.Add(new PlanetData(PLANETS.Jupiter_Ganymede, 330.0f, 14000.0f, pd.Count - 3, 0.01738f, 2.0f));
            pd.Add(new PlanetData(PLANETS.Jupiter_Io, 225.0f, 16000.0f, pd.Count - 4, 0.01738f, 2.0f));
            pd.Add(new PlanetData(PLANETS.Saturn, 225.0f, 75000.0f, -1, 0.12f, 1.0f));
            pd.Add(new PlanetData(PLANETS.Saturn_Hyperion, 45.0f, 10000.0f, pd.Count - 1, 0.01738f, 2.0f));
            pd.Add(new PlanetData(PLANETS.Saturn_Mimas, 345.0f, 12000.0f, pd.Count - 2, 0.01738f, 2.0f));
            pd.Add(new PlanetData(PLANETS.Saturn_Phoebe, 135.0f, 14000.0f, pd.Count - 3, 0.01738f, 2.0f));
            pd.Add(new PlanetData(PLANETS.Saturn_Rhea, 190.0f, 16000.0f, pd.Count - 4, 0.01738f, 2.0f));
            pd.Add(new PlanetData(PLANETS.Saturn_Tehys, 260.0f, 20000.0f, pd.Count - 5, 0.01738f, 2.0f));
            pd = null;
            GC.Collect();
        }

        /// <summary>
        /// Inits all textures and puts them in a HashTable 
        /// for acces by their key
        /// </summary>
        private static void LoadTextures()
        {
            // Smoke Blue
            globals.textures.Add("Smoke_Blue", globals.content.Load<Texture2D>(@"Content\Textures\smoke_blue"));
            // Every key in this method must be unique. Add throws ArgumentException on a repeat,
            // which stops the loader and is rethrown by Update.
            globals.textures.Add("Smoke_Blue_Far", globals.content.Load<Texture2D>(@"Content\Textures\smoke_blue_far"));
            // Smoke Orange
            globals.textures.Add("Smoke_Orange", globals.content.Load<Texture2D>(@"Content\Textures\smoke_orange"));
            // Smoke Red
            globals.textures.Add("Smoke_Red", globals.content.Load<Texture2D>(@"Content\Textures\smoke_red"));
            globals.textures.Add("Smoke_Red_Far", globals.content.Load<Texture2D>(@"Content\Textures\smoke_red_far"));

            globals.textures.Add("Btn_Silver", globals.content.Load<Texture2D>(@"Content\Textures\btn_silver"));
            globals.textures.Add("Btn_Silver_Pressed", globals.content.Load<Texture2D>(@"Content\Textures\btn_silver_pressed"));
            globals.textures.Add("Btn_Silver_Selected", globals.content.Load<Texture2D>(@"Content\Textures\btn_silver_selected"));
			globals.textures.Add("BigArrowButton_Silver", globals.content.Load<Texture2D>(@"Content\Textures\BigArrowButton_Silver"));
			globals.textures.Add("BigArrowButton_Silver_Selected", globals.content.Load<Texture2D>(@"Content\Textures\BigArrowButton_Silver_Selected"));
			globals.textures.Add("BigArrowButton_Silver_Pressed", globals.content.Load<Texture2D>(@"Content\Textures\BigArrowButton_Silver_Pressed"));

			globals.textures.Add("MousePointer", globals.content.Load<Texture2D>(@"Content\Textures\mousepointer"));
			globals.textures.Add("MousePointerLight1", globals.content.Load<Texture2D>(@"Content\Textures\mousepointerLight1"));
			globals.textures.Add("MousePointerLight2", globals.content.Load<Texture2D>(@"Content\Textures\mousepointerLight2"));
			globals.textures.Add("MousePointerLight3", globals.content.Load<Texture2D>(@"Content\Textures\mousepointerLight3"));
			globals.textures.Add("MousePointerLight4", globals.content.Load<Texture2D>(@"Content\Textures\mousepointerLight4"));
			globals.textures.Add("MousePointerLight4_bright", globals.content.Load<Texture2D>(@"Content\Textures\mousepointerLight4_bright"));
			
			// Same image as loadingBG, reachable by key once loading is done.
			globals.textures.Add("Title", globals.content.Load<Texture2D>(@"Content\Textures\title"));
			globals.textures.Add("MainMenu_Selection", globals.content.Load<Texture2D>(@"Content\Textures\MainMenu_Selection"));
			globals.textures.Add("MainMenu_Selection2", globals.content.Load<Texture2D>(@"Content\Textures\MainMenu_Selection2"));
			globals.textures.Add("MainMenu_Backdrop", globals.content.Load<Texture2D>(@"Content\Textures\MainMenu_Backdrop"));
			
			globals.textures.Add("PureWhite", globals.content.Load<Texture2D>(@"Content\Textures\purewhite"));
			globals.textures.Add("PureBlack", globals.content.Load<Texture2D>(@"Content\Textures\pureblack"));
			globals.textures.Add("Sky_Bg", globals.content.Load<Texture2D>(@"Content\Textures\Sky_bg"));
			globals.textures.Add("Scaleable_Box", globals.content.Load<Texture2D>(@"Content\Textures\scaleable_box"));
			
			// Keyboard key images live in a separate Content\keys folder.
			globals.textures.Add("key_esc", globals.content.Load<Texture2D>(@"Content\keys\key_esc"));
			globals.textures.Add("key_return", globals.content.Load<Texture2D>(@"Content\keys\key_return"));
			globals.textures.Add("key_space", globals.content.Load<Texture2D>(@"Content\keys\key_space"));

			globals.textures.Add("BlueBackground", globals.content.Load<Texture2D>(@"Content\Textures\blueBackground"));
			
			// HUD Renders
			globals.textures.Add("Dot_Red", globals.content.Load<Texture2D>(@"Content\Textures\dot_red"));
			globals.textures.Add("CurSpeedBorder", globals.content.Load<Texture2D>(@"Content\Textures\CurSpeedBorder"));
			globals.textures.Add("CurSpeed", globals.content.Load<Texture2D>(@"Content\Textures\CurSpeed"));
			globals.textures.Add("Outlaw_Scout_Icon", globals.content.Load<Texture2D>(@"Content\Textures\Outlaw_Scout_Icon"));
			globals.textures.Add("Outlaw_Interceptor_Icon", globals.content.Load<Texture2D>(@"Content\Textures\Outlaw_Interceptor_Icon"));
			globals.textures.Add("Outlaw_Bomber_Icon", globals.content.Load<Texture2D>(@"Content\Textures\Outlaw_Bomber_Icon"));
			globals.textures.Add("Scale", globals.content.Load<Texture2D>(@"Content\Textures\scale"));
			globals.textures.Add("Scale_Bg", globals.content.Load<Texture2D>(@"Content\Textures\scale_bg"));
			globals.textures.Add("Ship_Status_Sectors", globals.content.Load<Texture2D>(@"Content\Textures\ship_status_sectors"));
			globals.textures.Add("Ship_Status_Critical_Flash", globals.content.Load<Texture2D>(@"Content\Textures\ship_status_critical_flash"));
			globals.textures.Add("Radar", globals.content.Load<Texture2D>(@"Content\Textures\Radar"));
			globals.textures.Add("Dot_LightGray", globals.content.Load<Texture2D>(@"Content\Textures\dot_lightGray"));
			globals.textures.Add("TargetArrow", globals.content.Load<Texture2D>(@"Content\Textures\TargetArrow"));
			globals.textures.Add("TargetMarker", globals.content.Load<Texture2D>(@"Content\Textures\targetMarker"));
			globals.textures.Add("TargetMarker2", globals.content.Load<Texture2D>(@"Content\Textures\targetMarker2"));
			globals.textures.Add("TargetRect", globals.content.Load<Texture2D>(@"Content\Textures\targetRect"));
            globals.textures.Add("TargetRect_Big", globals.content.Load<Texture2D>(@"Content\Textures\targetRect_Big"));
			globals.textures.Add("Horizontal_Bar", globals.content.Load<Texture2D>(@"Content\Textures\horizontal_bar"));
			globals.textures.Add("Hud_Missile_Unguided", globals.content.Load<Texture2D>(@"Content\Textures\hud_missile_unguided"));
			globals.textures.Add("Hud_Missile_Guided", globals.content.Load<Texture2D>(@"Content\Textures\hud_missile_guided"));
			globals.textures.Add("Hud_Torpedo", globals.content.Load<Texture2D>(@"Content\Textures\hud_torpedo"));
			globals.textures.Add("Shockwave", globals.content.Load<Texture2D>(@"Content\Textures\shockwave"));
			globals.textures.Add("Orange_Line", globals.content.Load<Texture2D>(@"Content\Textures\orange_line"));
			globals.textures.Add("Dot_Blue", globals.content.Load<Texture2D>(@"Content\Textures\dot_blue"));
			globals.textures.Add("ExplosionBig", globals.content.Load<Texture2D>(@"Content\Textures\explosionBig"));
			globals.textures.Add("CurTargetRect", globals.content.Load<Texture2D>(@"Content\Textures\curTargetRect"));
            globals.textures.Add("CurTargetRect_Big", globals.content.Load<Texture2D>(@"Content\Textures\curTargetRect_Big"));
			globals.textures.Add("CurTargetRectFriend", globals.content.Load<Texture2D>(@"Content\Textures\curTargetRectFriend"));
			
			// Weapons
			globals.textures.Add("Bullet", globals.content.Load<Texture2D>(@"Content\Textures\bullet"));
			globals.textures.Add("Plasma1", globals.content.Load<Texture2D>(@"Content\Textures\plasma1"));
			
			// Menu
			globals.textures.Add("Red_Arrow", globals.content.Load<Texture2D>(@"Content\Textures\red_Arrow"));
			globals.textures.Add("ArrowButton_Silver", globals.content.Load<Texture2D>(@"Content\Textures\ArrowButton_Silver"));
			globals.textures.Add("ArrowButton_Silver_Selected", globals.content.Load<Texture2D>(@"Content\Textures\ArrowButton_Silver_Selected"));
			globals.textures.Add("ArrowButton_Silver_Pressed", globals.content.Load<Texture2D>(@"Content\Textures\ArrowButton_Silver_Pressed"));
			globals.textures.Add("ArrowButton_Silver2", globals.content.Load<Texture2D>(@"Content\Textures\ArrowButton_Silver2"));
			globals.textures.Add("ArrowButton_Silver2_Selected", globals.content.Load<Texture2D>(@"Content\Textures\ArrowButton_Silver2_Selected"));
			globals.textures.Add("ArrowButton_Silver2_Pressed", globals.content.Load<Texture2D>(@"Content\Textures\ArrowButton_Silver2_Pressed"));

			// Awards
			globals.textures.Add("AwardLocked", globals.content.Load<Texture2D>(@"Content\Textures\achievement_locked"));
			globals.textures.Add("AwardUnlocked", globals.content.Load<Texture2D>(@"Content\Textures\achievement_unlocked"));
			globals.textures.Add("AwardStar", globals.content.Load<Texture2D>(@"Content\Textures\ahivement_star"));
			globals.textures.Add("AwardWindow", globals.content.Load<Texture2D>(@"Content\Textures\ahivement_window"));

			globals.textures.Add("AwardSliderBackground", globals.content.Load<Texture2D>(@"Content\Textures\perlen_kette"));
			globals.textures.Add("AwardSliderIndicator", globals.content.Load<Texture2D>(@"Content\Textures\slider"));
            
            // Ship Yard
			globals.textures.Add("Bullet2", globals.content.Load<Texture2D>(@"Content\Textures\bullet2"));
			globals.textures.Add("EquipmentSlot_BG", globals.content.Load<Texture2D>(@"Content\Textures\EquipmentSlot_BG"));
			globals.textures.Add("EquipmentSlot_Locked", globals.content.Load<Texture2D>(@"Content\Textures\EquipmentSlot_Locked"));
			globals.textures.Add("EquipmentSlot_PosMarker", globals.content.Load<Texture2D>(@"Content\Textures\EquipmentSlot_PosMarker"));
			globals.textures.Add("EquipmentSlot_Weapon", globals.content.Load<Texture2D>(@"Content\Textures\EquipmentSlot_Weapon"));
			globals.textures.Add("EquipmentSlot_System", globals.content.Load<Texture2D>(@"Content\Textures\EquipmentSlot_System"));
			globals.textures.Add("EquipmentSlot_Turret", globals.content.Load<Texture2D>(@"Content\Textures\EquipmentSlot_Turret"));
			globals.textures.Add("EquipmentSlot_Selected", globals.content.Load<Texture2D>(@"Content\Textures\EquipmentSlot_Selected"));
			globals.textures.Add("EquipmentSlot_ArrowUp", globals.content.Load<Texture2D>(@"Content\Textures\EquipmentSlot_ArrowUp"));
			globals.textures.Add("EquipmentSlot_ArrowDown", globals.content.Load<Texture2D>(@"Content\Textures\EquipmentSlot_ArrowDown"));
			globals.textures.Add("EquipmentSlot_Empty", globals.content.Load<Texture2D>(@"Content\Textures\EquipmentSlot_Empty"));
			
			globals.textures.Add("Icon_Star",globals.content.Load<Texture2D>(@"Content\Textures\Star"));
			globals.textures.Add("Icon_Star_Disabled", globals.content.Load<Texture2D>(@"Content\Textures\Star_Disabled"));
			globals.textures.Add("Icon_Laser",globals.content.Load<Texture2D>(@"Content\Textures\Icon_Laser"));
			globals.textures.Add("Icon_FastGun",globals.content.Load<Texture2D>(@"Content\Textures\Icon_FastGun"));
			globals.textures.Add("Icon_PlasmaGun",globals.content.Load<Texture2D>(@"Content\Textures\Icon_PlasmaGun"));
			globals.textures.Add("Icon_MissileLauncher",globals.content.Load<Texture2D>(@"Content\Textures\Icon_MissileLauncher"));
			globals.textures.Add("Icon_MissileLauncherGuided",globals.content.Load<Texture2D>(@"Content\Textures\Icon_MissileLauncherGuided"));
			globals.textures.Add("Icon_Torpedo",globals.content.Load<Texture2D>(@"Content\Textures\Icon_Torpedo"));
			globals.textures.Add("Icon_Armor",globals.content.Load<Texture2D>(@"Content\Textures\Icon_Armor"));
			globals.textures.Add("Icon_ShieldGenerator",globals.content.Load<Texture2D>(@"Content\Textures\Icon_ShieldGenerator"));
			globals.textures.Add("Icon_SupportGenerator",globals.content.Load<Texture2D>(@"Content\Textures\Icon_SupportGenerator"));
			globals.textures.Add("Icon_Afterburner",globals.content.Load<Texture2D>(@"Content\Textures\Icon_Afterburner"));
			globals.textures.Add("Icon_MissileBay",globals.content.Load<Texture2D>(@"Content\Textures\Icon_MissileBay"));
			globals.textures.Add("Icon_Unknown",globals.content.Load<Texture2D>(@"Content\Textures\Icon_Unknown"));
			globals.textures.Add("Box1",globals.content.Load<Texture2D>(@"Content\Textures\Box1"));
			globals.textures.Add("Box1_H",globals.content.Load<Texture2D>(@"Content\Textures\Box1_H"));
			globals.textures.Add("Box1_V",globals.content.Load<Texture2D>(@"Content\Textures\Box1_V"));

			globals.textures.Add("Armor_Low", globals.content.Load<Texture2D>(@"Content\Textures\armor_low"));
			globals.textures.Add("Armor_Med", globals.content.Load<Texture2D>(@"Content\Textures\armor_med"));
			globals.textures.Add("Armor_High", globals.content.Load<Texture2D>(@"Content\Textures\armor_high"));
			
			globals.textures.Add("Armor_Low_BG", globals.content.Load<Texture2D>(@"Content\Textures\armor_low_bg"));
			globals.textures.Add("Armor_Med_BG", globals.content.Load<Texture2D>(@"Content\Textures\armor_med_bg"));
			globals.textures.Add("Armor_High_BG", globals.content.Load<Texture2D>(@"Content\Textures\armor_high_bg"));
			
			globals.textures.Add("Shield_Low", globals.content.Load<Texture2D>(@"Content\Textures\shield_low"));
			globals.textures.Add("Shield_Med", globals.content.Load<Texture2D>(@"Content\Textures\shield_med"));
			globals.textures.Add("Shield_High", globals.content.Load<Texture2D>(@"Content\Textures\shield_high"));
			
			globals.textures.Add("Shield_Low_BG", globals.content.Load<Texture2D>(@"Content\Textures\shield_low_bg"));
			globals.textures.Add("Shield_Med_BG", globals.content.Load<Texture2D>(@"Content\Textures\shield_med_bg"));
			globals.textures.Add("Shield_High_BG", globals.content.Load<Texture2D>(@"Content\Textures\shield_high_bg"));

			globals.textures.Add("CurEnergy_Border", globals.content.Load<Texture2D>(@"Content\Textures\curEnergy_Border"));
			globals.textures.Add("CurEnergy", globals.content.Load<Texture2D>(@"Content\Textures\curEnergy"));

            // Particles
			globals.textures.Add("Sphere", globals.content.Load<Texture2D>(@"Content\Textures\sphere"));
			globals.textures.Add("Sphere_Orange", globals.content.Load<Texture2D>(@"Content\Textures\sphere_orange"));
			globals.textures.Add("Sphere_Gray", globals.content.Load<Texture2D>(@"Content\Textures\sphere_gray"));
			globals.textures.Add("Smoke", globals.content.Load<Texture2D>(@"Content\Textures\smoke"));
			globals.textures.Add("Shield", globals.content.Load<Texture2D>(@"Content\Textures\shield"));
			globals.textures.Add("Exhaust", globals.content.Load<Texture2D>(@"Content\Textures\Exhaust"));
			globals.textures.Add("Exhaust2", globals.content.Load<Texture2D>(@"Content\Textures\Exhaust2"));
			globals.textures.Add("Exhaust3", globals.content.Load<Texture2D>(@"Content\Textures\Exhaust3"));
			globals.textures.Add("StarDust1", globals.content.Load<Texture2D>(@"Content\Textures\stardust1"));
			
			globals.textures.Add("HelpPopup", globals.content.Load<Texture2D>(@"Content\Textures\helpPopup"));
			// Two help popups for controller layouts, stored with a language suffix on the key.
			globals.textures.Add("HelpPopupXBox_English", globals.content.Load<Texture2D>(@"Content\Textures\helpPopupXBox"));
			globals.textures.Add("HelpPopupXBox_German", globals.content.Load<Texture2D>(@"Content\Textures\helpPopupXBox_german"));
			globals.textures.Add("Crosshair", globals.content.Load<Texture2D>(@"Content\Textures\crosshair"));
			globals.textures.Add("Hint_UpDown", globals.content.Load<Texture2D>(@"Content\Textures\Hint_UpDown"));
			globals.textures.Add("Hint_LeftRight", globals.content.Load<Texture2D>(@"Content\Textures\Hint_LeftRight"));
			globals.textures.Add("Button_A", globals.content.Load<Texture2D>(@"Content\Textures\controllerBtnA"));
			globals.textures.Add("Button_B", globals.content.Load<Texture2D>(@"Content\Textures\controllerBtnB"));
			globals.textures.Add("Button_X", globals.content.Load<Texture2D>(@"Content\Textures\controllerBtnX"));
			globals.textures.Add("Button_Y", globals.content.Load<Texture2D>(@"Content\Textures\controllerBtnY"));
			globals.textures.Add("Left_Thumbstick", globals.content.Load<Texture2D>(@"Content\Textures\controllerLeftThumbstick"));
			globals.textures.Add("Left_Shoulder", globals.content.Load<Texture2D>(@"Content\Textures\controllerLeftShoulder"));
			globals.textures.Add("Left_Trigger", globals.content.Load<Texture2D>(@"Content\Textures\controllerLeftTrigger"));
			globals.textures.Add("Right_Shoulder", globals.content.Load<Texture2D>(@"Content\Textures\controllerRightShoulder"));
			globals.textures.Add("Right_Trigger", globals.content.Load<Texture2D>(@"Content\Textures\controllerRightTrigger"));
			
			globals.textures.Add("Waypoint_Marker", globals.content.Load<Texture2D>(@"Content\Textures\waypoint_marker"));
			globals.textures.Add("CollisionWarner", globals.content.Load<Texture2D>(@"Content\Textures\CollisionWarner"));
			globals.textures.Add("Config", globals.content.Load<Texture2D>(@"Content\Textures\config"));
			globals.textures.Add("Nebular_Orange_Dusty", globals.content.Load<Texture2D>(@"Content\Textures\Nebular_Orange_Dusty"));

			globals.textures.Add("Options_Bar_Border", globals.content.Load<Texture2D>(@"Content\Textures\options_bar_border"));
			globals.textures.Add("Options_Bar_Border_Active", globals.content.Load<Texture2D>(@"Content\Textures\options_bar_border_active"));
			globals.textures.Add("Options_Bar", globals.content.Load<Texture2D>(@"Content\Textures\options_bar"));
			globals.textures.Add("Options_Bar_BG", globals.content.Load<Texture2D>(@"Content\Textures\options_bar_bg"));
			globals.textures.Add("Options_Bar_Active", globals.content.Load<Texture2D>(@"Content\Textures\options_bar_Active"));
			globals.textures.Add("Options_Border", globals.content.Load<Texture2D>(@"Content\Textures\options_border"));
			globals.textures.Add("Options_Border_Active", globals.content.Load<Texture2D>(@"Content\Textures\options_border_active"));
			
			globals.textures.Add("PickupIcon", globals.content.Load<Texture2D>(@"Content\Textures\pickup_icon"));
			
			globals.textures.Add("DemoScreens", globals.content.Load<Texture2D>(@"Content\Textures\demo_screens"));
			
			globals.textures.Add("ArtifactGlow", globals.content.Load<Texture2D>(@"Content\Textures\artifact_glow"));
			globals.textures.Add("Flash", globals.content.Load<Texture2D>(@"Content\Textures\flash"));
			globals.textures.Add("Flash_White", globals.content.Load<Texture2D>(@"Content\Textures\flash_white"));
			// Input fields and mouse curser for the confirm name screen and login screen
			globals.textures.Add("InputField", globals.content.Load<Texture2D>(@"Content\Textures\options_bar"));
			// Reuses the options_bar image, like InputField, under a separate key.
			globals.textures.Add("MouseCurser", globals.content.Load<Texture2D>(@"Content\Textures\options_bar"));
			// Arrows for the confirm name screen
			globals.textures.Add("Arrow_Up_w", globals.content.Load<Texture2D>(@"Content\Textures\arrow_up_white"));
			globals.textures.Add("Arrow_Up_c", globals.content.Load<Texture2D>(@"Content\Textures\arrow_up_color"));
			globals.textures.Add("Arrow_Down_w", globals.content.Load<Texture2D>(@"Content\Textures\arrow_down_white"));
			globals.textures.Add("Arrow_Down_c", globals.content.Load<Texture2D>(@"Content\Textures\arrow_down_color"));
			globals.textures.Add("Arrow_Left_w", globals.content.Load<Texture2D>(@"Content\Textures\arrow_left_white"));
			globals.textures.Add("Arrow_Left_c", globals.content.Load<Texture2D>(@"Content\Textures\arrow_left_color"));
			globals.textures.Add("Arrow_Right_w", globals.content.Load<Texture2D>(@"Content\Textures\arrow_right_white"));
			globals.textures.Add("Arrow_Right_c", globals.content.Load<Texture2D>(@"Content\Textures\arrow_right_color"));

            // Items for NormalMapping
            globals.textures.Add("Blank_Specular", globals.content.Load<Texture2D>(@"Content\Models\Textures\blankSpecular"));
            globals.textures.Add("Blank_Emissive", globals.content.Load<Texture2D>(@"Content\Models\Textures\blankEmissive"));
            globals.textures.Add("Blank_Clouds", globals.content.Load<Texture2D>(@"Content\Models\Textures\blankClouds"));
            globals.textures.Add("Blank_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\blankNormal"));
            // Items for Skirmish HUD
            string skirmish_base_path = @"Content\radial-menu\skirmish\";
			// Asset names are appended to the shared skirmish folder prefix, e.g. "slot_armor"
			// becomes Content\radial-menu\skirmish\slot_armor.
			globals.textures.Add("Skirmish_Icon_Armor", globals.content.Load<Texture2D>(skirmish_base_path + "slot_armor"));
			globals.textures.Add("Skirmish_Icon_Energy", globals.content.Load<Texture2D>(skirmish_base_path + "slot_energy"));
			globals.textures.Add("Skirmish_Icon_Shield", globals.content.Load<Texture2D>(skirmish_base_path + "slot_shield"));
			globals.textures.Add("Skirmish_Icon_Laser", globals.content.Load<Texture2D>(skirmish_base_path + "slot_laser"));
			globals.textures.Add("Skirmish_Icon_Plasma", globals.content.Load<Texture2D>(skirmish_base_path + "slot_plasma"));
			globals.textures.Add("Skirmish_Icon_Gatling", globals.content.Load<Texture2D>(skirmish_base_path + "slot_gatling"));
			globals.textures.Add("Skirmish_Icon_Empty", globals.content.Load<Texture2D>(skirmish_base_path + "slot_empty"));
			globals.textures.Add("Skirmish_Level_Systems", globals.content.Load<Texture2D>(skirmish_base_path + "level_systeme"));
			globals.textures.Add("Skirmish_Level_Weapons", globals.content.Load<Texture2D>(skirmish_base_path + "level_waffen"));
			globals.textures.Add("Skirmish_Level_Turrets", globals.content.Load<Texture2D>(skirmish_base_path + "level_tuerme"));
			globals.textures.Add("Skirmish_Background_Systems", globals.content.Load<Texture2D>(skirmish_base_path + "slot_hg_systeme"));
			globals.textures.Add("Skirmish_Background_Weapons", globals.content.Load<Texture2D>(skirmish_base_path + "slot_hg_waffe"));
			globals.textures.Add("Skirmish_Background_Turrets", globals.content.Load<Texture2D>(skirmish_base_path + "slot_hg_tuerme"));
			globals.textures.Add("Skirmish_Score", globals.content.Load<Texture2D>(@"Content\Textures\score"));
			globals.textures.Add("Skirmish_XP", globals.content.Load<Texture2D>(@"Content\Textures\xp"));
			globals.textures.Add("Skirmish_Wave", globals.content.Load<Texture2D>(@"Content\Textures\wave"));
            // Items for Skybox
            globals.textures_3d.Add("noise3d",globals.content.Load<Texture3D>(@"Content/Textures/noiseL8_32x32x32"));
            // Items for Planets
			globals.textures.Add("Mercury_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\mercury"));
			globals.textures.Add("Mercury_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\mercury_nm"));
			globals.textures.Add("Earth_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Erde"));
			globals.textures.Add("Earth_Specular", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\EarthSpec"));
			globals.textures.Add("Earth_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Erde_nm"));
			globals.textures.Add("Earth_Emissive", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\EarthEmissive"));
			globals.textures.Add("Earth_Atmosphere", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos"));
			globals.textures.Add("Earth_Clouds", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Clouds"));
			globals.textures.Add("Earth_Moon_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Erde_Mond"));
			globals.textures.Add("Earth_Moon_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Erde_Mond_nm"));
			globals.textures.Add("Saturn_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Saturn"));
			globals.textures.Add("Saturn_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Saturn_nm"));
			globals.textures.Add("Saturn_Clouds_East", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Saturn_Clouds_East"));
			globals.textures.Add("Saturn_Clouds_West", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Saturn_Clouds_West"));
			globals.textures.Add("Saturn_Clouds_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Saturn_Clouds_nm"));
			globals.textures.Add("Saturn_Ring", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Saturn_Ring"));
			globals.textures.Add("Jupiter_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\jupiter"));
			globals.textures.Add("Jupiter_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\jupiter_nm"));
			globals.textures.Add("Jupiter_Callisto_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_callisto"));
			globals.textures.Add("Jupiter_Callisto_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_callisto_nm"));
			globals.textures.Add("Jupiter_Europa_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_europa"));
			globals.textures.Add("Jupiter_Europa_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_europa_nm"));
			globals.textures.Add("Jupiter_Ganymede_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_ganymede"));
			globals.textures.Add("Jupiter_Ganymede_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_ganymede_nm"));
			globals.textures.Add("Jupiter_Io_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_io"));
			globals.textures.Add("Jupiter_Io_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_io_nm"));
			globals.textures.Add("Saturn_Rhea_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Rhea"));
			globals.textures.Add("Saturn_Rhea_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Rhea_nm"));
			globals.textures.Add("Saturn_Mimas_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Mimas"));
			globals.textures.Add("Saturn_Mimas_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Mimas_nm"));
			globals.textures.Add("Saturn_Phoebe_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Phoebe"));
			globals.textures.Add("Saturn_Phoebe_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Phoebe_nm"));
			globals.textures.Add("Saturn_Tehys_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Tehys"));
			globals.textures.Add("Saturn_Tehys_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Tehys_nm"));
			globals.textures.Add("Saturn_Hyperion_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Hyperion"));
			globals.textures.Add("Saturn_Hyperion_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Hyperion_nm"));
			globals.textures.Add("Venus_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\venus"));
			globals.textures.Add("Venus_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\venus_nm"));
			globals.textures.Add("Mars_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Mars"));
			globals.textures.Add("Mars_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Mars_nm"));
			globals.textures.Add("Mars_Deimos_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Mars_Deimos"));
			globals.textures.Add("Mars_Deimos_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Mars_Deimos_nm"));
			globals.textures.Add("Mars_Phobos_Diffuse", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Mars_Phobos"));
			globals.textures.Add("Mars_Phobos_Normal", globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Mars_Phobos_nm"));
			globals.textures.Add("destroyedMetalNormalMap", globals.content.Load<Texture2D>(@"Content\Textures\destroyed-metal-glowing-normal"));
			globals.textures.Add("destroyedMetalDiffuse", globals.content.Load<Texture2D>(@"Content\Textures\destroyed-metal-glowing-diffuse"));
            // Two 3D tonemap lookup textures stored in order. Index 0 becomes the active one
            // below.
            globals.tonemap_textures.Add(globals.content.Load<Texture3D>(@"Content\ssx-tonemap"));
            globals.tonemap_textures.Add(globals.content.Load<Texture3D>(@"Content\ssx-american-tonemap"));
            
            // Set here, on the loading thread, through the static post-process field created in
            // the constructor.
            the_post_correction_fx.Tonemap = globals.tonemap_textures[0];
		}

        /// <summary>
        /// Only ships, asteroids, planets and pickups are unregistered. This type list must match
        /// OnGameObjectSpawned, or a collidable is left registered or removed without having been
        /// added.
        /// </summary>
        private void OnGameObjectDestroyed(GameObject obj)
        {
            if (   obj is SpaceShip || obj is Asteroid || obj is Planet || obj is Pickup )
            {
                globals.collisionManager.WaitForCollision(); // the collision pass reads the list of collidables
                globals.collisionManager.UnregisterCollidable(obj.Collidable);
            }
        }

        /// <summary>
        /// Registering blocks the caller until the running collision pass ends. Other object types
        /// skip both the wait and the registration.
        /// </summary>
        private void OnGameObjectSpawned(GameObject obj)
        {
            if (obj is SpaceShip || obj is Asteroid || obj is Planet || obj is Pickup)
            {
                globals.collisionManager.WaitForCollision(); // the collision pass reads the list of collidables
                globals.collisionManager.RegisterCollidable(obj.Collidable);
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent() {
            // Releases all loaded content first, then stops the job system.
            globals.content.Unload();
            globals.jobSystem.Stop();
        }

        /// <summary>
        /// One stopwatch and one set of totals shared by every caller, so only one profiling
        /// section can be timed at once.
        /// </summary>
        static System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
        static bool profile_summarize = false;
        static double profile_summarized_time = 0.0;
        static int profile_summarized_count = 0;
        /// <summary>
        /// Restarts the stopwatch from zero. Whether the next stop logs or accumulates depends on
        /// the mode last set by StartProfiling(string) or StartSummarizedProfiling.
        /// </summary>
        public static void StartProfiling() {
            sw.Reset();
            sw.Start();
        }

        /// <summary>
        /// Names the section and switches to single-shot mode, so the matching StopProfiling writes
        /// one trace line.
        /// </summary>
        public static void StartProfiling(string sample) {
            profile_sample = sample;
            profile_summarize = false;
            StartProfiling();
        }

        /// <summary>
        /// Single-shot mode writes the elapsed milliseconds at once. Summarized mode adds to the
        /// total and the count instead, e.g. three 2 ms sections leave total 6 and count 3.
        /// </summary>
        public static void StopProfiling() {
            sw.Stop();
            double t = sw.Elapsed.TotalMilliseconds;
            if (!profile_summarize)
                Trace.WriteLine("Profiled <" + profile_sample + ">=" + t + "ms");
            else {
                profile_summarized_time += t;
                profile_summarized_count += 1;
            }
        }

        /// <summary>
        /// Starts a summarized run. Wrap each section in StartProfiling() and StopProfiling(), then
        /// call StopSummarizedProfiling.
        /// </summary>
        public static void StartSummarizedProfiling(string sample) {
            profile_summarize = true;
            profile_summarized_time = 0;
            profile_sample = sample;
            profile_summarized_count = 0;
        }

        /// <summary>
        /// Writes e.g. "Profiled &lt;name[3]&gt;=6ms". The totals stay until the next
        /// StartSummarizedProfiling resets them.
        /// </summary>
        public static void StopSummarizedProfiling() {
            Trace.WriteLine("Profiled <" + profile_sample +"["+profile_summarized_count+"]>=" + profile_summarized_time + "ms");
        }

        #region Debug Informations
        /// <summary>
        /// One-shot switch: Update clears it right after dumping the collision state and each
        /// projectile's tests.
        /// </summary>
        [DebugMenuItemBoolean("Collision.Trace State", DefaultBooleanNames.YesNo)]
        public static bool TraceCollisionState = false;
        /// <summary>
        /// One-shot switch: Update traces every recorded profiler frame, then clears the samples.
        /// </summary>
        [DebugMenuItemBoolean("Threading.Trace Jobs", DefaultBooleanNames.YesNo)]
        public static bool TraceJobs = false;
        /// <summary>
        /// One-shot switch that only clears the profiler samples.
        /// </summary>
        [DebugMenuItemBoolean("Threading.Delete Traces", DefaultBooleanNames.YesNo)]
        public static bool ClearAllJobTrace = false;
        /// <summary>
        /// Multiplies each frame's elapsed time before screens and objects see it, e.g. 0.5 turns
        /// 16 ms into 8 ms. 0 gives them zero elapsed time while frames keep running.
        /// </summary>
        [DebugMenuItemFloat("Game.Time Scale", Min = 0.0f, Max = 10.0f, Step = 0.01f)]
        public static float TimeScale = 1.0f;
        /// <summary>
        /// Passes straight through to the job profiler's Enabled flag.
        /// </summary>
        [DebugMenuItemBoolean("Threading.Job Profiling", DefaultBooleanNames.EnabledDisabled)]
        public static bool EnableJobProfiling {
            get { return JobProfiler.Profiler.Enabled; }
            set { JobProfiler.Profiler.Enabled = value; }
        }

        /// <summary>
        /// When set, Update advances the debug renderer and Draw renders it with the basic effect.
        /// </summary>
        [DebugMenuItemBoolean("Rendering.Debug Drawing", DefaultBooleanNames.EnabledDisabled)]
        public static bool EnableDebugRenderer = false;

        /// <summary>
        /// Overlay switches read by Draw. They draw only once the "PureWhite" texture exists.
        /// </summary>
        [DebugMenuItemBoolean("Collision.Grid Utilization", DefaultBooleanNames.VisibleInvisible)]
        public static bool DrawCollisionGridUtilization = false;

        [DebugMenuItemBoolean("Collision.Grid Processing Time", DefaultBooleanNames.VisibleInvisible)]
        public static bool DrawCollisionGridCellProcessingTime = false;
        #endregion

        /// <summary>
        /// A static property that reads and writes this instance through globals.game. It returns
        /// false when updates are switched off, or when the battle screen is paused while it is the
        /// active state, so a paused battle screen has no effect in other states. It reads
        /// battleScreen, so it is meaningful only after loading.
        /// </summary>
        public static bool IsGameObjectUpdateEnabled {
            get {
                var g = globals.game;
                bool paused = g.battleScreen.IsPaused && globals.GameState == GameStates._BattleScreen;
                return globals.game.my_is_game_object_update_enabled && !paused;
            }
            set {
                globals.game.my_is_game_object_update_enabled = value;
            }
        }

        /// <summary>
        /// When true, Update never opens the storage-removed dialog.
        /// </summary>
        public bool PreventStorageRemovalScreen {
            get { return my_prevent_storage_removal_screen; }
            set { my_prevent_storage_removal_screen = value; }
        }

        BasicEffect my_basic_effect = null;
        /// <summary>
        /// Counts loading-screen frames to animate the trailing dots.
        /// </summary>
        int my_loading_screen_frame_index = 0;
        /// <summary>
        /// Index into the award list for the hint shown on the loading screen.
        /// </summary>
        int my_award_announce_id = 0;
        /// <summary>
        /// Milliseconds until the next random award hint. It starts at 0, so the first loading
        /// frame picks one.
        /// </summary>
        int my_countdown_till_next_award_disp = 0;
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="orig_time">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime orig_time)
        {
            // Rethrowing here moves a loader failure onto the UI thread. It is checked before
            // anything else each frame.
            if (my_loading_thread_exception != null)
                throw my_loading_thread_exception;

            // The mouse grab is renewed only while the window is active.
            if (IsActive) {
                LockMouseToWindow();
            }

            JobProfiler.Profiler.RecordEventEnter("Upd");

            // Reacts to any change of the debug value, then remembers it so the reset runs once
            // per change.
            if (FakeSignOutOfGamer != LastFakeSignOutOfGamer) {
                HandleResetToPlayerSelection();
                LastFakeSignOutOfGamer = FakeSignOutOfGamer;
            }

            // Scaled copy of the frame time: the total time is unchanged and the elapsed time is
            // multiplied by TimeScale. Screens, objects and particles use this copy, while the
            // debug renderer gets the unscaled time.
            var time = new GameTime(orig_time.TotalGameTime,
                TimeSpan.FromSeconds(orig_time.ElapsedGameTime.TotalSeconds * TimeScale));

            // handle storage device resets
            if (!my_prevent_storage_removal_screen &&
                globals.storage_manager.HasStorageDevice &&
                !globals.storage_manager.IsStorageDeviceConnected &&
                !globals.info_screen.Visible && !Guide.IsVisible) {
                device_selection_timeout = Math.Min(0, device_selection_timeout - orig_time.ElapsedGameTime.Milliseconds);
                if (device_selection_timeout < 0) {
                    // Dialog shown when a chosen storage device is no longer connected, with "#"
                    // in the description turned into line breaks. OK forgets the device and Cancel
                    // asks the current player to choose again. Either answer resets the countdown
                    // to 100 and tells the input mediator to skip the next frame.
                    globals.info_screen.ShowAcceptCancel(Functions.getString("main_StorageDeviceRemoved"), Functions.getString("main_StorageDeviceRemovedDesc").Replace("#", "\n"),
                        (c) => {
                            if (c == InfoScreen.Choice.BtnOk) {
                                globals.storage_manager.StorageDevice = null;
                            } else { // Choice Cancel
                                globals.storage_manager.ReselectStorageDevice(true, globals.playerIndex);
                            }
                            device_selection_timeout = 100;
                            globals.input_mediator.SkipNextFrame();
                        });
                }
            }

            // All screen logic needs the window active and the loader finished.
            if (IsActive && loadingComplete) {
                // Input snapshots freeze while the debug menu is active, so screens see no new
                // keys, pads or mouse movement.
                if ( !DebugMenu.IsDebugMenuActive) {
                    globals.curKeyState = Keyboard.GetState();
                    globals.curGamePadState = GamePad.GetState(globals.playerIndex, GamePadDeadZone.None);

                    // Shifts the state of all four pad slots, so each pad's previous and current
                    // snapshots stay one frame apart.
                    for (int i = 0; i < 4; i++ )
                    {
                        globals.oldGamePadStates[i] = globals.currentGamePadStates[i];
                        globals.currentGamePadStates[i] = GamePad.GetState((PlayerIndex)i, GamePadDeadZone.None);
                    }
                    globals.curMouseState = Mouse.GetState();
                }

                // While the info screen is visible, collision, screens, objects and the camera are
                // not updated this frame; only the info screen itself runs below.
                if (!globals.info_screen.Visible) {
                    if (EnableDebugRenderer) {
                        DebugRenderer.Instance.Update(orig_time);
                    }

                    globals.lensFlare.View = globals.view;
                    globals.lensFlare.Projection = globals.proj;
                    // Fill the audio listener parameters
                    globals.audioManager.Listener.Position = globals.camera.position;
                    globals.audioManager.Listener.Forward = globals.camera.Forward == Vector3.Zero ? Vector3.Forward : Vector3.Normalize(globals.camera.Forward); // MonoGame's Cue.Apply3D pans by it and wants a unit vector
                    globals.audioManager.Listener.Up = globals.camera.Up;
                    globals.audioManager.Listener.Velocity = globals.camera.Velocity;

                    // Objects read this shared time, which is the scaled copy.
                    globals.gameTime = time;

                    /* A) Wait for jobs to finish. Block the game thus
                     * B) Update all objects and init new collision calculations.
                     *    Upon finish this part will add new events...
                     * C) Send all events to the objects. This is a safety point!
                     * 
                     * We wait here to prevent that another Update() call is running
                     * the same objects that was just updated in B).
                     */
                    JobProfiler.Profiler.RecordEventEnter("WaitC");
                    // This wait ends the pass started at the end of the previous frame, so no
                    // object list changes while that pass reads it.
                    globals.collisionManager.WaitForCollision();
                    JobProfiler.Profiler.RecordEventExit("WaitC");

                    /* Trace the entire CollisionManagers state. */
                    if (TraceCollisionState) {
                        // Cleared before dumping so the trace covers a single frame.
                        TraceCollisionState = false;
                        globals.collisionManager.DumpStateToTrace();
                        // Dump projectile collision tests.
                        for (int i = 0; i < globals.objects.AliveObjectCount; ++i) {
                            // Walks the alive objects by index and dumps only the projectiles.
                            if (globals.objects[i] is Projectile) {
                                var proj = globals.objects[i] as Projectile;
                                proj.DumpCollisionStateToTrace();
                            }
                        }
                    }

                    JobProfiler.Profiler.NextFrame();

                    JobProfiler.Profiler.RecordEventEnter("PSysUpdate");
                    // Particle systems advance only while game objects update, so they stop during
                    // a paused battle.
                    if (IsGameObjectUpdateEnabled) {
                        foreach (ParticleSystem ps in globals.particleSystems.Values) {
                            ps.Update(time);
                        }
                    }
                    JobProfiler.Profiler.RecordEventExit("PSysUpdate");

                    if (TraceJobs) {
                        TraceJobs = false;
                        int frame_count = JobProfiler.Profiler.FrameCount;
                        for(int i=0;i<frame_count;++i)
                            JobProfiler.Profiler.TraceFrame(i);
                        JobProfiler.Profiler.ClearAllFrameSamples();
                    }

                    if (ClearAllJobTrace) {
                        ClearAllJobTrace = false;
                        JobProfiler.Profiler.ClearAllFrameSamples();
                    }

                    // Runs between the wait and the next StartCalculation, while no collision pass
                    // reads the list.
                    globals.objects.RemoveScheduledObjectsFromAliveList();

                    JobProfiler.Profiler.RecordEventEnter("ColSend");
                    // Paused frames discard the collected events instead of delivering them on a
                    // later frame.
                    if (IsGameObjectUpdateEnabled) {
                        globals.collisionManager.SendCollectedEvents();
                    }
                    else {
                        globals.collisionManager.DiscardCollectedEvents();
                    }
                    JobProfiler.Profiler.RecordEventExit("ColSend");

                    // The collision manager centres on the camera position when a camera exists.
                    if (globals.camera != null) {
                        globals.collisionManager.CenterPoint = globals.camera.position;
                    }

                    // Starts the next pass, which runs alongside the screen and object updates
                    // below. The next frame's WaitForCollision and the spawn and destroy handlers
                    // block until it ends.
                    globals.collisionManager.StartCalculation();

                    switch (globals.GameState) {
                        // _None is the starting state: it sets music volume to full and switches
                        // to the intro.
                        case GameStates._None:
                            globals.volume_Music = 1f;
                            ChangeGameState(GameStates._Intro);
                            break;

                        case GameStates._MainScreen_PC:
                            mainScreen_PC.Update();
                            // The screen's Update always runs, but its input is read only while
                            // the debug menu is hidden.
                            if (my_dbg_menu == null || !my_dbg_menu.Visible)
                                mainScreen_PC.UpdateInput();
                            break;

                        case GameStates._BattleScreen:
                            battleScreen.Update();
                            if (my_dbg_menu == null || !my_dbg_menu.Visible)
                                battleScreen.UpdateInput();
                            break;

                        case GameStates._Intro:
                            // introScreen is set to null once the intro is left, hence the check.
                            // Unlike the other states, the intro reads input before it updates.
                            if (introScreen != null) {
                                if (my_dbg_menu == null || !my_dbg_menu.Visible)
                                    introScreen.UpdateInput();
                                introScreen.Update();
                            }
                            break;

                        case GameStates._BriefingScreen:
                            briefingScreen.Update();
                            if (my_dbg_menu == null || !my_dbg_menu.Visible)
                                briefingScreen.UpdateInput();
                            break;

                        case GameStates._MissionSelectionScreen:
                            missionSelectionScreen.Update();
                            if (my_dbg_menu == null || !my_dbg_menu.Visible)
                                missionSelectionScreen.UpdateInput();
                            break;

                        case GameStates._ShipYardScreen:
                            shipYardScreen.Update();
                            if (my_dbg_menu == null || !my_dbg_menu.Visible)
                                shipYardScreen.UpdateInput();
                            break;

                        case GameStates._SkirmishShipYardScreen:
                            skirmishShipYardScreen.Update();
                            if (my_dbg_menu == null || !my_dbg_menu.Visible)
                                skirmishShipYardScreen.UpdateInput();
                            break;

                        case GameStates._TraderScreen:
                            traderScreen.Update();
                            if (my_dbg_menu == null || !my_dbg_menu.Visible)
                                traderScreen.UpdateInput();
                            break;
                    }


                    JobProfiler.Profiler.RecordEventEnter("ObjUpd");
                    // Objects update with the scaled time, after the active screen.
                    if (IsGameObjectUpdateEnabled) {
                        globals.objects.Update(globals.gameTime);
                    }
                    JobProfiler.Profiler.RecordEventExit("ObjUpd");

                    // The camera also stops updating while updates are disabled or the battle is
                    // paused.
                    if (IsGameObjectUpdateEnabled) {
                        globals.camera.update();
                    }
                }

                // Runs even when the world is blocked, using scaled seconds, so with TimeScale 0
                // the info screen gets 0 elapsed time.
                globals.info_screen.Update((float)time.ElapsedGameTime.TotalSeconds);

                // Edge check: a screenshot is taken only on the frame F12 goes from up to down, so
                // holding the key takes one.
                if (globals.oldKeyState.IsKeyUp(Keys.F12) &&
                    globals.curKeyState.IsKeyDown(Keys.F12))
                    doScreenshot(globals.graphics.GraphicsDevice);

                // These copies must come last, so the next frame's edge checks compare against
                // this frame.
                globals.oldMouseState = globals.curMouseState;
                globals.oldKeyState = globals.curKeyState;
                globals.oldGamePadState = globals.curGamePadState;
            }
            // Outside the active and loaded check, so rumble updates during loading and while the
            // window is inactive.
            globals.Rumbles.Update(time);
            base.Update(orig_time);
            JobProfiler.Profiler.RecordEventExit("Upd");
        }

        bool my_is_game_object_update_enabled;
        /// <summary>
        /// Countdown in milliseconds before the storage-removed dialog may open.
        /// </summary>
        int device_selection_timeout = 100;
        bool my_prevent_storage_removal_screen = false;

        /// <summary>
        /// Exposes the protected Draw to other classes.
        /// </summary>
        public void DrawPublic(GameTime gameTime) {
            Draw(gameTime);
        }

        /// <summary>
        /// This is called when the level should be drawn.
        /// Draw object matrices with position, orientation and scale
        /// </summary>
        protected override void Draw(GameTime gameTime) {
            JobProfiler.Profiler.RecordEventEnter("Draw");

            if ( loadingComplete ) {
                // Clears colour to black, depth to 1 and stencil to 0 before any screen draws.
                globals.graphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

                // Be sure that the states are correct for drawing the objects
                globals.graphics.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                globals.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                globals.graphics.GraphicsDevice.BlendState = BlendState.Opaque;

                globals.graphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

                JobProfiler.Profiler.RecordEventEnter("ScreenDraw");
                // _None has no case, so only the info screen and components draw in that state.
                switch (globals.GameState)
                {
                    case GameStates._MainScreen_PC:
                        mainScreen_PC.Draw();
                        break;

                    case GameStates._BattleScreen:
                        battleScreen.Draw();
                        break;

                    case GameStates._Intro:
                        introScreen.Draw();
                        break;

                    case GameStates._BriefingScreen:
                        briefingScreen.Draw();
                        break;

                    case GameStates._MissionSelectionScreen:
                        missionSelectionScreen.Draw();
                        break;

                    case GameStates._SkirmishShipYardScreen:
                        skirmishShipYardScreen.Draw();
                        break;

                    case GameStates._ShipYardScreen:
                        shipYardScreen.Draw();
                        break;

                    case GameStates._TraderScreen:
                        traderScreen.Draw();
                        break;
                }
                JobProfiler.Profiler.RecordEventExit("ScreenDraw");
                // Debug shapes are drawn through an unlit, opaque white basic effect with identity
                // world and the current view and projection.
                if (EnableDebugRenderer) {
                    //Debug Drawer

                    DebugRenderer.Instance.Prepare();
                    my_basic_effect.World = Matrix.CreateTranslation(Vector3.Zero);
                    my_basic_effect.View = globals.view;
                    my_basic_effect.Projection = globals.proj;
                    my_basic_effect.Alpha = 1.0f;
                    my_basic_effect.DiffuseColor = new Vector3(1f, 1f, 1f);
                    my_basic_effect.SpecularColor = new Vector3(0, 0, 0);
                    my_basic_effect.SpecularPower = 5;
                    my_basic_effect.AmbientLightColor = new Vector3(1f, 1f, 1f);
                    my_basic_effect.LightingEnabled = false;
                    globals.graphics.GraphicsDevice.BlendState = BlendState.Opaque;
                    foreach (EffectPass pass in my_basic_effect.CurrentTechnique.Passes) {
                        pass.Apply();
                        DebugRenderer.Instance.Draw(globals.graphics.GraphicsDevice);
                    }
                    DebugRenderer.Instance.Finish();
                }
                // The info screen is drawn after the active screen, so dialogs appear on top of
                // it.
                globals.ForegroundBatch.Begin();
                globals.info_screen.Draw(globals.ForegroundBatch);
                globals.ForegroundBatch.End();

                // Draws the components added to the game, after the screen and the info screen.
                base.Draw(gameTime);
            }
            else if(!loadingComplete)
            {
                // Starts the music once the cue is ready and not yet playing; later frames leave
                // it alone.
                if (globals.curMusic.IsPrepared && !globals.curMusic.IsPlaying)
                    globals.curMusic.Play();

                globals.graphics.GraphicsDevice.Clear(Color.Transparent);

                globals.ForegroundBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

                // Centres the scaled title horizontally and puts its top at 30% of the height,
                // e.g. width 1280 and an 800-pixel image at factor 1 give X = 640 − 400 = 240.
                Vector2 pos = new Vector2(((int)Math.Round((float)globals.resX * 0.5f)) - ((float)loadingBG.Width * globals.resizeFactor * 0.5f), (int)Math.Round((float)globals.resY * 0.3f));
                globals.ForegroundBatch.Draw(loadingBG, pos, null, new Color(255, 255, 255, 255), 0f, new Vector2(0f, 0f), globals.resizeFactor, SpriteEffects.None, 0f);

                // The loading text is centred 244 scaled pixels below the title's top.
                pos = new Vector2((int)Math.Round((float)globals.resX * 0.5f), pos.Y + 244 * globals.resizeFactor);

                my_loading_screen_frame_index++;
                string waiting = globals.strings["common_loading"];
                // Appends 0 to 3 dots: frame / 6 mod 4, e.g. frame 13 gives 2. The cycle repeats
                // every 24 frames.
                for (int i = 0; i < ((my_loading_screen_frame_index / 6) % 4); ++i)
                    waiting += ".";
                globals.ForegroundBatch.DrawString(globals.Titillium22, waiting, new Vector2(pos.X - (globals.Titillium22.MeasureString(waiting).X * 0.5f), pos.Y - (globals.Titillium22.MeasureString(waiting).Y * 0.5f)), Color.White);

                // Every 3000 ms a random award is chosen; the hint shows that award's name and
                // description.
                my_countdown_till_next_award_disp -= gameTime.ElapsedGameTime.Milliseconds;
                if (my_countdown_till_next_award_disp <= 0) {
                    my_countdown_till_next_award_disp = 3000;
                    my_award_announce_id = globals.rand.Next(globals.award_manager.AwardList.Count);
                }

                string awardname = globals.award_manager.AwardList[my_award_announce_id].ID;
                string title = Functions.getString("awardname_" + awardname);
                string desc = Functions.getString("awarddesc_" + awardname);
                // Cuts the description at the first literal backslash-n pair, so only its first
                // line is shown.
                if (desc.IndexOf("\\n") != -1)
                    desc = desc.Substring(0, desc.IndexOf("\\n"));

                SpriteFont font_title = globals.Titillium31_hud;
                SpriteFont font_desc = globals.Titillium22;

                var size_title = font_title.MeasureString(title);
                var size_desc = font_desc.MeasureString(desc);
                // The origin is half the measured size, so title and description are centred on
                // the screen middle, 200 and 160 pixels above the bottom.
                globals.ForegroundBatch.DrawString(font_title, title, new Vector2(globals.resX / 2f, globals.resY - 200), Color.White, 0f, size_title / 2, 1f, SpriteEffects.None, 0f);
                globals.ForegroundBatch.DrawString(font_desc, desc, new Vector2(globals.resX / 2f, globals.resY - 160), Color.White, 0f, size_desc / 2, 1f, SpriteEffects.None, 0f);

                globals.ForegroundBatch.End();

                // Throttles the loading loop on the UI thread.
                System.Threading.Thread.Sleep(my_loading_ms_waittime);
            }
            
            if (globals.counter != null && globals.counter.measurePerformance){
                // Stores the stopwatch reading and its average when the counter measures
                // performance.
                globals.counter.value = (float)globals.stopWatch.Elapsed.TotalMilliseconds;
                globals.counter.countedValue = globals.counter.getAverage();
            }

            // Reset every frame in both branches.
            globals.stopWatch.Reset();

            // The "PureWhite" check keeps the overlay from running before that texture is loaded.
            if (DrawCollisionGridCellProcessingTime && globals.textures.ContainsKey("PureWhite")) {
                globals.ForegroundBatch.Begin();
                globals.collisionManager.DrawCellProcessingTime(globals.ForegroundBatch, globals.textures["PureWhite"]);
                globals.ForegroundBatch.End();
            }

            if (DrawCollisionGridUtilization && globals.textures.ContainsKey("PureWhite")) {
                globals.ForegroundBatch.Begin();
                globals.collisionManager.DrawCellProcessingTime(globals.ForegroundBatch, globals.textures["PureWhite"]);
                globals.ForegroundBatch.End();
            }

            JobProfiler.Profiler.RecordEventExit("Draw");
        }

        /// <summary>
        /// Draws every particle system in this fixed order. Each key must have been added by
        /// LoadParticleSystems, or the indexer throws.
        /// </summary>
        public void drawParticleSystems()
        {
            globals.particleSystems["Engine"].Draw(globals.gameTime);
            globals.particleSystems["ExplosionSmall"].Draw(globals.gameTime);
            globals.particleSystems["ExplosionSmokeSmall"].Draw(globals.gameTime);
            globals.particleSystems["Explosion"].Draw(globals.gameTime);
            globals.particleSystems["ExplosionSmoke"].Draw(globals.gameTime);
            globals.particleSystems["ExplosionBig"].Draw(globals.gameTime);
            globals.particleSystems["ExplosionSmokeBig"].Draw(globals.gameTime);
            globals.particleSystems["TrailSmokeSmall"].Draw(globals.gameTime);
            globals.particleSystems["BoostExhaust"].Draw(globals.gameTime);
            globals.particleSystems["Spark"].Draw(globals.gameTime);
            globals.particleSystems["Muzzle"].Draw(globals.gameTime);
            globals.particleSystems["Nebular"].Draw(globals.gameTime);
            globals.particleSystems["Shield"].Draw(globals.gameTime);
        }

        static string profile_sample;

        /// <summary>
        /// This function is used to change to another GameState.
        /// It will "deactivate" the current screen and "activate" the new_screen.
        /// This will change the update and draw function.
        /// </summary>
        /// <param name="pGameState"></param>
        public void ChangeGameState(GameStates pGameState)
        {
            // Hides the screen of the current state first. _None has no screen and hides nothing.
            switch (globals.GameState)
            {
                case GameStates._MainScreen_PC:
                    mainScreen_PC.Hide();
                    break;
                case GameStates._BattleScreen:
                    battleScreen.Hide();
                    break;
                case GameStates._MissionSelectionScreen:
                    missionSelectionScreen.Hide();
                    break;
                case GameStates._Intro:
                    introScreen.Hide();
                    // The intro instance is dropped after hiding, so it can be shown only once.
                    // Update's intro case checks for this null.
                    introScreen = null;
                    break;
                case GameStates._BriefingScreen:
                    briefingScreen.Hide();
                    break;
                // _StationScreen and _ShipYardScreen both use shipYardScreen.
                case GameStates._StationScreen:
                    shipYardScreen.Hide();
                    break;
                case GameStates._ShipYardScreen:
                    shipYardScreen.Hide();
                    break;
                case GameStates._SkirmishShipYardScreen:
                    skirmishShipYardScreen.Hide();
                    break;
                case GameStates._TraderScreen:
                    traderScreen.Hide();
                    break;

            }
            // Set current state
            globals.GameState = pGameState;
            // Call "Show" function of the active screen
            switch (pGameState)
            {
                case GameStates._MainScreen_PC:
                    mainScreen_PC.Show(globals.GameState);
                    break;
                case GameStates._BattleScreen:
                    battleScreen.Show(globals.GameState);
                    break;
                case GameStates._Intro:
                    introScreen.Show(globals.GameState);
                    break;
                case GameStates._StationScreen:
                    shipYardScreen.Show(globals.GameState);
                    break;
                case GameStates._BriefingScreen:
                    briefingScreen.Show(globals.GameState);
                    break;
                case GameStates._MissionSelectionScreen:
                    missionSelectionScreen.Show(globals.GameState);
                    break;
                case GameStates._ShipYardScreen:
                    shipYardScreen.Show(globals.GameState);
                    break;
                case GameStates._SkirmishShipYardScreen:
                    skirmishShipYardScreen.Show(globals.GameState);
                    break;
                case GameStates._TraderScreen:
                    traderScreen.Show(globals.GameState);
                    break;
            }

            // Every switch stops all sounds, including a switch to the same state.
            globals.audioManager.StopAllSounds();
        }

        /// <summary>
        /// Calls scenario to build up the mission environment
        /// </summary>
        public void loadScenario(string pScenario, List<string> pParameters)
        {
            // Detaches the handler from the previous scenario before it may be replaced.
            if (globals.scenario != null) {
                globals.scenario.ObjectAdded -= new Scenario.ObjectAddedHandler(OnObjectAdded);
            }
            //Intro Loading Scene
            if (pScenario.Equals("Mission00"))
            {
                // Names are compared exactly. An unknown name leaves globals.scenario unchanged,
                // and the handler is attached to it again at the end.
                globals.scenario = new SpaceGame.Scenarios.Intro();
            }
            //Load Mission Scenes
            if (pScenario.Equals("Mission01"))
            {
                globals.scenario = new SpaceGame.Scenarios.Mission01();
            }
            if (pScenario.Equals("Mission02"))
            {
                globals.scenario = new SpaceGame.Scenarios.Mission02();
            }
            if (pScenario.Equals("Mission03"))
            {
                globals.scenario = new SpaceGame.Scenarios.Mission03();
            }
            if (pScenario.Equals("Mission04"))
            {
                globals.scenario = new SpaceGame.Scenarios.Mission04();
            }
            if (pScenario.Equals("Mission05"))
            {
                globals.scenario = new SpaceGame.Scenarios.Mission05();
            }
            if (pScenario.Equals("Mission06"))
            {
                globals.scenario = new SpaceGame.Scenarios.Mission06();
            }
            if (pScenario.Equals("Mission07"))
            {
                globals.scenario = new SpaceGame.Scenarios.Mission07();
            }
            if (pScenario.Equals("Mission08"))
            {
                globals.scenario = new SpaceGame.Scenarios.Mission08();
            }
            if (pScenario.Equals("Mission09"))
            {
                globals.scenario = new SpaceGame.Scenarios.Mission09();
            }
            if (pScenario.Equals("Mission10"))
            {
                globals.scenario = new SpaceGame.Scenarios.Mission10();
            }
            if (pScenario.Equals("Mission11"))
            {
                globals.scenario = new SpaceGame.Scenarios.Mission11();
            }

            if (pScenario.Equals("Tutorial"))
            {
                // "Tutorial" builds the same scenario class as "Mission01".
                globals.scenario = new SpaceGame.Scenarios.Mission01();
            }
            if (pScenario.Equals("Skirmish"))
            {
                // Only the skirmish scenario receives the parameter list.
                globals.scenario = new Skirmish(pParameters);
            }

            // This overload creates the scenario but does not call load. A name that matches
            // nothing while globals.scenario is still null throws NullReferenceException here.
            globals.scenario.ObjectAdded += new Scenario.ObjectAddedHandler(OnObjectAdded);
        }

        /// <summary>
        /// Assigns and loads right away. This overload neither attaches OnObjectAdded nor detaches
        /// it from the previous scenario.
        /// </summary>
        public void loadScenario(Scenario pScenario)
        {
            globals.scenario = pScenario;
            globals.scenario.load();
        }

        /// <summary>
        /// Callback function for scenario class
        /// </summary>
        /// <param name="added">GameObject to add</param>
        private void OnObjectAdded(object sender, GameObject added) {
        }

        /// <summary>
        /// Reads Configuration from file. Set automaticly during the first
        /// program start.
        /// </summary>
        private void readConfig()
        {
            string temp;
            // Config file in absolute path
            string config_path = Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify) + @"/Solar Struggle/config.ini";
			string config_path_debug = Environment.GetFolderPath(
				Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify) + @"/Solar Struggle/debugcfg.ini";

            // Open config file
            StreamReader reader;
            // Any failure to open the file counts as a first start: the directory is created and a
            // default file is written, then read back.
            try {
                reader = new StreamReader(config_path);
            }
            catch (Exception) {
                // this is the first start and no config file was generated yet!
                string config_dir = Path.GetDirectoryName(config_path);
				if (!Directory.Exists(config_dir)) {
					Directory.CreateDirectory(config_dir);
				}
                StreamWriter wr = new StreamWriter(
                        new FileStream(config_path, FileMode.OpenOrCreate));

                // Default file in reading order: language, width 1024, height 768, aspect "1.33",
                // six booleans (fullscreen, multisampling, vsync, bloom, HQ planets, mouse), then
                // the profile name, 11 lines in all.
                wr.WriteLine(globals.language); // 1
                wr.WriteLine(1024); // 2
                wr.WriteLine(768); // 3
                wr.WriteLine("1.33"); // 4
                wr.WriteLine(true); // isFullScreen
                wr.WriteLine(true); // UseMultisampling
                wr.WriteLine(true); // SynchronizeWithVerticalRetrace
                wr.WriteLine(true); // UseBloom
                wr.WriteLine(true); // useHQ_PlanetRendering
                wr.WriteLine(true); // useMouse
                wr.WriteLine("NoProfile"); // actProfile
                wr.Close();
                reader = new StreamReader(config_path);
            }

            // Read Language
            temp = reader.ReadLine();
            // Only "German" and "English" are recognised; any other line keeps the default
            // language.
            if (temp == "German")
                globals.language = Languages.German;
            else if (temp == "English")
                globals.language = Languages.English;

            // Read Resolution
            globals.resX = int.Parse(reader.ReadLine());
            globals.resY = int.Parse(reader.ReadLine());
            // Aspect ratio computed from the file's width and height, e.g. 1024 / 768 ≈ 1.33.
            globals.aspectRatio = (float)globals.resX / (float)globals.resY;
            // Read Aspect Ratio
			float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);

            // These booleans go straight into the graphics manager before the device exists, so
            // they take effect when it is created.
            globals.graphics.IsFullScreen = bool.Parse(reader.ReadLine());
            globals.graphics.PreferMultiSampling = bool.Parse(reader.ReadLine());
            globals.graphics.SynchronizeWithVerticalRetrace = bool.Parse(reader.ReadLine());
            globals.useBloom = bool.Parse(reader.ReadLine());
            globals.useHQ_PlanetRendering = bool.Parse(reader.ReadLine());
            globals.useMouse = bool.Parse(reader.ReadLine());
            globals.actProfile = reader.ReadLine();
            reader.Close();

			// Open debug config file
			try {
				// If opening fails, a file with six true lines is written; this relies on the
				// directory already existing.
				reader = new StreamReader(config_path_debug);
			}catch(Exception){
				StreamWriter newDebugCfg = new StreamWriter(config_path_debug);
				newDebugCfg.WriteLine(true);
				newDebugCfg.WriteLine(true);
				newDebugCfg.WriteLine(true);
				newDebugCfg.WriteLine(true);
				newDebugCfg.WriteLine(true);
				newDebugCfg.WriteLine(true);
				newDebugCfg.Close();
				reader = new StreamReader(config_path_debug);
			}

			// Reads groups of six booleans, so the last group wins. A line count that is not a
			// multiple of six reaches a null line and bool.Parse throws.
			while ((temp = reader.ReadLine()) != null) {
				globals.debug_showClouds = bool.Parse(temp);
				globals.debug_showCloudsNormal = bool.Parse(reader.ReadLine());
				globals.debug_showSpecular = bool.Parse(reader.ReadLine());
				globals.debug_showNormal = bool.Parse(reader.ReadLine());
				globals.debug_showEmissive = bool.Parse(reader.ReadLine());
				globals.debug_showDebris = bool.Parse(reader.ReadLine());
			}

			reader.Close();
            
            // read strings file
            readStrings(globals.language);
		}

        /// <summary>
        /// Reads the game's strings from a text file to withdraw
        /// hard coded data from later text output.
        /// </summary>
        /// <param name="pLanguage"></param>
        private void readStrings(Languages pLanguage)
        {
            // Ensure that hashtable is empty
            globals.strings.Clear();

            // Build path to string file
            string path = Path.Combine(StorageContainer.TitleLocation, "Content", "Strings", pLanguage.ToString().ToLower() + ".txt");

            // open string file
            StreamReader reader = new StreamReader(path);
            string temp;

            // parse file and fill hashtable
            while ((temp = reader.ReadLine()) != null)
            {
                    // Each line is split at '='. The key is the text before the first '=' and the
                    // value only the text up to a second one, e.g. "a=b=c" stores "b". A line
                    // without '=', an empty one included, throws IndexOutOfRangeException, and a
                    // repeated key makes Add throw.
                    globals.strings.Add(temp.Split('=')[0], temp.Split('=')[1]);

            }

            // Close file
            reader.Close();
        }

        /// <summary>
        /// Called by the Title School to secure text elements and move them into secure area.
        /// </summary>
        /// <param name="percent"></param>
        /// <returns></returns>
        protected Rectangle GetTitleSafeArea(float percent)
        {
            // Calculate the safe rectangle based on the specified percentage (0.8f is default title safe area)
            Rectangle result = new Rectangle(globals.graphics.GraphicsDevice.Viewport.X, globals.graphics.GraphicsDevice.Viewport.Y, globals.graphics.GraphicsDevice.Viewport.Width, globals.graphics.GraphicsDevice.Viewport.Height);
            // Shrinks the viewport evenly on all sides, e.g. 0.8 on 1280x720 gives X 128, Y 72,
            // width 1024, height 576. X and Y ignore the viewport's own origin.
            float inverse_percent = (1.0f - percent) / 2;
            result.X = (int)(inverse_percent * result.Width);
            result.Y = (int)(inverse_percent * result.Height);
            result.Width = (int)(((float)percent) * result.Width);
            result.Height = (int)(((float)percent) * result.Height);

            // Side effect: every call shrinks resizeFactor by another 4.5%.
            globals.resizeFactor *= 0.955f;

            return result;
        }

        /// <summary>
        /// Saves a screenshot to /My Documents/My Pictures/SolarStruggle Screenshots
        /// as a PNG.
        /// Make sure to call XNA functions after this call! It used seems to upset XNA.
        /// </summary>
        /// <param name="g_device"></param>
        public static void doScreenshot(GraphicsDevice g_device) {
            // Copies the back buffer into a new texture of the same size.
            Texture2D resTexture = new Texture2D(g_device,
                g_device.PresentationParameters.BackBufferWidth,
                g_device.PresentationParameters.BackBufferHeight,
                false, SurfaceFormat.Color);
            Color[] pixels = new Color[resTexture.Width * resTexture.Height];
            g_device.GetBackBufferData(pixels);
            // Forces every pixel opaque before saving.
            for (int i = 0; i < pixels.Length; i++)
                pixels[i].A = 255; // the back buffer is saved without alpha
            resTexture.SetData(pixels);
            // Target folder in the user's pictures directory, created when missing.
            string screenshots_dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.DoNotVerify), "SolarStruggle Screenshots");
            if (!System.IO.Directory.Exists(screenshots_dir))
                System.IO.Directory.CreateDirectory(screenshots_dir);
            
            int screenshot_index = 0;
            string output_file = null;
            // Tries indices from 1 upward until a file name is free, e.g. if ScreenShot-000001.png
            // and ScreenShot-000002.png exist, index 3 is used.
            do {
                screenshot_index++;
                output_file = System.IO.Path.Combine(screenshots_dir, ScreenshotName(screenshot_index));
            } while (System.IO.File.Exists(output_file));

            // Writes the PNG and closes the stream through using.
            using (Stream output = File.Create(output_file))
                resTexture.SaveAsPng(output, resTexture.Width, resTexture.Height);
        }

        private static string ScreenshotName(int index) {
            // Pads the index to six digits, e.g. 42 becomes ScreenShot-000042.png. Numbers above
            // 999999 simply get longer.
            return string.Format("ScreenShot-{0:000000}.png", index); // I use PNG for details! DONT CONFUSE ME!
        }

        public void SetGamma(bool _bCalibrate, float _fGamma)
        {
            // Clamps gamma to [-1, 1], so the slope i * (gamma + 1) ranges from 0 to 2.
            _fGamma = MathHelper.Clamp(_fGamma, -1.0f, 1.0f);

            short[] red = new short[256];
            short[] green = new short[256];
            short[] blue = new short[256];
            // Builds identical channel ramps: entry i is min(255, i * (gamma + 1)) shifted into
            // the high byte. With gamma 0, entry 128 becomes 32768. With gamma 0.5, entry 200
            // gives 300, capped to 255, which becomes 65280. The cast to short keeps the 16-bit
            // pattern that SDL reads as unsigned.
            for (int i = 255; i >= 0; i--)
            {
                red[i] = green[i] = blue[i] = (short)(((short)((Math.Min(255.0f, (float)i * (_fGamma + 1.0f))) )) << 8);
            }

            // Applies the ramps to this game's window through SDL.
            SDL_SetWindowGammaRamp(Window.Handle, red, green, blue);
        }
    }
}
