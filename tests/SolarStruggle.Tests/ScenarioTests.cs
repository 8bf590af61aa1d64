/*
 * Checks each Objective subclass by calling update by hand and collecting its Success events. Also
 * checks ExperienceStore's spending rule, and that Scenario.load reads the map its mapFile names.
 * Ships and the player are made without constructors and given only the fields the tests read, and
 * the constructor puts that player alone in globals.players. xUnit makes a new instance per test,
 * so each test starts with a fresh player ship at the origin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MapSerializing;
using SpaceGame;
using Velronor.Skirmish;
using ZalnoVia.XnaUtilities;
using Xunit;

namespace SolarStruggle.Tests
{
    // Runs apart from the other tests that set the game's globals (WeaponTests sets globals.gameTime).
    [Collection("GraphicsDevice")]
    public class ScenarioTests
    {
        readonly SpaceShip playerShip = Ship(Vector3.Zero);

        public ScenarioTests()
        {
            // Only the fields the objectives read are set: the ships need no models.
            Player player = (Player)RuntimeHelpers.GetUninitializedObject(typeof(Player));
            player.ship = playerShip;
            globals.players.Clear();
            globals.players.Add(player);
            // Only the elapsed time matters here: every update the timed objectives make advances
            // 400 ms.
            globals.gameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(400));
        }

        static SpaceShip Ship(Vector3 position)
        {
            // GetUninitializedObject skips the constructor, so no model or content is loaded and
            // every other field keeps its default.
            SpaceShip ship = (SpaceShip)RuntimeHelpers.GetUninitializedObject(typeof(SpaceShip));
            ship.isAlive = true;
            ship.Position = position;
            ship.curArmor = new SpaceShip.Armor(100);
            return ship;
        }

        // Activates the objective and collects its Success calls.
        static List<object> Watch(Objective objective)
        {
            List<object> calls = new List<object>();
            objective.Success += (sender, args) => calls.Add(sender);
            // Objectives act only while _UNRESOLVED, as the delay test shows with _ADDED, so Watch
            // puts them there directly.
            objective.state = Objective.ObjectiveState._UNRESOLVED;
            return calls;
        }

        [Fact]
        public void DestroySucceedsWhenEveryTargetIsDestroyed()
        {
            SpaceShip a = Ship(Vector3.Zero), b = Ship(Vector3.One);
            Objective_Destroy o = new Objective_Destroy("destroy", true, new List<SpaceShip> { a, b });
            List<object> calls = Watch(o);
            a.isAlive = false;
            o.update();
            Assert.Empty(calls);
            // With a dead, getTargetInfo hands back the remaining living target.
            Assert.Same(b, o.getTargetInfo());
            b.isAlive = false;
            o.update();
            Assert.Single(calls);
        }

        [Fact]
        public void DamageSucceedsWhenThePartOfArmorIsLost()
        {
            SpaceShip target = Ship(Vector3.Zero);
            Objective_Damage o = new Objective_Damage("damage", true, target, 0.5f);
            List<object> calls = Watch(o);
            target.curArmor.SetValue(60);
            o.update();
            Assert.Empty(calls);
            target.curArmor.SetValue(SpaceShip.Armor._Front, 0);
            target.curArmor.SetValue(SpaceShip.Armor._Back, 20);
            o.update();
            Assert.Single(calls);
        }

        [Fact]
        public void GoToSucceedsWithinTheRadius()
        {
            // The target is (0, 0, 150) with radius 100: at the origin the ship is 150 away and
            // fails, and at (0, 0, 60) it is 90 away and succeeds.
            Objective_GoTo o = new Objective_GoTo("go", true, new Vector3(0, 0, 150), 100, true);
            List<object> calls = Watch(o);
            o.update();
            Assert.Empty(calls);
            playerShip.Position = new Vector3(0, 0, 60);
            o.update();
            Assert.Single(calls);
        }

        [Fact]
        public void NoneIsLeftToTheScenario()
        {
            Objective_None o = new Objective_None("escape", true, Vector3.Zero);
            List<object> calls = Watch(o);
            // update does not succeed on its own, so resolving it is up to the scenario.
            o.update();
            Assert.Empty(calls);
        }

        [Fact]
        public void PressKeySucceedsWhenEachKeyWasPressed()
        {
            Objective_PressKey o = new Objective_PressKey("keys", true, new List<Keys> { Keys.A, Keys.D }, new List<Texture2D>());
            List<object> calls = Watch(o);
            // A and D are pressed in separate updates: a key counts once it was pressed, without
            // being held until the last.
            globals.curKeyState = new KeyboardState(Keys.A);
            o.update();
            Assert.Empty(calls);
            globals.curKeyState = new KeyboardState(Keys.D);
            o.update();
            Assert.Single(calls);
        }

        [Fact]
        public void RotateShipSucceedsAfterEachAngleInTurn()
        {
            Objective_RotateShip o = new Objective_RotateShip("rotate", true, new List<float> { 0.5f, 0.5f }, new List<Texture2D>());
            List<object> calls = Watch(o);
            // From 2 to 2.6 is a turn of 0.6. The update at 2.4 after that leaves the second angle
            // unmet, and the one at 1.9 meets it.
            playerShip.rotation.Y = 2f;
            o.update();
            playerShip.rotation.Y = 2.6f;
            o.update();
            playerShip.rotation.Y = 2.4f;
            o.update();
            Assert.Empty(calls);
            playerShip.rotation.Y = 1.9f;
            o.update();
            Assert.Single(calls);
        }

        [Fact]
        public void SurviveSucceedsWhenTheTimeHasPassed()
        {
            Objective_Survive o = new Objective_Survive("survive", true, 1000);
            List<object> calls = Watch(o);
            o.update();
            o.update();
            Assert.Empty(calls);
            // Two updates of 400 ms take 1000 down to 200 (to 3 decimals), and the third passes
            // zero.
            Assert.Equal(200, o.time, 3);
            o.update();
            Assert.Single(calls);
        }

        [Fact]
        public void TargetShipSucceedsWhenOneOfTheShipsIsTargeted()
        {
            SpaceShip mine = Ship(Vector3.One);
            Objective_TargetShip o = new Objective_TargetShip("target", true, new List<SpaceShip> { mine });
            List<object> calls = Watch(o);
            playerShip.curTarget = Ship(Vector3.Zero);
            o.update();
            Assert.Empty(calls);
            playerShip.curTarget = mine;
            o.update();
            Assert.Single(calls);
        }

        [Fact]
        public void SuccessWaitsForTheDelayAndOnlyWhileUnresolved()
        {
            Objective_Survive o = new Objective_Survive("wait", true, 0);
            o.successDelay = 700;
            List<object> calls = Watch(o);
            // While _ADDED, update neither succeeds nor changes the state.
            o.state = Objective.ObjectiveState._ADDED;
            o.update();
            Assert.Equal(Objective.ObjectiveState._ADDED, o.state);
            o.state = Objective.ObjectiveState._UNRESOLVED;
            // Time 0 meets the goal, but success first goes to _SUCCEEDING and waits out the 700
            // ms successDelay in 400 ms steps, so the call comes only on the third update.
            o.update();
            o.update();
            Assert.Equal(Objective.ObjectiveState._SUCCEEDING, o.state);
            Assert.Empty(calls);
            o.update();
            Assert.Single(calls);
        }

        [Fact]
        public void AListenerSubscribedTwiceIsCalledOnce()
        {
            Objective_Survive o = new Objective_Survive("once", true, 0);
            int calls = 0;
            Objective.ObjectiveSuccessListener listener = (sender, args) => calls++;
            o.Success += listener;
            o.Success += listener;
            o.state = Objective.ObjectiveState._UNRESOLVED;
            o.update();
            Assert.Equal(1, calls);
        }

        [Fact]
        public void ExperienceIsSpentOnlyWhenThereIsEnough()
        {
            ExperienceStore store = new ExperienceStore();
            List<int> spent = new List<int>();
            store.OnXPSpent += (amount, text) => spent.Add(amount);
            // 150 is more than the 100 held, so it is refused with no OnXPSpent event. Spending 60
            // then leaves 40, while the gathered total stays 100.
            store.RewardExperiencePoints(100);
            Assert.False(store.TrySpendExperiencePoints(150));
            Assert.True(store.TrySpendExperiencePoints(60));
            Assert.Equal((40, 100), (store.ExperiencePoints, store.TotalGatheredExperiencePoints));
            Assert.Equal(new[] { 60 }, spent);
        }

        class MapScenario : Scenario
        {
            /// <summary>
            /// A bare Scenario whose only setting is the map to load.
            /// </summary>
            public MapScenario(string file) { mapFile = file; }
        }

        [Fact]
        public void LoadReadsTheMapNamedByMapFile()
        {
            MapCache map = new MapCache();
            map.AddMarker("SpawnPoint", new Vector3(10, 0, 20), 100);
            map.AddShip("BaseShip", "MilitaryBattleship", new Vector3(0, 0, -500), Vector3.Zero, Vector3.One);
            // DataTests writes map content as the game's maps are built.
            typeof(DataTests).GetMethod("WriteMapXnb", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { Path.Combine(AppContext.BaseDirectory, "TestContent", "Maps", "scenario.xnb"), map });
            // Globals are reset here so that nothing left by the constructor or by other tests is
            // present when load runs.
            globals.content = new JadeContentManager(new GameServiceContainer());
            globals.counter = new Counter(null);
            globals.players.Clear();
            MapScenario scenario = new MapScenario(@"TestContent\Maps\scenario");
            globals.scenario = scenario;
            // An objective from before the load, which load is expected to clear.
            scenario.objectives.Add(new Objective_None("old", true, Vector3.Zero));

            scenario.load();

            Assert.Empty(scenario.objectives);
            Assert.Equal(new Vector3(10, 0, 20), scenario.map.GetMarkerByID("SpawnPoint").mTranslation);
            Assert.NotNull(scenario.map.GetShipByID("BaseShip"));
        }
    }
}
