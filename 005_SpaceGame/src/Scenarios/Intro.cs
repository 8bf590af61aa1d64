/*
 * Plays the scripted opening cutscene and then hands control to the mission selection screen. load
 * builds the objects that last for the whole scenario: the player's ship, debris and fire props
 * placed from map markers, the collision grid and the counter settings. begin resets every per-run
 * field, finds the planets named Europa and Earth, and turns off collision for the map's
 * asteroids. update runs once per frame and executes exactly one case of a step machine keyed on
 * curStep; each case moves the camera, spawns or removes ships, and advances when a timer, the
 * remaining subtitle time, a finished fade or a distance check allows it. Most scene changes call
 * FadeOut in one step and let the next step wait until isFadingOut is false, so ships and camera
 * are swapped while the screen is dark. The helpers createFires, createExplosions and
 * addLaunchShip share cooldown fields, marker data and lists with update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using SpaceGame;
using SolarStruggle;

namespace SpaceGame.Scenarios
{
    /// <summary>
    /// Each shot of the cutscene is one case of the curStep switch in update. The fields below hold
    /// ships and props that later cases reach back to, so a case may only use a field that begin or
    /// an earlier case has already filled.
    /// </summary>
    class Intro : Scenario
    {
        /// <summary>
        /// Created in load and read again from the first player's entry in begin. It stays inactive
        /// through the cutscene until step 30 activates it and places it at the PlayerShip marker.
        /// </summary>
        SpaceShip playerShip;
        List<SpaceShip> earthShips;
        List<SpaceShip> marsShips;
        /// <summary>
        /// Filled once at step 8 from the BS_Interceptor ship entries; begin resets it to null
        /// rather than to an empty list.
        /// </summary>
        List<SpaceShip> BS_Interceptors;
        /// <summary>
        /// Map asteroids whose model name contains "asteroid". begin turns off their collision, and
        /// steps 25 to 30 shift each one by -3 on X on every update.
        /// </summary>
        List<Asteroid> asteroids;

        /// <summary>
        /// Exists only from step 0 to step 5. It is turned by 0.1 degree per update in steps 2 to 5
        /// and removed when the step 5 fade has finished.
        /// </summary>
        SpaceShip satellite;
        /// <summary>
        /// Launch ships in spawn order. addLaunchShip indexes this list with curLaunchShip, so both
        /// must stay in step.
        /// </summary>
        List<SpaceShip> launchShips;
        /// <summary>
        /// Serves as the index of the next LaunchShip marker pair and as the count of launch ships
        /// already spawned. begin resets it to 0, and steps 3 and 4 stop spawning once it reaches
        /// 8.
        /// </summary>
        int curLaunchShip = 0;

        /// <summary>
        /// The named Mission 01 ships are all created in one frame at step 24 and all removed at
        /// the end of step 30. begin nulls them so that a replay starts without references to ships
        /// from an earlier run.
        /// </summary>
        SpaceShip bigTransporter;
        SpaceShip attacker;
        SpaceShip attacker2;
        SpaceShip attacker3;
        SpaceShip attacker4;
        SpaceShip attacker5;
        SpaceShip konvoi1;
        SpaceShip konvoi2;
        SpaceShip konvoi3;
        List<SpaceShip> venusTransporter;
        /// <summary>
        /// Step 19 indexes this list at 0 and 1, so the VenusShip entries of the map must yield at
        /// least two ships.
        /// </summary>
        List<SpaceShip> venusShips;
        List<SpaceShip> saturnShips;
        /// <summary>
        /// Milliseconds until createExplosions fires again. It is only decremented inside that
        /// method, so it does not count down while the method is not being called.
        /// </summary>
        float explosionCoolDown = 0;
        /// <summary>
        /// Milliseconds until createFires emits again. It is decremented at the top of every
        /// update, whatever step is running.
        /// </summary>
        float fireCoolDown = 0;
        /// <summary>
        /// Debris props from load that serve as random explosion spots. createExplosions needs this
        /// list to be non-empty, because Random.Next(0) returns 0 and indexing an empty list
        /// throws.
        /// </summary>
        List<Asteroid> explosionPoints;

        /// <summary>
        /// Spawned at step 32. It flies to the player's marker and later leads the escape, and the
        /// camera follows it in step 33 and in steps 38 and 39.
        /// </summary>
        SpaceShip stan;

        List<Asteroid> debris;

        /// <summary>
        /// Both planets are looked up by name in begin. europa stays inactive from begin until step
        /// 24 and is pushed along X from step 25 on; earth is a camera look-at target in steps 1 to
        /// 5 and a flight target in step 8.
        /// </summary>
        Planet europa;
        Planet earth;

        /// <summary>
        /// Sets only the data shown for the scenario on the map screen; ships and props are created
        /// later, in load.
        /// </summary>
        public Intro()
        {
            title = "Intro";
            description = Functions.getString("intro_briefing");
            // Scales the fixed point (600, 400) by resizeFactor and rounds each axis, so a factor
            // of 1.5 gives (900, 600) and a factor of 0.75 gives (450, 300).
            mapPosition = new Vector2(((int)Math.Round(600 * globals.resizeFactor)), ((int)Math.Round(400 * globals.resizeFactor)));
            mapFile = "Content\\Maps\\intro";
        }

        /// <summary>
        /// Builds the parts of the scenario that live across runs. begin then resets the per-run
        /// state on top of what is built here.
        /// </summary>
        public override void load()
        {
            base.load();

            // create player ship
            playerShip = globals.shipFactory.CreateSpaceship(ShipType.SmallTransporter, map.GetMarkerByID("PlayerShip").mTranslation, 1);
            // The engine status is set and prepareShip is called only after assignShip, so
            // prepareShip works on the ship as it is finally configured.
            assignShip(playerShip);
            playerShip.engine.status = 0;
            playerShip.prepareShip();
            globals.players[0].availableSpaceShips.Add(ShipType.SmallTransporter);

            debris = new List<Asteroid>();
            explosionPoints = new List<Asteroid>();

            // create asteroids
            foreach (MapSerializing.Data.Marker m in map.Markers)
            {
                if (m.objectID.Equals("Debris"))
                {
                    // Each axis gets a random start angle from Random.Next(359), which is 0 to 358
                    // degrees, and a spin of Next(3) times 0.3 degrees, which is 0, 0.3 or 0.6
                    // degrees; for example, a roll of 2 gives 0.6 degrees, about 0.0105 radians.
                    Asteroid a = new Asteroid("debris2", m.mTranslation,
                        new Vector3(MathHelper.ToRadians((float)(globals.rand.Next(359))), MathHelper.ToRadians((float)(globals.rand.Next(359))), MathHelper.ToRadians((float)(globals.rand.Next(359)))),
                        new Vector3(MathHelper.ToRadians(globals.rand.Next(3) * 0.3f), MathHelper.ToRadians(globals.rand.Next(3) * 0.3f), MathHelper.ToRadians(globals.rand.Next(3) * 0.3f)),
                        0, 0.1f);
                    globals.objects.InsertObject(a);
                    // Only the Debris, DebrisBig1 and DebrisBig2 props are added to
                    // explosionPoints; the fire props are only decorated with particle fire later,
                    // by createFires.
                    explosionPoints.Add(a);
                }
                if (m.objectID.Equals("FireSmall"))
                {
                    Asteroid a = new Asteroid("debris2", m.mTranslation,
                        new Vector3(MathHelper.ToRadians((float)(globals.rand.Next(359))), MathHelper.ToRadians((float)(globals.rand.Next(359))), MathHelper.ToRadians((float)(globals.rand.Next(359)))),
                        new Vector3(MathHelper.ToRadians(globals.rand.Next(3) * 0.3f), MathHelper.ToRadians(globals.rand.Next(3) * 0.3f), MathHelper.ToRadians(globals.rand.Next(3) * 0.3f)),
                        0, 0.1f);
                    globals.objects.InsertObject(a);
                }
                if (m.objectID.Contains("DebrisBig1"))
                {
                    // Big debris uses fixed angles and no spin, so it looks the same on every run.
                    // The two pieces differ only in orientation and in scale, 0.8 against 0.6.
                    Asteroid a = new Asteroid("debris1", m.mTranslation, new Vector3(MathHelper.ToRadians(75), MathHelper.ToRadians(25), MathHelper.ToRadians(0)), Vector3.Zero, 0, 0.8f);
                    globals.objects.InsertObject(a);
                    explosionPoints.Add(a);
                }
                if (m.objectID.Contains("DebrisBig2"))
                {
                    Asteroid a = new Asteroid("debris1", m.mTranslation, new Vector3(MathHelper.ToRadians(25), MathHelper.ToRadians(105), MathHelper.ToRadians(0)), Vector3.Zero, 0, 0.6f);
                    globals.objects.InsertObject(a);
                    explosionPoints.Add(a);
                }
                if (m.objectID.Contains("FireMedium1"))
                {
                    // The three FireMedium props share the model and the 0.15 scale and differ
                    // only in their fixed orientation. Their markers also serve as explosion spots
                    // in steps 34 to 36.
                    Asteroid a = new Asteroid("debris2", m.mTranslation, new Vector3(MathHelper.ToRadians(45), MathHelper.ToRadians(-105), MathHelper.ToRadians(0)), Vector3.Zero, 0, 0.15f);
                    globals.objects.InsertObject(a);
                }
                if (m.objectID.Contains("FireMedium2"))
                {
                    Asteroid a = new Asteroid("debris2", m.mTranslation, new Vector3(MathHelper.ToRadians(285), MathHelper.ToRadians(55), MathHelper.ToRadians(0)), Vector3.Zero, 0, 0.15f);
                    globals.objects.InsertObject(a);
                }
                if (m.objectID.Contains("FireMedium3"))
                {
                    Asteroid a = new Asteroid("debris2", m.mTranslation, new Vector3(MathHelper.ToRadians(165), MathHelper.ToRadians(-185), MathHelper.ToRadians(0)), Vector3.Zero, 0, 0.15f);
                    globals.objects.InsertObject(a);
                }
            }

            // setup levelSize
            levelSize = 50000;

            // setup collisionManager
            globals.collisionManager.CreateGrid(levelSize);

            // The counter is configured here but left inactive: 10.0 count speed, Titillium36
            // font, placed at the top left corner of the title-safe area.
            globals.counter.isActive = false;
            globals.counter.countSpeed = 10.0f;
            globals.counter.font = globals.Titillium36;
            globals.counter.position = new Vector2(globals.TitleSafe.Left, globals.TitleSafe.Top);
        }
        /// <summary>
        /// Resets every field that a run of the cutscene changes, so the intro can start again
        /// after load without leftover ships or step state. The map must contain a planet named
        /// Europa, because europa is dereferenced right after the lookup loop.
        /// </summary>
        public override void begin()
        {
            // Reads the ship back from the first player instead of relying on the field set in
            // load, and the rest of the run uses this reference.
            playerShip = globals.players[0].ship;

            playerShip.isActive = false;
            // The player's ship stays inactive for the whole cutscene until step 30. The 1.5 speed
            // cap applies to its scripted flight to the Escape marker at step 37.
            playerShip.engine.MaxVel = 1.5f;

            satellite = null;
            bigTransporter = null;
            konvoi1 = null;
            konvoi2 = null;
            konvoi3 = null;
            BS_Interceptors = null;
            venusTransporter = new List<SpaceShip>();
            asteroids = new List<Asteroid>();
            launchShips = new List<SpaceShip>();
            earthShips = new List<SpaceShip>();
            marsShips = new List<SpaceShip>();
            venusShips = new List<SpaceShip>();
            saturnShips = new List<SpaceShip>();
            attacker = null;
            attacker2 = null;
            attacker3 = null;
            attacker4 = null;
            attacker5 = null;
            curLaunchShip = 0;

            // If several planets share a name, the last one in the list wins.
            foreach (Planet p in globals.objects.Planets)
                if (p.Name.Equals("Europa"))
                    europa = p;
                else if (p.Name.Equals("Earth"))
                    earth = p;

            foreach (Asteroid a in globals.objects.Asteroids)
                if (a.my_model_name.Contains("asteroid"))
                {
                    // Collision is disabled because steps 25 to 30 move these asteroids by setting
                    // Position directly, every update.
                    a.Collidable.CollisionCategory = SolarStruggle.col.eCollisionCategory.None;
                    asteroids.Add(a);
                }

            // Kept hidden through the opening shots; step 24 makes it active again for the Mission
            // 01 scenes.
            europa.isActive = false;

            globals.curMusic.SetVariable("Mood", 1);

            // base.begin runs last, after all fields of this class have been set.
            base.begin();
        }
        /// <summary>
        /// Runs one frame. fireCoolDown is ticked first, then exactly one case runs, then
        /// base.update. Most cases repeat their camera moves every frame, because moveCamera and
        /// moveCameraTarget are called with the same goal for as long as the step lasts.
        /// </summary>
        public override void update()
        {
            // Counted down in milliseconds, and createFires resets it to 50, so fires are emitted
            // at most about every 50 ms. For example, at 16 ms per frame, four frames take 50 down
            // to -14 and the next call emits.
            if (fireCoolDown > 0)
                fireCoolDown -= (float)globals.gameTime.ElapsedGameTime.TotalMilliseconds;

            switch (curStep)
            {
                #region Intro

                // Jumps straight to step 40. That step waits for this fade to end and then
                // finishes the intro as if the whole cutscene had played.
                case -1:
                    // fade out
                    globals.cutScene.FadeOut();
                    curStep = 40;
                    break;
                // Runs for a single frame: it sets up the satellite, places the camera and sets a
                // 2000 ms timer before step 1 starts the camera sweep.
                case 0:
                    globals.cutScene.start(false, false, true);
                    globals.cutScene.showBars = false;

                    satellite = globals.shipFactory.CreateSpaceship(ShipType.Satellite, map.GetMarkerByID("SatelliteStart").mTranslation, 1);
                    // With collision off and the engine status at 0, the satellite is only moved
                    // by its move target and by the rotation changes made here and in steps 2 to
                    // 5.
                    satellite.Collidable.CollisionCategory = SolarStruggle.col.eCollisionCategory.None;
                    satellite.engine.status = 0;
                    satellite.aiBehaviour.setMoveToTarget(map.GetMarkerByID("SatelliteStop").mTranslation);
                    satellite.rotation.Z = MathHelper.ToRadians(33);
                    // Only the first effect of each mesh is changed. A BasicEffect is set through
                    // its property; any other effect must expose a parameter named
                    // AmbientLightColor, because the parameter indexer returns null for a missing
                    // name and the SetValue call would then throw.
                    foreach (ModelMesh mesh in satellite.Model.Meshes)
                        if (mesh.Effects[0] is BasicEffect)
                            ((BasicEffect)mesh.Effects[0]).AmbientLightColor = new Vector3(0.3f, 0.3f, 0.3f);
                        else
                        {
                            mesh.Effects[0].Parameters["AmbientLightColor"].SetValue(new Vector3(0.3f, 0.3f, 0.3f));
                        }

                    setCameraPosition(map.GetMarkerByID("CS1_CamPosStart").mTranslation);
                    setCameraTarget(map.GetMarkerByID("CS1_CamTarget").mTranslation);

                    timer = 2000;

                    curStep++;
                    break;
                case 1:
                    // The camera position glides toward a fixed marker while the look-at target
                    // drifts toward Earth.
                    moveCamera(map.GetMarkerByID("CS1_CamPosEnd").mTranslation, 0.2f, 10);
                    moveCameraTarget(earth.Position, 0.02f, 10);

                    // This waits on the 2000 ms set in step 0, so the first subtitle appears about
                    // two seconds into the shot.
                    if (timer <= 0)
                    {
                        setSubTitle("intro_subtitle01", 7000);
                        curStep++;
                    }
                    break;
                case 2:
                    moveCamera(map.GetMarkerByID("CS1_CamPosEnd").mTranslation, 0.2f, 10);
                    moveCameraTarget(earth.Position, 0.02f, 10);
                    satellite.rotation.Z += MathHelper.ToRadians(0.1f);

                    // From here on, subtitles are chained: each step waits until the 7000 ms of
                    // the current subtitle have run out and then starts the next one.
                    if (remainingSubtitleTime <= 0)
                    {
                        setSubTitle("intro_subtitle02", 7000);
                        curStep++;
                    }
                    break;
                case 3:
                    moveCamera(map.GetMarkerByID("CS1_CamPosEnd").mTranslation, 0.2f, 10);
                    moveCameraTarget(earth.Position, 0.02f, 10);
                    satellite.rotation.Z += MathHelper.ToRadians(0.1f);

                    // One launch ship is spawned every 1500 ms, up to 8 ships, across steps 3 and
                    // 4. The first one appears as soon as the step 2 timer has expired, and the
                    // eighth about 10.5 seconds later.
                    if (timer <= 0 && curLaunchShip < 8)
                    {
                        addLaunchShip();
                        timer = 1500;
                        curLaunchShip++;
                    }
                    // Ships are raised by hand on Y until they pass their destination's Y. Ships
                    // with a BS_Radius of 100 or more rise at 53 units per second and smaller ones
                    // at 113; at 16 ms per frame that is about 0.85 and 1.81 units. Scale grows by
                    // 0.03 per second whether or not the ship is still rising.
                    foreach (SpaceShip s in launchShips)
                    {
                        if (s.BS_Radius >= 100 && s.aiBehaviour.destination.Y > s.Position.Y)
                            s.Position += new Vector3(0, 53 * (float)globals.gameTime.ElapsedGameTime.TotalSeconds, 0);
                        else if (s.BS_Radius < 100 && s.aiBehaviour.destination.Y > s.Position.Y)
                            s.Position += new Vector3(0, 113 * (float)globals.gameTime.ElapsedGameTime.TotalSeconds, 0);

                        s.Scale += new Vector3(0.03f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
                    }
                    if (remainingSubtitleTime <= 0)
                    {
                        setSubTitle("intro_subtitle03", 7000);
                        curStep++;
                    }
                    break;
                case 4:
                    if (timer <= 0 && curLaunchShip < 8)
                    {
                        addLaunchShip();
                        timer = 1500;
                        curLaunchShip++;
                    }
                    foreach (SpaceShip s in launchShips)
                    {
                        // In steps 4 and 5 the first test no longer looks at BS_Radius, so every
                        // ship still below its destination rises at 26 units per second.
                        if (s.aiBehaviour.destination.Y > s.Position.Y)
                            s.Position += new Vector3(0, 26 * (float)globals.gameTime.ElapsedGameTime.TotalSeconds, 0);
                        else if (s.BS_Radius < 100 && s.aiBehaviour.destination.Y > s.Position.Y)
                            s.Position += new Vector3(0, 78 * (float)globals.gameTime.ElapsedGameTime.TotalSeconds, 0);

                        s.Scale += new Vector3(0.03f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
                    }
                    moveCamera(map.GetMarkerByID("CS1_CamPosEnd").mTranslation, 0.2f, 10);
                    moveCameraTarget(earth.Position, 0.02f, 10);
                    satellite.rotation.Z += MathHelper.ToRadians(0.1f);

                    if (remainingSubtitleTime <= 0)
                    {
                        // The fade starts when the third subtitle ends; step 5 keeps animating
                        // until the fade has finished.
                        globals.cutScene.FadeOut();
                        curStep++;
                    }
                    break;
                case 5:
                    // The ships keep climbing in step 5, but their scale no longer grows.
                    foreach (SpaceShip s in launchShips)
                    {
                        if (s.aiBehaviour.destination.Y > s.Position.Y)
                            s.Position += new Vector3(0, 26 * (float)globals.gameTime.ElapsedGameTime.TotalSeconds, 0);
                        else if (s.BS_Radius < 100 && s.aiBehaviour.destination.Y > s.Position.Y)
                            s.Position += new Vector3(0, 78 * (float)globals.gameTime.ElapsedGameTime.TotalSeconds, 0);
                    }
                    moveCamera(map.GetMarkerByID("CS1_CamPosEnd").mTranslation, 0.2f, 10);
                    moveCameraTarget(earth.Position, 0.02f, 10);
                    satellite.rotation.Z += MathHelper.ToRadians(0.1f);

                    // Once the screen is dark, the satellite and every launch ship that is still
                    // alive are removed, and the Earth ships are spawned for the next shot.
                    if (!globals.cutScene.isFadingOut)
                    {
                        satellite.remove();
                        foreach (SpaceShip s in launchShips)
                            if(s.isAlive)
                                s.remove();

                        earthShips = spawnShips(map.GetShipsByID("EarthShip"), 1);
                        foreach (SpaceShip s in earthShips)
                        {
                            s.Collidable.CollisionCategory = SolarStruggle.col.eCollisionCategory.None;
                            // Destroyers crawl at 0.2, while the other ships fly at 4.0 and turn
                            // at a fifth of their rotation speed; for example, 1.0 becomes 0.2.
                            if (s.shipType == ShipType.MilitaryDestroyer)
                                s.engine.MaxVel = 0.2f;
                            else
                            {
                                s.engine.MaxVel = 4.0f;
                                s.engine.RotationSpeed *= 0.2f;
                            }

                            // Every Earth ship is sent toward a far-off point derived from its own
                            // position with an offset of -500000 on Z.
                            s.aiBehaviour.setMoveToTarget(s.getDisplacedPosition(new Vector3(0, 0, -500000)));
                        }
                        // The camera starts 7000 units from Planets[0] on X, and step 6 eases it
                        // out to 11500.
                        setCameraPosition(map.Planets[0].mTranslation + new Vector3(7000, 0, 0));
                        setCameraTarget(map.Planets[0].mTranslation);

                        // This short 1000 ms delay lets the camera move before step 6 shows the
                        // next subtitle.
                        timer = 1000;

                        curStep++;
                    }
                    break;
                case 6:
                    moveCamera(map.Planets[0].mTranslation + new Vector3(11500, 0, 0), 0.06f, 10);

                    if (timer <= 0)
                    {
                        setSubTitle("intro_subtitle04", 7000);
                        curStep++;
                    }
                    break;
                case 7:
                    moveCamera(map.Planets[0].mTranslation + new Vector3(11500, 0, 0), 0.06f, 10);
                    // The look-at point is computed from the camera's current position every
                    // frame, so it stays offset by (-500, -200, 0) from the camera instead of
                    // resting on a fixed spot.
                    moveCameraTarget(globals.camera.position + new Vector3(-500, -200, 0), 0.3f, 10);

                    if (remainingSubtitleTime <= 0)
                    {
                        setSubTitle("intro_subtitle05", 11000);
                        curStep++;
                    }
                    break;
                case 8:
                    moveCamera(map.Planets[0].mTranslation + new Vector3(11500, 0, 0), 0.06f, 10);
                    moveCameraTarget(globals.camera.position + new Vector3(-500, -200, 0), 0.3f, 10);

                    // This is checked every frame once 6000 ms or less are left, about 5 seconds
                    // into the 11000 ms subtitle. From then on, every Earth ship other than a
                    // destroyer is retargeted each frame to a point 60000 units from Earth along
                    // -Z, until the step advances.
                    if (remainingSubtitleTime <= 6000)
                        foreach (SpaceShip s in earthShips)
                            if(s.shipType != ShipType.MilitaryDestroyer)
                                s.aiBehaviour.setMoveToTarget(earth.Position + new Vector3(0, 0, -60000));
                    // At 3000 ms left, the interceptors spawn. curStep is advanced in the same
                    // block, so the spawn happens only once.
                    if (remainingSubtitleTime <= 3000)
                    {
                        #region Intro BS_Interceptor
                        BS_Interceptors = spawnShips(map.GetShipsByID("BS_Interceptor"), 1);
                        // Only the first interceptor is moved to a fixed coordinate, keeping its
                        // rotation, so at least one BS_Interceptor ship entry must exist.
                        BS_Interceptors[0].setPosition(new Vector3(11380, -100, 6747), BS_Interceptors[0].rotation);
                        foreach (SpaceShip s in BS_Interceptors)
                        {
                            s.Collidable.CollisionCategory = SolarStruggle.col.eCollisionCategory.None;
                            s.engine.MaxVel = 4.0f;
                            s.aiBehaviour.setMoveToTarget(s.getDisplacedPosition(new Vector3(0, 0, -500000)));
                        }
                        #endregion
                        curStep++;
                    }
                    break;
                case 9:
                    moveCamera(map.Planets[0].mTranslation + new Vector3(11500, 0, 0), 0.06f, 10);
                    moveCameraTarget(globals.camera.position + new Vector3(-500, -200, 0), 0.3f, 10);

                    if (remainingSubtitleTime <= 0)
                    {
                        globals.cutScene.FadeOut();
                        curStep++;
                    }
                    break;
                case 10:
                    moveCamera(map.Planets[0].mTranslation + new Vector3(11500, 0, 0), 0.06f, 10);
                    moveCameraTarget(globals.camera.position + new Vector3(-500, -200, 0), 0.3f, 10);

                    if (!globals.cutScene.isFadingOut)
                    {
                        #region Intro Mars
                        // The Earth ships are removed only after the fade, so they stay on screen
                        // until it is dark.
                        foreach (SpaceShip s in earthShips)
                            if(s.isAlive)
                                s.remove();
                        marsShips = spawnShips(map.GetShipsByID("MarsShip"), 1);
                        foreach (SpaceShip s in marsShips)
                        {
                            s.Collidable.CollisionCategory = SolarStruggle.col.eCollisionCategory.None;
                            s.engine.MaxVel = 2.0f;
                            s.aiBehaviour.setMoveToTarget(s.getDisplacedPosition(new Vector3(0, 0, -500000)));
                        }
                        // The camera is placed at an offset from Planets[2] and then held: steps
                        // 11 to 13 ease it toward the same point.
                        setCameraPosition(map.Planets[2].mTranslation + new Vector3(7000, 0, -2000));
                        setCameraTarget(map.Planets[2].mTranslation);
                        timer = 2000;
                        #endregion
                        curStep++;
                    }
                    break;
                case 11:
                    moveCamera(map.Planets[2].mTranslation + new Vector3(7000, 0, -2000), 0.1f, 10);

                    if (timer <= 0)
                    {
                        setSubTitle("intro_subtitle06", 11000);
                        
                        curStep++;
                    }
                    break;
                case 12:
                    moveCamera(map.Planets[2].mTranslation + new Vector3(7000, 0, -2000), 0.1f, 10);

                    if (remainingSubtitleTime <= 0)
                    {
                        globals.cutScene.FadeOut();
                        curStep++;
                    }
                    break;
                case 13:
                    moveCamera(map.Planets[2].mTranslation + new Vector3(7000, 0, -2000), 0.1f, 10);

                    if (!globals.cutScene.isFadingOut)
                    {
                        #region Intro Venus
                        // The Mars ships are removed here, and this shot uses no ships, only a
                        // camera move around Planets[3].
                        foreach (SpaceShip s in marsShips)
                            if(s.isAlive)
                                s.remove();
                        setCameraPosition(map.Planets[3].mTranslation + new Vector3(12000, 0, 2000));
                        setCameraTarget(map.Planets[3].mTranslation);
                        timer = 2000;
                        #endregion
                        curStep++;
                    }
                    break;
                case 14:
                    // The camera starts at +12000 on X and then glides to (8000, 1000, -2000) from
                    // the planet in steps 14 to 17, giving a slow dolly.
                    moveCamera(map.Planets[3].mTranslation + new Vector3(8000, 1000, -2000), 0.1f, 10);

                    if (timer <= 0)
                    {
                        setSubTitle("intro_subtitle07", 7000);
                        curStep++;
                    }
                    break;
                case 15:
                    moveCamera(map.Planets[3].mTranslation + new Vector3(8000, 1000, -2000), 0.1f, 10);

                    if (remainingSubtitleTime <= 0)
                    {
                        setSubTitle("intro_subtitle08", 7000);
                        
                        curStep++;
                    }
                    break;
                case 16:
                    moveCamera(map.Planets[3].mTranslation + new Vector3(8000, 1000, -2000), 0.1f, 10);

                    if (remainingSubtitleTime <= 0)
                    {
                        globals.cutScene.FadeOut();
                        curStep++;
                    }
                    break;
                case 17:
                    moveCamera(map.Planets[3].mTranslation + new Vector3(8000, 1000, -2000), 0.1f, 10);

                    if (!globals.cutScene.isFadingOut)
                    {
                        #region Intro Venusships
                        // The transporters are spawned while the screen is dark and sent off along
                        // their own -500000 Z offset at speed 3.
                        venusTransporter = spawnShips(map.GetShipsByID("VenusTransporter"), 1);
                        foreach (SpaceShip s in venusTransporter)
                        {
                            s.Collidable.CollisionCategory = SolarStruggle.col.eCollisionCategory.None;
                            s.engine.MaxVel = 3;
                            s.aiBehaviour.setMoveToTarget(s.getDisplacedPosition(new Vector3(0, 0, -500000)));
                        }
                        setCameraPosition(map.Planets[8].mTranslation + new Vector3(12000, 0, 2000));
                        setCameraTarget(map.Planets[8].mTranslation);
                        timer = 2000;
                        #endregion
                        curStep++;
                    }
                    break;
                case 18:
                    moveCamera(map.Planets[8].mTranslation + new Vector3(8000, 0, 2000), 0.1f, 10);

                    if (timer <= 0)
                    {
                        // The Venus ships are spawned 2000 ms after the fade, aimed at the fixed
                        // point (0, 0, -150000) and turned at a fifth of their rotation speed.
                        // Their collision is left as spawned, unlike the other groups in the
                        // cutscene.
                        venusShips = spawnShips(map.GetShipsByID("VenusShip"), 1);
                        foreach (SpaceShip s in venusShips)
                        {
                            s.engine.RotationSpeed *= 0.2f;
                            s.engine.MaxVel = 7.0f;
                            s.aiBehaviour.setMoveToTarget(new Vector3(0, 0, -150000));
                        }
                        setSubTitle("intro_subtitle09", 7000);

                        curStep++;
                    }
                    break;
                case 19:
                    moveCamera(map.Planets[8].mTranslation + new Vector3(8000, 0, 2000), 0.1f, 10);
                    // From 3500 ms left, the first Venus ship is retargeted each frame to a point
                    // 8000 units from Planets[8] on Z, and the second follows from 3000 ms left,
                    // so they peel off 500 ms apart.
                    if(remainingSubtitleTime <= 3500f)
                        venusShips[0].aiBehaviour.setMoveToTarget(map.Planets[8].mTranslation + new Vector3(0, 0, 8000));
                    if (remainingSubtitleTime <= 3000f)
                        venusShips[1].aiBehaviour.setMoveToTarget(map.Planets[8].mTranslation + new Vector3(0, 0, 8000));
                    if (remainingSubtitleTime <= 0f)
                    {
                        globals.cutScene.FadeOut();

                        curStep++;
                    }
                    break;
                case 20:
                    moveCamera(map.Planets[8].mTranslation + new Vector3(8000, 0, 2000), 0.1f, 10);

                    if (!globals.cutScene.isFadingOut)
                    {
                        #region Intro Saturn
                        // These lists are removed without the isAlive check used for the earlier
                        // groups.
                        foreach (SpaceShip s in venusShips)
                            s.remove();
                        foreach (SpaceShip s in venusTransporter)
                            s.remove();
                        setCameraPosition(map.Planets[9].mTranslation + new Vector3(12000, 3000, 2000));
                        setCameraTarget(map.GetMarkerByID("Saturn_CamTarget1").mTranslation);
                        // After the cut, the Saturn shot runs for 4000 ms with no subtitle and
                        // then fades out.
                        timer = 4000;
                        #endregion
                        curStep++;
                    }
                    break;
                case 21:
                    moveCamera(map.Planets[9].mTranslation + new Vector3(8000, 3000, 6000), 0.1f, 10);
                    moveCameraTarget(map.GetMarkerByID("Saturn_CamTarget1").mTranslation, 0.6f, 10);

                    if (timer <= 0)
                    {
                        globals.cutScene.FadeOut();
                        curStep++;
                    }
                    break;
                case 22:
                    moveCamera(map.Planets[9].mTranslation + new Vector3(8000, 3000, 6000), 0.1f, 10);
                    moveCameraTarget(map.GetMarkerByID("Saturn_CamTarget1").mTranslation, 0.6f, 10);

                    if (!globals.cutScene.isFadingOut)
                    {
                        #region Intro Saturnships
                        saturnShips = spawnShips(map.GetShipsByID("SaturnShip"), 1);
                        foreach (SpaceShip s in saturnShips)
                        {
                            s.Collidable.CollisionCategory = SolarStruggle.col.eCollisionCategory.None;
                            // Military scouts keep their size. Every other Saturn ship is scaled
                            // to a tenth and has its engine status set to 0, and all of them fly
                            // at 3.0.
                            if (s.shipType != ShipType.MilitaryScout)
                            {
                                s.Scale *= 0.1f;
                                s.engine.status = 0;
                            }
                            s.engine.MaxVel = 3.0f;
                            s.aiBehaviour.setMoveToTarget(s.getDisplacedPosition(new Vector3(0, 0, -150000)));
                        }
                        setSubTitle("intro_subtitle10", 12000);
                        setCameraPosition(map.GetMarkerByID("Saturn_CamPos2").mTranslation);
                        // The look-at starts on the first Saturn ship, so the SaturnShip entries
                        // must yield at least one ship; steps 23 and 24 then follow that ship with
                        // speed 4.
                        setCameraTarget(saturnShips[0].Position);

                        #endregion
                        curStep++;
                    }
                    break;
                case 23:
                    moveCamera(map.GetMarkerByID("Saturn_CamPos2").mTranslation + new Vector3(0, -500, 0), 0.1f, 10);
                    moveCameraTarget(saturnShips[0].Position, 4, 10);

                    if (remainingSubtitleTime <= 0)
                    {
                        // This fade uses the overload with a 5000 duration and the
                        // intro_intermission01 key, unlike the parameterless fades used between
                        // the earlier shots.
                        globals.cutScene.FadeOut(5000, "intro_intermission01");

                        curStep++;
                    }
                    break;
                #endregion

                #region Mission 01

                case 24:
                    moveCamera(map.GetMarkerByID("Saturn_CamPos2").mTranslation + new Vector3(0, -500, 0), 0.1f, 10);
                    moveCameraTarget(saturnShips[0].Position, 4, 10);

                    if (!globals.cutScene.isFadingOut)
                    {
                        // The Saturn ships are removed only after the fade, and Europa is shown
                        // again for the Mission 01 scenes.
                        foreach (SpaceShip s in saturnShips)
                            s.remove();

                        europa.isActive = true;

                        bigTransporter = spawnShip(map.GetShipByID("BigTransporter"), 1);
                        konvoi1 = spawnShip(map.GetShipByID("Konvoi1"), 1);
                        konvoi2 = spawnShip(map.GetShipByID("Konvoi2"), 1);
                        konvoi3 = spawnShip(map.GetShipByID("Konvoi3"), 1);

                        // Each attacker is set up in this order: spawn, AI skill, weapons mounted
                        // into the slots taken from the ship's own weapons list, a support
                        // generator in system slot 0, and then prepareShip. The first two get a
                        // torpedo launcher and two lasers, and their torpedo count is set after
                        // prepareShip; the other three get two lasers. The spawned ship types must
                        // therefore have enough weapon slots.
                        attacker = spawnShip(map.GetShipByID("Attacker"), 2);
                        attacker.aiBehaviour.aiSkill = 0.8f;
                        attacker.mountWeapon(0, new TorpedoLauncher(attacker.weapons[0], 2, 2f));
                        attacker.mountWeapon(1, new Laser(attacker.weapons[1], 2, 1f));
                        attacker.mountWeapon(2, new Laser(attacker.weapons[2], 2, 1f));
                        attacker.systems[0].mountSystem(new SupportGenerator(attacker, 1));
                        attacker.prepareShip();
                        attacker.torpedos = 5000;

                        attacker2 = spawnShip(map.GetShipByID("Attacker2"), 2);
                        attacker2.aiBehaviour.aiSkill = 0.8f;
                        attacker2.mountWeapon(0, new TorpedoLauncher(attacker2.weapons[0], 2, 2f));
                        attacker2.mountWeapon(1, new Laser(attacker2.weapons[1], 2, 1f));
                        attacker2.mountWeapon(2, new Laser(attacker2.weapons[2], 2, 1f));
                        attacker2.systems[0].mountSystem(new SupportGenerator(attacker2, 1));
                        attacker2.prepareShip();
                        attacker2.torpedos = 5000;

                        attacker3 = spawnShip(map.GetShipByID("Attacker3"), 2);
                        attacker3.aiBehaviour.aiSkill = 0.8f;
                        attacker3.mountWeapon(0, new Laser(attacker3.weapons[0], 2, 1f));
                        attacker3.mountWeapon(1, new Laser(attacker3.weapons[1], 2, 1f));
                        attacker3.systems[0].mountSystem(new SupportGenerator(attacker3, 1));
                        attacker3.prepareShip();

                        attacker4 = spawnShip(map.GetShipByID("Attacker4"), 2);
                        attacker4.aiBehaviour.aiSkill = 0.8f;
                        attacker4.mountWeapon(0, new Laser(attacker4.weapons[0], 2, 1f));
                        attacker4.mountWeapon(1, new Laser(attacker4.weapons[1], 2, 1f));
                        attacker4.systems[0].mountSystem(new SupportGenerator(attacker4, 1));
                        attacker4.prepareShip();

                        attacker5 = spawnShip(map.GetShipByID("Attacker5"), 2);
                        attacker5.aiBehaviour.aiSkill = 0.8f;
                        attacker5.mountWeapon(0, new Laser(attacker5.weapons[0], 2, 1f));
                        attacker5.mountWeapon(1, new Laser(attacker5.weapons[1], 2, 1f));
                        attacker5.systems[0].mountSystem(new SupportGenerator(attacker5, 1));
                        attacker5.prepareShip();

                        setCameraPosition(map.GetMarkerByID("Transporter_Cam").mTranslation);
                        setCameraTarget(map.GetMarkerByID("Transporter_CamTarget").mTranslation);

                        // The 1000 ms timer decides how long step 25 runs before the first convoy
                        // explosion.
                        timer = 1000;
                        curStep++;
                    }
                    break;
                case 25:
                    // Europa moves -4 and the asteroids -3 on X on every update. These shifts are
                    // per call and not scaled by elapsed time, so at 60 updates a second Europa
                    // drifts 240 units a second.
                    europa.Position += new Vector3(-4, 0, 0);
                    foreach (Asteroid a in asteroids)
                        a.Position += new Vector3(-3, 0, 0);
                    // The fire flags are assigned every frame of the step, and they keep the value
                    // last assigned in the following steps until another step changes them.
                    attacker.SecondaryFire = true;
                    attacker3.PrimaryFire = true;
                    attacker4.PrimaryFire = true;
                    attacker5.PrimaryFire = true;

                    // After 1000 ms the third convoy ship explodes, subtitle 11 starts with 5000
                    // ms, and the timer is reused for the second convoy ship in step 26.
                    if (timer <= 0)
                    {
                        globals.audioManager.PlayCue("Explosion");
                        ParticleEffects.CreateExplosion(konvoi3.Position, 30.0f, Vector3.Zero, true, true);
                        setSubTitle("intro_subtitle11", 5000);
                        timer = 1000;

                        curStep++;
                    }
                    break;
                case 26:
                    // From now on, konvoi3 is moved each frame to a slightly displaced position,
                    // given fresh fire particles and turned, so it tumbles away burning.
                    konvoi3.setPosition(konvoi3.getDisplacedPosition(new Vector3(0, -1, 3)), konvoi3.rotation);
                    ParticleEffects.CreateFire(konvoi3.Position, 30.0f);
                    konvoi3.rotate(0.05f);
                    // konvoi2 starts to tumble after 1000 ms of subtitle 11 have passed.
                    if (remainingSubtitleTime <= 4000)
                    {
                        konvoi2.setPosition(konvoi2.getDisplacedPosition(new Vector3(0, -0.5f, 1)), konvoi2.rotation);
                        ParticleEffects.CreateFire(konvoi2.Position, 30.0f);
                        konvoi2.rotate(-0.19f);
                        konvoi2.rotation.Z += 2.5f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
                    }

                    // The second explosion comes 1000 ms into step 26. The timer is then set to
                    // 15000, far longer than this step can last, since the step ends at 2000 ms
                    // left, so the blast is not repeated.
                    if (timer <= 0)
                    {
                        globals.audioManager.PlayCue("Explosion");
                        ParticleEffects.CreateExplosion(konvoi2.Position, 30.0f, Vector3.Zero, true, true);
                        konvoi2.engine.status = 0;
                        timer = 15000;
                    }

                    europa.Position += new Vector3(-4, 0, 0);
                    moveCameraTarget(map.GetMarkerByID("Transporter_CamTarget").mTranslation + new Vector3(0, 0, -400), 0.25f, 10);
                    foreach (Asteroid a in asteroids)
                        a.Position += new Vector3(-3, 0, 0);
                    attacker3.PrimaryFire = true;
                    attacker4.PrimaryFire = true;
                    attacker5.PrimaryFire = true;

                    // At 2000 ms left, konvoi3 and konvoi1 both explode, and the step machine
                    // moves on.
                    if (remainingSubtitleTime <= 2000)
                    {
                        globals.audioManager.PlayCue("Explosion");
                        ParticleEffects.CreateExplosion(konvoi3.Position, 30.0f, Vector3.Zero, true, true);
                        ParticleEffects.CreateExplosion(konvoi1.Position, 30.0f, Vector3.Zero, true, true);
                        curStep++;
                    }
                    break;
                case 27:
                    konvoi3.setPosition(konvoi3.getDisplacedPosition(new Vector3(0, -1, 3)), konvoi3.rotation);
                    ParticleEffects.CreateFire(konvoi3.Position, 30.0f);
                    konvoi3.rotate(0.05f);
                    konvoi2.setPosition(konvoi2.getDisplacedPosition(new Vector3(0, -0.5f, 1)), konvoi2.rotation);
                    ParticleEffects.CreateFire(konvoi2.Position, 30.0f);
                    konvoi2.rotate(-0.19f);
                    konvoi2.rotation.Z += 2.5f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
                    // Step 26 only ends once 2000 ms or less are left, so this test is already
                    // true when step 27 begins, and konvoi1 tumbles from the first frame.
                    if (remainingSubtitleTime <= 2000)
                    {
                        konvoi1.setPosition(konvoi1.getDisplacedPosition(new Vector3(-0.5f, -0.5f, 1)), konvoi1.rotation);
                        ParticleEffects.CreateFire(konvoi1.Position, 30.0f);
                        konvoi1.rotate(0.02f);
                    }

                    europa.Position += new Vector3(-4, 0, 0);
                    moveCameraTarget(map.GetMarkerByID("Transporter_CamTarget").mTranslation + new Vector3(0, 0, -400), 0.25f, 10);
                    foreach (Asteroid a in asteroids)
                        a.Position += new Vector3(-3, 0, 0);
                    attacker.SecondaryFire = true;
                    attacker3.PrimaryFire = false;
                    attacker4.PrimaryFire = false;
                    attacker5.PrimaryFire = true;
                    // attacker2 fires its secondary weapon only in the last 1500 ms of subtitle
                    // 11.
                    if (remainingSubtitleTime <= 1500)
                        attacker2.SecondaryFire = true;

                    if (remainingSubtitleTime <= 0)
                    {
                        setSubTitle("intro_subtitle12", 5000);
                        curStep++;
                    }
                    break;
                case 28:
                    konvoi3.setPosition(konvoi3.getDisplacedPosition(new Vector3(0, -1, 3)), konvoi3.rotation);
                    ParticleEffects.CreateFire(konvoi3.Position, 30.0f);
                    konvoi3.rotate(0.05f);
                    konvoi2.setPosition(konvoi2.getDisplacedPosition(new Vector3(0, -0.5f, 1)), konvoi2.rotation);
                    ParticleEffects.CreateFire(konvoi2.Position, 30.0f);
                    konvoi2.rotate(-0.19f);
                    konvoi2.rotation.Z += 2.5f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
                    konvoi1.setPosition(konvoi1.getDisplacedPosition(new Vector3(-0.5f, -0.5f, 1)), konvoi1.rotation);
                    ParticleEffects.CreateFire(konvoi1.Position, 30.0f);
                    konvoi1.rotate(0.02f);

                    moveCameraTarget(map.GetMarkerByID("Transporter_CamTarget").mTranslation + new Vector3(0, 0, -400), 0.25f, 10);
                    europa.Position += new Vector3(-4, 0, 0);
                    foreach (Asteroid a in asteroids)
                        a.Position += new Vector3(-3, 0, 0);
                    attacker.SecondaryFire = true;
                    attacker3.PrimaryFire = false;
                    attacker4.PrimaryFire = false;
                    attacker5.PrimaryFire = false;
                    // attacker2 fires from 3500 ms left; the step ends at 2000 ms left, so this
                    // gives about 1500 ms of fire.
                    if (remainingSubtitleTime <= 3500)
                        attacker2.SecondaryFire = true;

                    if (remainingSubtitleTime <= 2000)
                        curStep++;
                    break;
                case 29:
                    konvoi3.setPosition(konvoi3.getDisplacedPosition(new Vector3(0, -1, 3)), konvoi3.rotation);
                    ParticleEffects.CreateFire(konvoi3.Position, 30.0f);
                    konvoi3.rotate(0.05f);
                    konvoi2.setPosition(konvoi2.getDisplacedPosition(new Vector3(0, -0.5f, 1)), konvoi2.rotation);
                    ParticleEffects.CreateFire(konvoi2.Position, 30.0f);
                    konvoi2.rotate(-0.19f);
                    konvoi2.rotation.Z += 2.5f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
                    konvoi1.setPosition(konvoi1.getDisplacedPosition(new Vector3(-0.5f, -0.5f, 1)), konvoi1.rotation);
                    ParticleEffects.CreateFire(konvoi1.Position, 30.0f);
                    konvoi1.rotate(0.02f);

                    moveCameraTarget(map.GetMarkerByID("Transporter_CamTarget").mTranslation + new Vector3(0, 0, -400), 0.25f, 10);
                    europa.Position += new Vector3(-4, 0, 0);
                    foreach (Asteroid a in asteroids)
                        a.Position += new Vector3(-3, 0, 0);
                    // Step 29 clears every fire flag, so the attackers stop shooting before the
                    // closing explosion.
                    attacker.SecondaryFire = false;
                    attacker2.SecondaryFire = false;
                    attacker3.PrimaryFire = false;
                    attacker4.PrimaryFire = false;
                    attacker5.PrimaryFire = false;

                    if (remainingSubtitleTime <= 0)
                    {
                        globals.audioManager.PlayCue("Explosion");
                        ParticleEffects.CreateExplosion(konvoi2.Position, 30.0f, Vector3.Zero, true, true);
                        // The final blast on konvoi2 and a 4000 fade with the intro_intermission02
                        // key close the Mission 01 attack.
                        globals.cutScene.FadeOut(4000, "intro_intermission02");

                        curStep++;
                    }
                    break;
                case 30:
                    konvoi3.setPosition(konvoi3.getDisplacedPosition(new Vector3(0, -1, 3)), konvoi3.rotation);
                    ParticleEffects.CreateFire(konvoi3.Position, 30.0f);
                    konvoi3.rotate(0.05f);
                    konvoi2.setPosition(konvoi2.getDisplacedPosition(new Vector3(0, -0.5f, 1)), konvoi2.rotation);
                    ParticleEffects.CreateFire(konvoi2.Position, 30.0f);
                    konvoi2.rotate(-0.19f);
                    konvoi2.rotation.Z += 2.5f * (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
                    konvoi1.setPosition(konvoi1.getDisplacedPosition(new Vector3(-0.5f, -0.5f, 1)), konvoi1.rotation);
                    ParticleEffects.CreateFire(konvoi1.Position, 30.0f);
                    konvoi1.rotate(0.02f);

                    moveCameraTarget(map.GetMarkerByID("Transporter_CamTarget").mTranslation + new Vector3(0, 0, -400), 0.25f, 10);
                    // Europa now drifts on Y as well as X during the last fade of the attack.
                    europa.Position += new Vector3(-3, 3, 0);
                    foreach (Asteroid a in asteroids)
                        a.Position += new Vector3(-3, 0, 0);

                    if (!globals.cutScene.isFadingOut)
                    {
                        #region Remove
                        // All nine ships set up in step 24 are removed; they are never null here,
                        // because this step can only be reached after step 24 created them.
                        bigTransporter.remove();
                        attacker.remove();
                        attacker2.remove();
                        attacker3.remove();
                        attacker4.remove();
                        attacker5.remove();
                        konvoi1.remove();
                        konvoi2.remove();
                        konvoi3.remove();
                        #endregion
                        #region setup next Scene
                        // The camera cuts to the player's marker, and the player's ship is
                        // activated at that marker with a fixed orientation.
                        setCameraPosition(map.GetMarkerByID("PlayerShip").mTranslation + new Vector3(300, 700, 50));
                        setCameraTarget(map.GetMarkerByID("PlayerShip").mTranslation);
                        playerShip.isActive = true;
                        playerShip.setPosition(map.GetMarkerByID("PlayerShip").mTranslation, new Vector3(MathHelper.ToRadians(35), MathHelper.ToRadians(170), MathHelper.ToRadians(0)));
                        // Removes 4 × 0.4 = 1.6 times hullArmor from curArmor; for example, a
                        // hullArmor of 50 takes away 80.
                        playerShip.curArmor.AddValue(-playerShip.hullArmor * 4 * 0.4f);
                        #endregion
                        // The player-ship shot lasts 6000 ms before the next fade.
                        timer = 6000;

                        curStep++;
                    }
                    break;
                case 31:
                    moveCamera(map.GetMarkerByID("PlayerShip").mTranslation + new Vector3(200, 50, -100), 0.3f, 10);
                    // createFires runs every frame from step 31 through step 39 and emits at most
                    // every 50 ms, as set by fireCoolDown.
                    createFires();
                    if (timer <= 0)
                    {
                        globals.cutScene.FadeOut();
                        curStep++;
                    }
                    break;
                case 32:
                    moveCamera(map.GetMarkerByID("PlayerShip").mTranslation + new Vector3(200, 100, -100), 0.2f, 10);
                    createFires();
                    if (!globals.cutScene.isFadingOut)
                    {
                        #region setup next Scene
                        stan = spawnShip(map.GetShipByID("Stan"), 1);
                        stan.engine.MaxVel = 1.5f;
                        // Stan is spawned while the screen is dark and sent to the player's marker
                        // at speed 1.5.
                        stan.aiBehaviour.setMoveToTarget(map.GetMarkerByID("PlayerShip").mTranslation, 50);
                        setCameraPosition(stan.getDisplacedPosition(new Vector3(-150, 100, 100)));
                        setCameraTarget(stan.Position);
                        setSubTitle("intro_subtitle13", 5000);
                        #endregion
                        curStep++;
                    }
                    break;
                case 33:
                    moveCamera(stan.getDisplacedPosition(new Vector3(-150, 100, 100)), 5.0f, 10);
                    moveCameraTarget(stan.Position, 5.0f, 10);
                    createFires();

                    // The step holds until Stan is within 100 units of the player's ship; there is
                    // no timeout, so if Stan never gets that close, this step never ends.
                    if (Vector3.Distance(stan.Position, playerShip.Position) < 100)
                    {
                        setSubTitle("intro_subtitle14", 5000);
                        // After 2500 ms the first blast goes off, at FireMedium3.
                        timer = 2500;
                        stan.aiBehaviour.setWait();
                        curStep++;
                    }
                    break;
                case 34:
                    moveCamera(map.GetMarkerByID("PlayerShip").mTranslation + new Vector3(200, 100, -100), 0.2f, 10);
                    moveCameraTarget(stan.getDisplacedPosition(new Vector3(0, 0, -50)), 1, 10);
                    createFires();
                    if (timer <= 0)
                    {
                        globals.audioManager.PlayCue("Explosion");
                        ParticleEffects.CreateExplosion(map.GetMarkerByID("FireMedium3").mTranslation, 10.0f, Vector3.Zero, true, true);
                        // The timer is set to 10000, longer than the 5000 ms subtitle, so this
                        // blast is not repeated before the step ends.
                        timer = 10000;
                    }

                    if (remainingSubtitleTime <= 0)
                    {
                        globals.audioManager.PlayCue("Explosion");
                        ParticleEffects.CreateExplosion(map.GetMarkerByID("FireMedium1").mTranslation, 10.0f, Vector3.Zero, true, true);
                        // Three blasts follow each other: FireMedium1 when subtitle 14 ends,
                        // FireMedium2 1500 ms later in step 35, and FireMedium3 again 1000 ms
                        // after that in step 36, together with the fade.
                        timer = 1500;

                        curStep++;
                    }
                    break;
                case 35:
                    moveCamera(map.GetMarkerByID("PlayerShip").mTranslation + new Vector3(200, 100, -100), 0.2f, 10);
                    moveCameraTarget(stan.getDisplacedPosition(new Vector3(0, 0, -50)), 1, 10);
                    createFires();

                    if (timer <= 0)
                    {
                        globals.audioManager.PlayCue("Explosion");
                        ParticleEffects.CreateExplosion(map.GetMarkerByID("FireMedium2").mTranslation, 10.0f, Vector3.Zero, true, true);
                        timer = 1000;
                        curStep++;
                    }
                    break;
                case 36:
                    moveCamera(map.GetMarkerByID("PlayerShip").mTranslation + new Vector3(200, 100, -100), 0.2f, 10);
                    moveCameraTarget(stan.getDisplacedPosition(new Vector3(0, 0, -50)), 1, 10);
                    createFires();

                    if (timer <= 0)
                    {
                        globals.audioManager.PlayCue("Explosion");
                        ParticleEffects.CreateExplosion(map.GetMarkerByID("FireMedium3").mTranslation, 10.0f, Vector3.Zero, true, true);

                        globals.cutScene.FadeOut();

                        curStep++;
                    }
                    break;
                case 37:
                    moveCamera(map.GetMarkerByID("PlayerShip").mTranslation + new Vector3(200, 100, -100), 0.2f, 10);
                    moveCameraTarget(stan.getDisplacedPosition(new Vector3(0, 0, -50)), 1, 10);
                    createFires();
                    if (!globals.cutScene.isFadingOut)
                    {
                        #region Remove
                        // Every planet except Europa is deactivated for the escape shot.
                        foreach (Planet p in globals.objects.Planets)
                            if (!p.Name.Equals("Europa"))
                                p.isActive = false;

                        // Both ships get a zero rotation before they are sent to the Escape
                        // marker.
                        stan.setPosition(stan.Position, new Vector3(0, 0, 0));
                        stan.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Escape").mTranslation);
                        playerShip.setPosition(map.GetMarkerByID("PlayerShip").mTranslation, new Vector3(0, 0, 0));
                        playerShip.aiBehaviour.setMoveToTarget(map.GetMarkerByID("Escape").mTranslation);
                        #endregion
                        #region setup next Scene
                        setCameraPosition(stan.Position + new Vector3(25, 25, -100));
                        setCameraTarget(stan.Position);
                        // After 6000 ms the last subtitle is shown; step 39 waits only for that
                        // subtitle to run out.
                        timer = 6000;
                        #endregion
                        curStep++;
                    }
                    break;
                case 38:
                    moveCamera(stan.Position + new Vector3(25, 25, -100), 5.0f, 10);
                    moveCameraTarget(stan.Position, 5.0f, 10);
                    // Random explosions play only in steps 38 and 39. explosionCoolDown starts at
                    // 0 for a new Intro, so on a first run the first call fires at once.
                    createExplosions();
                    createFires();
                    if (timer <= 0)
                    {
                        setSubTitle("intro_subtitle15", 6000);
                        timer = 5000;
                        curStep++;
                    }
                    break;
                case 39:
                    moveCamera(stan.Position + new Vector3(25, 25, -100), 5.0f, 10);
                    moveCameraTarget(stan.Position, 5.0f, 10);
                    createExplosions();
                    createFires();
                    if (remainingSubtitleTime <= 0)
                    {
                        globals.cutScene.FadeOut();
                        curStep++;
                    }
                    break;
                case 40:
                    // The ending runs only after the last fade is over, whether the intro got here
                    // through step 39 or through the jump from step -1.
                    if (!globals.cutScene.isFadingOut)
                    {
                        // The player is marked as having seen the intro, then the cutscene is
                        // stopped, end() is called and the game switches to mission selection.
                        // curStep is advanced so this block runs only once.
                        playerShip.player.hasSeenIntro = true;
                        globals.cutScene.stop();
                        end();
                        globals.game.ChangeGameState(GameStates._MissionSelectionScreen);
                        curStep++;
                    }
                    break;
                case 41:
                    // This moves curStep to 42. After that no case matches, and update only ticks
                    // fireCoolDown and calls base.update.
                    curStep++;
                    break;
                #endregion
            }

            // base.update runs every frame, after the step logic.
            base.update();
        }

        /// <summary>
        /// While the cooldown has run out, the method picks a random entry of explosionPoints,
        /// plays a 3D explosion cue on it and creates a large explosion at its position. The next
        /// one comes after Next(700) + 400, that is 400 to 1099 ms; for example, a roll of 250
        /// gives 650 ms.
        /// </summary>
        void createExplosions()
        {
            if (explosionCoolDown <= 0)
            {
                Asteroid a = explosionPoints[globals.rand.Next(explosionPoints.Count)];
                globals.audioManager.Play3DCue("Explosion", a);
                ParticleEffects.CreateExplosion(a.Position, 10000.0f, Vector3.Zero, true, true);
                explosionCoolDown = globals.rand.Next(700) + 400;
            }
            else
                explosionCoolDown -= (float)globals.gameTime.ElapsedGameTime.TotalMilliseconds;
        }

        /// <summary>
        /// Scans every map marker each time it emits. FireSmall markers get a size 10 fire, and
        /// FireMedium and DebrisBig markers a size 100 fire. Because this uses else-if, a marker
        /// gets at most one fire per emission, even if its ID matches more than one pattern.
        /// </summary>
        void createFires()
        {
            if (fireCoolDown <= 0)
            {
                foreach (MapSerializing.Data.Marker m in map.Markers)
                {
                    if (m.objectID.Contains("FireSmall"))
                        ParticleEffects.CreateFire(m.mTranslation, 10.0f);
                    else if (m.objectID.Contains("FireMedium"))
                        ParticleEffects.CreateFire(m.mTranslation, 100.0f);
                    else if (m.objectID.Contains("DebrisBig"))
                        ParticleEffects.CreateFire(m.mTranslation, 100.0f);
                }
                // The 50 ms reset is counted down at the top of update, not here.
                fireCoolDown = 50;
            }
        }

        /// <summary>
        /// Requires curLaunchShip to equal launchShips.Count, because the new ship is read back at
        /// index curLaunchShip; the caller increments the index afterward. Marker IDs are 1-based,
        /// so index 0 uses LaunchShip1 and LaunchShipDestination1, up to 8.
        /// </summary>
        void addLaunchShip()
        {
            launchShips.Add(spawnShip(map.GetShipByID("LaunchShip" + (curLaunchShip + 1)), 1));

            // Every weapon is removed from a launch ship, since it is only flown upward by the
            // step logic.
            launchShips[curLaunchShip].weapons.Clear();

            // BigTransporter and ConsortiumDestroyer ships start at 0.01 scale and all others at
            // 0.05. Steps 3 and 4 grow all of them by 0.03 a second, so a 0.01 ship reaches 0.16
            // after 5 seconds.
            if (launchShips[curLaunchShip].shipType == ShipType.BigTransporter || launchShips[curLaunchShip].shipType == ShipType.ConsortiumDestroyer)
                launchShips[curLaunchShip].Scale = new Vector3(0.01f);
            else
                launchShips[curLaunchShip].Scale = new Vector3(0.05f);
            // Speed 5 and engine status 0 are set before the move target. The ship's collision is
            // turned off so the Y shifts done by update cannot make it collide.
            launchShips[curLaunchShip].engine.MaxVel = 5;
            launchShips[curLaunchShip].engine.status = 0;
            launchShips[curLaunchShip].Collidable.CollisionCategory = SolarStruggle.col.eCollisionCategory.None;
            // Each launch ship's destination marker is the one with the matching number; steps 3
            // to 5 compare against its Y.
            launchShips[curLaunchShip].aiBehaviour.setMoveToTarget(map.GetMarkerByID("LaunchShipDestination" + (curLaunchShip + 1)).mTranslation);

            // A small explosion with size 10 and both flags false is created at the spawn point of
            // each new launch ship.
            ParticleEffects.CreateExplosion(launchShips[curLaunchShip].Position, 10, Vector3.Zero, false, false);
        }
    }
}
