/*
 * Builds a solar-system body from a PLANETS value. The constructor picks a model, loads per-body
 * textures and a bumpiness factor, and sizes a collision sphere and view range from the Y scale.
 * Each update advances curRotation and the cloud angles by elapsed milliseconds times the spin
 * values, converted from degrees. draw chooses between a shader path on
 * globals.effects["planetEffect"], lit from CalculateLightDirection, and a BasicEffect path on the
 * model's own effects; both paths read the bone matrices that OnModelChanged caches in transforms.
 * drawRings is a separate call that renders a textured quad for Saturn only, changing shared
 * device state and then resetting blend and depth.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Velronor.GUI.DebugMenu;

namespace SpaceGame
{
    // Planet game objects.
    public class Planet : GameObject
    {       
        /// <summary>
        /// Chosen once in the constructor and read again in draw (the clouds technique for Earth),
        /// in drawRings (Saturn only) and when setting the view-range radius.
        /// </summary>
        public PLANETS type;
        /// <summary>
        /// Accumulated Y angle in radians, started from pRotation.Y. The shader path rotates the
        /// world matrix by it and also feeds it to the Timer parameter.
        /// </summary>
        public float curRotation;
       
        /// <summary>
        /// Bump strength passed to the shader's Bumpy parameter. The constructor overwrites it for
        /// every listed type, so 0.5 remains only for a PLANETS value the switch does not handle.
        /// </summary>
        private float bumpyness = 0.5f;

        /// <summary>
        /// update passes each component through MathHelper.ToRadians and multiplies by elapsed
        /// milliseconds, so the values act as degrees per millisecond. For example, Y = 0.01 over a
        /// 16 ms frame adds 0.16 degrees, about 0.0028 radians.
        /// </summary>
        public Vector3 Spin { get { return spin; } set { spin = value; } }
        private Vector3 spin = Vector3.Zero;

        /// <summary>
        /// Cloud spin relative to the surface. update combines it with Spin before converting to
        /// radians: Spin is added on X and Z and Spin.Y is subtracted on Y.
        /// </summary>
        public Vector3 CloudSpin { get { return cloudSpin; } set { cloudSpin = value; } }
        private Vector3 cloudSpin = Vector3.Zero;
        /// <summary>
        /// Starts as the full pRotation vector and is advanced on each update.
        /// </summary>
        public Vector3 CloudsRotation { get { return cloudsRotation; } set { cloudsRotation = value; } }
        private Vector3 cloudsRotation = Vector3.Zero;

        // bool indicating wethet we use UseSunPositionForLight or wether we use the Globals GlobalLightDirection
        private bool my_use_global_light = true;

        // Values required for sun position
        private Vector3 my_sun_position = Vector3.Zero;

        /// <summary>
        /// Filled per type in the constructor. A field guarded by a globals.debug_show flag stays
        /// null when that flag was false at construction; cloudsTexture is loaded only for Earth
        /// and ringTexture only for Saturn.
        /// </summary>
        private Texture2D   planetDiffuseTexture,
                            planetSpecularTexture,
                            planetNormalTexture,
                            planetEmissiveTexture,
                            planetAtmosTexture,
                            cloudsEastDiffuseTexture,
                            cloudsWestDiffuseTexture,
                            cloudsNormalTexture,
            cloudsTexture,
                            ringTexture;

        /// <summary>
        /// Absolute bone matrices of the current Model, rebuilt in OnModelChanged. Both draw paths
        /// index it by a mesh's parent bone, so it must belong to the Model being drawn.
        /// </summary>
        private Matrix[] transforms;

        /// <summary>
        /// Static, so one value tuned from the debug menu applies to every Saturn instance.
        /// drawRings multiplies it by Scale.X to get the ring quad size.
        /// </summary>
        [DebugMenuItemFloat("Rendering.Planet Ring Scale", Min = 0.0f, Max = float.MaxValue, Step = 250.0f)]
        public static float SaturnRingScale = 329000.0f;

        /// <summary>
        /// Static tuning value shared by all planets, adjustable from the debug menu between -0.1
        /// and 0.1 in 0.0001 steps.
        /// </summary>
        [DebugMenuItemFloat("Rendering.Planet Depth Bias", Min = -0.1f, Max = 0.1f, Step = 0.0001f)]
        public static float PlanetDepthBias = -0.01f;

        /// <summary>
        /// Same range as PlanetDepthBias but with a coarser 0.001 step.
        /// </summary>
        [DebugMenuItemFloat("Rendering.Planet Slope Depth Bias", Min = -0.1f, Max = 0.1f, Step = 0.001f)]
        public static float PlanetSlopeDepthBias = 0f;

        // create planet object
        // PARAMETERS: name, PLANETS type, position, rotation, scale, spin, CloudSpin
        // spin (not every planet has a spin, so to make one, change this values (in radians per ms))
        public Planet(string pName, PLANETS pType, Vector3 pPosition, Vector3 pRotation, Vector3 pScale, Vector3 pSpin, Vector3 pCloudSpin)
        {
            Name = pName;
            Position = pPosition;
            // Every body starts with the shared "Planet" model. The Mars_Deimos, Mars_Phobos and
            // Saturn_Hyperion cases below replace it with a model of their own.
            Model = globals.models["Planet"];
            // Only the Y part of pRotation seeds the spin angle; the full vector seeds the cloud
            // angles on the next line.
            curRotation = pRotation.Y;
            CloudsRotation = pRotation;
            Spin = pSpin;
            CloudSpin = pCloudSpin;
            Scale = pScale;
            // Bounding radius is the Y scale times 650, and X and Z scale are ignored. For
            // example, pScale.Y = 2 gives 1300, which is also the collision sphere radius and, for
            // non-Saturn bodies, the view radius.
            BS_Radius = pScale.Y * 650;
            type = pType;

            // load new textures
            switch (type)
            {
                // Each case loads a diffuse map and a normal map by path, takes the shared Blank_
                // textures from globals.textures for specular, emissive and clouds, and sets
                // bumpyness. There is no default case, so an unlisted type leaves every texture
                // null and bumpyness at 0.5.
                case PLANETS.Mercury:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\mercury");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\mercury_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    // Every case loads this same Earth_Atmos asset as its atmosphere texture.
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    // Values set in this switch range from 0.1 (Earth_Moon) to 1.0 (most moons and
                    // Saturn); the value reaches only the shader path, through the Bumpy
                    // parameter.
                    bumpyness = 0.25f;
                    break;
                case PLANETS.Venus:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\venus");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\venus_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 0.2f;
                    break;
                // Earth is the only case that loads its own specular, emissive and cloud textures.
                // It leaves the east/west and cloud-normal fields null and fills cloudsTexture,
                // which draw reads only for Earth.
                case PLANETS.Earth:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Erde");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\EarthSpec");
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Erde_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\EarthEmissive");
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    cloudsTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Clouds");
                    bumpyness = 0.35f;
                    break;
                case PLANETS.Earth_Moon:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Erde_Mond");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Erde_Mond_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 0.1f;
                    break;
                case PLANETS.Mars:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Mars");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Mars_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 0.25f;
                    break;
                case PLANETS.Mars_Deimos:
                    // Loads a mesh of its own instead of the shared sphere model. Bone matrices
                    // are cached per model, so transforms must be rebuilt for this model before
                    // draw indexes it.
                    Model = globals.content.Load<Model>(@"Content\Models\Mars_Deimos");
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Mars_Deimos");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Mars_Deimos_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 1.0f;
                    break;
                case PLANETS.Mars_Phobos:
                    // Same own-model pattern as Mars_Deimos.
                    Model = globals.content.Load<Model>(@"Content\Models\Mars_Phobos");
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Mars_Phobos");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Mars_Phobos_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 1.0f;
                    break;
                case PLANETS.Jupiter:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\jupiter");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\jupiter_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 0.25f;
                    break;
                case PLANETS.Jupiter_Callisto:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_callisto");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_callisto_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 1.0f;
                    break;
                case PLANETS.Jupiter_Europa:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_europa");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_europa_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 1.0f;
                    break;
                case PLANETS.Jupiter_Ganymede:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_ganymede");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_ganymede_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 1.0f;
                    break;
                case PLANETS.Jupiter_Io:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_io");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\jupiter_io_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 0.3f;
                    break;
                case PLANETS.Saturn:
                    // Saturn alone loads ringTexture, which drawRings binds to the billboard
                    // effect.
                    ringTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Saturn_Ring");
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Saturn");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Saturn_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 1.0f;
                    break;
                case PLANETS.Saturn_Rhea:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Rhea");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Rhea_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 1.0f;
                    break;
                case PLANETS.Saturn_Tehys:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Tehys");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Tehys_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 1.0f;
                    break;
                case PLANETS.Saturn_Hyperion:
                    // Same own-model pattern as Mars_Deimos.
                    Model = globals.content.Load<Model>(@"Content\Models\saturn_hyperion");
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Hyperion");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Hyperion_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 1.0f;
                    break;
                case PLANETS.Saturn_Mimas:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Mimas");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Mimas_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 1.0f;
                    break;
                case PLANETS.Saturn_Phoebe:
                    planetDiffuseTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Phoebe");
                    if (globals.debug_showSpecular)
                        planetSpecularTexture = globals.textures["Blank_Specular"];
                    if (globals.debug_showNormal)
                        planetNormalTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Moons\Saturn_Phoebe_nm");
                    if (globals.debug_showEmissive)
                        planetEmissiveTexture = globals.textures["Blank_Emissive"];
                    planetAtmosTexture = globals.content.Load<Texture2D>(@"Content\Models\Textures\Planets\Earth_Atmos");
                    if (globals.debug_showClouds)
                        cloudsEastDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showClouds)
                        cloudsWestDiffuseTexture = globals.textures["Blank_Clouds"];
                    if (globals.debug_showCloudsNormal)
                        cloudsNormalTexture = globals.textures["Blank_Normal"];
                    bumpyness = 1.0f;
                    break;
            }

            // add sphere for collision
            AddCollisionSphere(new Vector3((float)0.0, (float)0.0, (float)0.0), BS_Radius);

            // set range (specially for sun raytracing)
            viewRange.Center = Position;
            // Saturn's view sphere is 160 times its bounding radius, so a radius of 1300 becomes
            // 208000 and the region reaches well past the body. Every other type uses the bounding
            // radius itself.
            if (type == PLANETS.Saturn)
                viewRange.Radius = BS_Radius * 160;
            else
                viewRange.Radius = BS_Radius;
        }

        /// <summary>
        /// Rebuilds transforms from the new Model's bones, sized to its bone count, before passing
        /// on to the base handler. This keeps the bone indices used in draw within range after a
        /// model swap.
        /// </summary>
        override protected void OnModelChanged()
        {
            transforms = new Matrix[Model.Bones.Count];
            Model.CopyAbsoluteBoneTransformsTo(transforms);

            base.OnModelChanged();
        }

        /// <summary>
        /// Advances the rotation angles by elapsed milliseconds before the base update runs; at
        /// zero elapsed time the angles do not change.
        /// </summary>
        protected override void update(GameTime gameTime)
        {
            // update clouds
            curRotation += (float)gameTime.ElapsedGameTime.TotalMilliseconds * MathHelper.ToRadians(spin.Y);
            // On X and Z, cloud spin and surface spin are added, so the clouds turn with the body
            // plus their own drift. Each term is converted from degrees to radians and scaled by
            // elapsed milliseconds.
            CloudsRotation = new Vector3(CloudsRotation.X + (float)gameTime.ElapsedGameTime.TotalMilliseconds * MathHelper.ToRadians(CloudSpin.X + spin.X), CloudsRotation.Y + (float)gameTime.ElapsedGameTime.TotalMilliseconds * MathHelper.ToRadians(CloudSpin.Y - spin.Y), CloudsRotation.Z + (float)gameTime.ElapsedGameTime.TotalMilliseconds * MathHelper.ToRadians(CloudSpin.Z + spin.Z));
            cloudsRotation.Y = curRotation;
            base.update(gameTime);
        }

        /// <summary>
        /// If set to true, the position of the sun set through OverrideSunPosition is used for lighting,
        /// else the global sun position is used.
        /// </summary>
        public bool UseSunPositionForLight
        {
            // Stored inverted: the field records whether the global direction is used, so true
            // here means the per-planet sun position. The field defaults to true, which makes this
            // property false by default.
            get { return my_use_global_light == false; }
            set { my_use_global_light = !value; }
        }

        /// <summary>
        /// Override the position of the "sun" used for lighting.
        /// Only used, if my_use_global_light is false
        /// </summary>
        public Vector3 OverrideSunPosition
        {
            // Read by CalculateLightDirection only while UseSunPositionForLight is true; setting
            // this position alone changes nothing.
            get { return my_sun_position; }
            set { my_sun_position = value; }
        }

        // Calculate Light Direction for Renderers, this one replaces the hard-coded Globals.LightDirection
        private Vector3 CalculateLightDirection()
        {
            // With the global flag set, every planet shares globals.lightDirection regardless of
            // where it sits.
            if (my_use_global_light)
                return globals.lightDirection;

            // Unit vector from the planet toward the sun position. For example, a sun at the
            // origin and a planet at (100,0,0) give (-1,0,0). The sun position must differ from
            // Position, because a zero vector cannot be normalised.
            return Vector3.Normalize(my_sun_position - Position);
        }

        // draw planet
        public override void draw()
        {
            // Inactive planets draw nothing. The light direction is computed once per call and
            // shared by all meshes.
            if (isActive)
            {
                // calculate direction of the light. 
                Vector3 lightDirection = CalculateLightDirection();

                foreach (ModelMesh mesh in Model.Meshes)
                {
                    // New HQ Rendering
                    if (globals.useHQ_PlanetRendering)
                    {
                        // Order is bone, scale, Y spin, then translation, so the body is scaled
                        // and spun about its own centre before it is placed. The X and Z parts of
                        // rotation are not applied on this path.
                        Matrix WorldMatrix = transforms[Model.Meshes[0].ParentBone.Index] * Matrix.CreateScale(Scale) * Matrix.CreateRotationY(curRotation) * Matrix.CreateTranslation(Position);

                        // Calculate the inverse transpose of the world matrix
                        Matrix WorldITMatrix = WorldMatrix;
                        // Inverting and then transposing keeps normals perpendicular to surfaces
                        // under non-uniform Scale. With uniform scale and rotation only, the
                        // result matches the world matrix up to a scale factor.
                        WorldITMatrix = Matrix.Invert(WorldITMatrix);
                        WorldITMatrix = Matrix.Transpose(WorldITMatrix);

                        // Calculate the inverse of the view matrix
                        Matrix ViewIMatrix = globals.view;
                        // Inverting the view matrix gives the camera's world transform, which
                        // holds the eye position in its translation.
                        ViewIMatrix = Matrix.Invert(ViewIMatrix);                   

                        // Set parameters for shader
                        Effect normalEffect = globals.effects["planetEffect"];
                        normalEffect.Parameters["WorldXf"].SetValue(WorldMatrix);
                        // Row-vector order: world, then view, then projection.
                        normalEffect.Parameters["WvpXf"].SetValue(WorldMatrix * globals.view * globals.proj);
                        normalEffect.Parameters["WorldITXf"].SetValue(WorldITMatrix);
                        normalEffect.Parameters["ViewIXf"].SetValue(ViewIMatrix);

                        // The day, night, normal and gloss slots take the constructor's textures;
                        // any texture left null by a debug flag is passed as null.
                        normalEffect.Parameters["DayTexture"].SetValue(planetDiffuseTexture);
                        normalEffect.Parameters["NightTexture"].SetValue(planetEmissiveTexture);
                        normalEffect.Parameters["NormalTexture"].SetValue(planetNormalTexture);
                        normalEffect.Parameters["GlossTexture"].SetValue(planetSpecularTexture);

                        // Lamp0Dir receives the toward-sun vector from CalculateLightDirection, or
                        // the global direction.
                        normalEffect.Parameters["Lamp0Dir"].SetValue(lightDirection);
                        // Timer comes from the accumulated spin angle, not from game time, so a
                        // body with zero Spin.Y gets a constant value.
                        normalEffect.Parameters["Timer"].SetValue(curRotation * 0.1f);
                        normalEffect.Parameters["Lamp0Color"].SetValue(globals.LightColor);
                        normalEffect.Parameters["AmbiColor"].SetValue(globals.AmbientLightColorPlanet);

                        normalEffect.Parameters["Bumpy"].SetValue(bumpyness);

                        // for planets w/ clouds
                        if (type == PLANETS.Earth)
                        {
                            // Earth only: the cloud texture goes with the MainWithClouds
                            // technique. Every other type uses Main and never sets CloudsTexture.
                            normalEffect.Parameters["CloudsTexture"].SetValue(cloudsTexture);
                            Functions.DrawMesh(Model, normalEffect, "MainWithClouds");                            
                        }

                        else // without clouds..
                        {
                            Functions.DrawMesh(Model, normalEffect, "Main");                
                        }
                    }

                    // old low quality rendering
                    else
                    {             
                        // The low-quality path sets lighting and matrices on each BasicEffect of
                        // this mesh; effects of any other type are left unchanged.
                        foreach (Effect effect in mesh.Effects)
                        {
                            BasicEffect be = effect as BasicEffect;

                            if (be != null)
                            {
                                // EnableDefaultLighting turns on three lights. The following lines
                                // override light 0 and switch lights 1 and 2 off, so only the
                                // planet's own light remains.
                                if (DefaultLighting)
                                    be.EnableDefaultLighting();
                                be.DirectionalLight0.Enabled = true;
                                be.DirectionalLight0.Direction = lightDirection;
                                be.DirectionalLight0.DiffuseColor = globals.LightColor;
                                be.DirectionalLight0.SpecularColor = globals.LightColor;
                                be.DirectionalLight1.Enabled = false;
                                be.DirectionalLight2.Enabled = false;
                                // A zero specular colour removes highlights, even though light 0
                                // has a specular colour set.
                                be.SpecularColor = new Vector3(0.0f, 0.0f, 0.0f);
                                // Uses globals.AmbientLightColor rather than the planet-specific
                                // ambient colour that the shader path uses.
                                be.AmbientLightColor = globals.AmbientLightColor;

                                // This path uses the base rotation vector on all three axes
                                // instead of curRotation, and each mesh's own parent bone.
                                be.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(Scale) * Matrix.CreateRotationX(rotation.X) * Matrix.CreateRotationY(rotation.Y) * Matrix.CreateRotationZ(rotation.Z) * Matrix.CreateTranslation(Position);
                                be.View = globals.view;
                                be.Projection = globals.proj;
                            }
                        }

                        // Draws this mesh with the effects configured above.
                        mesh.Draw();
                    }
                }
            }
        }

        public override RenderPriority RenderPriority
        {
            // Places planets in the renderer's Planet priority group.
            get { return RenderPriority.Planet; }
        }

        // rings for saturn
        internal void drawRings()
        {
            // For any other type the call does nothing and device state is left untouched.
            if (type == PLANETS.Saturn)
            {                
                // Uses non-premultiplied blending for the ring texture's alpha. The depth state
                // tests depth but does not write it, so the ring is hidden behind nearer geometry
                // without hiding what is drawn after it. No culling lets both faces of the quad
                // show.
                globals.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                globals.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                globals.graphics.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                globals.effects["billboardEffect"].Parameters["baseTexture"].SetValue(ringTexture);

                //Rotation matrix
                Matrix rotMatrix = Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(0, rotation.X - MathHelper.ToRadians(90), 0));

                // Totel world matrix
                Matrix World = rotMatrix * Matrix.CreateTranslation(Position);

                // The effect receives the transpose of the world-view-projection product, not the
                // product itself.
                globals.effects["billboardEffect"].Parameters["worldViewProj"].SetValueTranspose(World * globals.view * globals.proj);
                // Sets the effect's age parameter to the integer 1.
                globals.effects["billboardEffect"].Parameters["age"].SetValue((int)(1));

                // The pass is applied before the quad is rendered so the parameters set above take
                // effect.
                globals.effects["billboardEffect"].Techniques[0].Passes[0].Apply();
                // Quad centred at the local origin, sized SaturnRingScale times Scale.X; for
                // example, Scale.X = 0.5 gives 164500.
                globals.quadRenderer.Render(Vector3.Zero, new Vector2(SaturnRingScale * Scale.X));
                

                // Blend and depth state go back to opaque and default so that later draws are not
                // blended or depth-read.
                globals.graphics.GraphicsDevice.BlendState = BlendState.Opaque;
                globals.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            }            
        }
    }
}
