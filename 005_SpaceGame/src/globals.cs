/*
 * Process-wide static state shared by the game's subsystems: timing, input states, camera
 * matrices, lighting, asset dictionaries, managers and user settings. Fields are plain static
 * members without locking. The gamma and volume properties store a value and also push it to the
 * game or audio manager when that exists; before then the value is only stored.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using DotGameTracker;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SolarStruggle;
using SolarStruggle.col;
using SolarStruggle.Components;
using Velronor.GUI.DebugMenu;
using torravan.Awards;
using torravan.Storage;

#endregion

namespace SpaceGame {
    /// <summary>
    /// Never instantiated for data; every member is static, so there is one copy per process.
    /// </summary>
    public class globals {
        public const float DEFAULT_GAMMA = 0.0f;
        public const float DEFAULT_MUSIC_VOLUME = 0.8f;
        public const float DEFAULT_SFX_VOLUME = 0.7f;
        public const float DEFAULT_SPEECH_VOLUME = 1.0f;

        /// <summary>
        /// Projectile.SpecialCollisionTest queries this manager for candidates and saves collision
        /// pairs into it.
        /// </summary>
        public static CollisionManager collisionManager = new CollisionManager();
        public static GameLocic game;
        public static JobSystem jobSystem = new JobSystem();

        /// <summary>
        /// Projectile.update reads this field rather than its own parameter when passing time on
        /// and counting down lifetime.
        /// </summary>
        public static GameTime gameTime;
        public static bool restartGame = false;
        internal static CategorizedGameObjectManager objects = new CategorizedGameObjectManager();
        public static Scenario scenario;
        public static InfoScreen info_screen;
        public static Stopwatch stopWatch = new Stopwatch();
        public static string actProfile;
        public static bool useMouse;

        /// <summary>
        /// A plain wrapper around gameState with no side effects on change.
        /// </summary>
        public static GameStates GameState {
            get { return gameState; }
            set {
                gameState = value;
            }
        }

        private static GameStates gameState = GameStates._None;
        public static MouseCursor mouseCursor;
        public static KeyboardState curKeyState;
        public static KeyboardState oldKeyState;
        public static MouseState curMouseState;
        public static MouseState oldMouseState;
        public static GamePadState curGamePadState;
        public static GamePadState oldGamePadState;
        public static List<Player> players = new List<Player>();
        public static GraphicsDeviceManager graphics;
        public static Camera camera;
        /// <summary>
        /// Camera matrices copied into every projectile mesh effect in Projectile.draw.
        /// </summary>
        public static Matrix view;
        public static Matrix proj;
        public static float resizeFactor;
        /// <summary>
        /// Normalised direction of (-100, -20, -70). Projectile.draw negates it again for
        /// BasicEffect, but passes it unchanged to custom effects.
        /// </summary>
        public static Vector3 lightDirection = Vector3.Normalize(-new Vector3(100, 20, 70));
        public static Vector3 AmbientLightColor = new Vector3(0.2f, 0.2f, 0.2f);
        public static Vector3 AmbientLightColorPlanet = new Vector3(0.1f, 0.1f, 0.1f);
        /// <summary>
        /// Works out to (0.76, 0.8, 0.72).
        /// </summary>
        public static Vector3 LightColor = new Vector3(0.95f, 1f, 0.9f)*0.8f;
        public static SpriteBatch ForegroundBatch;
        public static Rectangle TitleSafe;
        public static Rectangle TitleSafe4_3;
        public static bool isTrial = false;
        public static float aspectRatio;
        public static float aspectRatioRes;
        public static Rumble Rumbles = new Rumble();
        /// <summary>
        /// One entry per gamepad slot, indexed by player.
        /// </summary>
        public static GamePadState[] currentGamePadStates = new GamePadState[4];
        public static GamePadState[] oldGamePadStates = new GamePadState[4];
        public static PlayerIndex playerIndex = PlayerIndex.One;
        /// <summary>
        /// Reference resolution; the runtime resolution defaults to 1024x768 in resX and resY.
        /// </summary>
        public static float baseResX = 1680;
        public static float baseResY = 1050;
        public static int resX = 1024;
        public static int resY = 768;
        public static SpriteFont Titillium22;
        public static SpriteFont Titillium34;
        public static SpriteFont Titillium40;
        public static SpriteFont Titillium36;
        public static SpriteFont Titillium36_hud;
        public static SpriteFont GothamNights;
        public static SpriteFont Titillium31_hud;
        /// <summary>
        /// Keyed by name; Projectile looks textures up by QuadBatchTexture.ToString() and reads
        /// their size.
        /// </summary>
        public static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        public static Dictionary<string, Texture3D> textures_3d = new Dictionary<string, Texture3D>();
        public static Dictionary<string, Texture2D> temp_textures = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Projectile.reset loads missile models from here by the keys "Missile_Guided",
        /// "Missile_Unguided" and "Torpedo".
        /// </summary>
        public static Dictionary<string, Model> models = new Dictionary<string, Model>();
        public static Dictionary<string, Model> temp_models = new Dictionary<string, Model>();
        public static Dictionary<string, Effect> effects = new Dictionary<string, Effect>();
        public static List<Texture3D> tonemap_textures = new List<Texture3D>();
        public static Languages language = Languages.English;
        public static Dictionary<string, string> strings = new Dictionary<string, string>();

        public static BillboardEffect billboard_effect;
        public static ShieldEffect shieldEffect;
        public static AudioManager audioManager;
        public static Cue curMusic;
        public static Cue curSpeech;
        public static double remainingRadioCooldown;
        public static bool useBloom;
        public static StorageManager storage_manager;
        public static AwardManager award_manager;
        public static InputMediator input_mediator;
        public static ContentManager content;
        public static bool useHQ_PlanetRendering = false;
        public static bool debug_showClouds = true;
        public static bool debug_showCloudsNormal = true;
        public static bool debug_showSpecular = true;
        public static bool debug_showNormal = true;
        public static bool debug_showEmissive = true;
        public static bool debug_showDebris = true;
        public static bool debug_enableDebugMenu = false;

        // Sub-Systems:
        public static ActionMap myMap = new ActionMap();
        internal static InstancedMeshesRenderer instanced_renderer;
        internal static Dictionary<string, int> instanced_model_id_map = new Dictionary<string, int>();
        public static BloomComponent bloom;
        public static Radar radar;
        public static SkyBox skyBox;
        public static VertexDeclaration vDec;
        public static Nebular stardust;
        public static RadialBlur radialBlur;
        public static QuadRendererComponent quadRenderer;
        public static QuadBatchManager quadBatches;
        public static Counter counter;
        public static LensFlareComponent lensFlare;
        public static GamerServicesComponent gamerServices;
        /// <summary>
        /// Setting the value also applies it through the game, once the game is assigned.
        /// </summary>
        public static float gamma {
            get { return the_gamma; }
            set {
                the_gamma = value;
                if (game != null) {
                    game.SetGamma(false, the_gamma);
                }
            }
        }

        private static float the_gamma = DEFAULT_GAMMA;

        /// <summary>
        /// Clamped to 0 to 1 before storing, so 1.3 becomes 1.0. The "Music" audio category is
        /// updated when the audio manager exists.
        /// </summary>
        public static float volume_Music {
            get { return the_volume_music; }
            set {
                the_volume_music = MathHelper.Clamp((float)value, 0.0f, 1.0f);
                if (audioManager != null) {
                    audioManager.SetCategoryVolume("Music", the_volume_music);
                }
            }
        }
        /// <summary>
        /// Same clamping as music volume, applied to the "SFX" category.
        /// </summary>
        public static float volume_FX {
            get { return the_volume_fx; }
            set {
                the_volume_fx = MathHelper.Clamp((float)value, 0.0f, 1.0f);
                if (audioManager != null) {
                    audioManager.SetCategoryVolume("SFX", the_volume_fx);
                }
            }
        }
        /// <summary>
        /// Same clamping, applied to the "Speech" category.
        /// </summary>
        public static float volume_Speech {
            get { return the_volume_speech; }
            set {
                the_volume_speech = MathHelper.Clamp((float)value, 0.0f, 1.0f);
                if (audioManager != null) {
                    audioManager.SetCategoryVolume("Speech", the_volume_speech);
                }
            }
        }
        /// <summary>
        /// Backing fields start at the DEFAULT_ constants, and their setters are bypassed at
        /// startup.
        /// </summary>
        private static float the_volume_music = DEFAULT_MUSIC_VOLUME;
        private static float the_volume_fx = DEFAULT_SFX_VOLUME;
        private static float the_volume_speech = DEFAULT_SPEECH_VOLUME;
        public static GridManager gridManager = new GridManager();
        public static float timeFactor = 1;
        public static CutScene cutScene = new CutScene();
        public static bool debugMode = true;
        public static List<DisplayMode> SupportedDisplayModes = null;
        public static SpaceshipFactory shipFactory = new SpaceshipFactory();

        /// <summary>
        /// Starts unresolved; the enum below lists the possible outcomes.
        /// </summary>
        public static MissionState missionState = MissionState._Unresolved;
        public enum MissionState {
            _Unresolved,
            _Success,
            _Failure,
        }

        // Particle System:
        public static Dictionary<string, ParticleSystem> particleSystems = new Dictionary<string, ParticleSystem>();
        public static Random rand = new Random();

        /// <summary>
        /// Debug menu range of -2000 to 2000 in steps of 1.
        /// </summary>
        [DebugMenuItemInteger("Box.X", Min = -2000, Max = 2000, Step = 1)]
        public static int box_x = 0;
        [DebugMenuItemInteger("Box.Y", Min = -2000, Max = 2000, Step = 1)]
        public static int box_y = 0;
        /// <summary>
        /// Debug menu range of 0 to 10 in steps of 0.001.
        /// </summary>
        [DebugMenuItemFloat("Box.Scale", Min = 0, Max = 10f, Step = 0.001f)]
        public static float box_scale = 1.0f;
        public static float cameraAngle;

        /// <summary>
        /// Caches an effect's parameters and its first pass so that name lookups happen once at
        /// construction, not on every draw.
        /// </summary>
        public class BillboardEffect {
            public Effect effect;
            public EffectParameter age_param;
            public EffectParameter worldViewProj_param;
            public EffectParameter baseTexture_param;
            public EffectPass first_pass;

            public BillboardEffect(Effect e) {
                effect = e;
                age_param = effect.Parameters["age"];
                worldViewProj_param = effect.Parameters["worldViewProj"];
                baseTexture_param = effect.Parameters["baseTexture"];
                // Always pass 0 of technique 0; other techniques and passes are not cached.
                first_pass = effect.Techniques[0].Passes[0];
            }
        }
        public static SpaceShip curDialogSpeaker;
    }
}
