using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SpaceGame;
using Xunit;
using State = SpaceGame.MainScreen_PC.MainScreenState;

namespace SolarStruggle.Tests
{
	/// <summary>
	/// xUnit runs the tests of one collection one after another, so a start never overlaps another
	/// test that uses the graphics device.
	/// </summary>
	[Collection("GraphicsDevice")]
	public class GameStartTests
	{
		// Each start is a process of its own, as a player's is: this assembly, with itself as startup hook, which plays the named script.
		static void StartProcess(string config, string script, params string[] switches)
		{
			string self = typeof(GameStartTests).Assembly.Location;
			// "exec" runs this assembly on the same dotnet host that runs the tests. The switches
			// after it reach the game as its command line.
			var info = new ProcessStartInfo(Environment.ProcessPath, new[] { "exec", self }.Concat(switches)) { RedirectStandardOutput = true, RedirectStandardError = true };
			// The runtime calls StartupHook.Initialize in each assembly listed here before that
			// process's entry point.
			info.Environment["DOTNET_STARTUP_HOOKS"] = self;
			// On Linux .NET puts application data under XDG_CONFIG_HOME, so each start keeps to
			// the folder NewConfig made and touches no other config.ini or profile.
			info.Environment["XDG_CONFIG_HOME"] = config;
			info.Environment[ScriptVariable] = script;
			using Process game = Process.Start(info);
			// Both streams are read while the game runs: a pipe left unread fills up and blocks
			// the game before it can exit.
			var output = game.StandardOutput.ReadToEndAsync();
			var errors = game.StandardError.ReadToEndAsync();
			// Two minutes. On time-out the whole process tree is killed, and the assertion below
			// reports what was written so far.
			if (!game.WaitForExit(120000))
				game.Kill(true);
			// Waits without a limit so the exit code is set and both reads have reached their end.
			game.WaitForExit();
			// Exit code 0 alone is not enough: only StartupHook writes "<script> played", and only
			// after the script has finished.
			Assert.True(game.ExitCode == 0 && output.Result.EndsWith(script + " played"), script + " ended with " + game.ExitCode + ":\n" + errors.Result + output.Result);
		}

		/// <summary>
		/// Unset in an ordinary run, where StartupHook then returns at once.
		/// </summary>
		internal const string ScriptVariable = "SOLARSTRUGGLE_TEST_START";

		// MonoGame's queue of work for the game's thread.
		static readonly Type MonoGameThreading = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading");

		// Plays a script in the running game, a step each frame, and ends the game when the script ends.
		class Driver : GameComponent
		{
			static readonly MethodInfo RunQueued = MonoGameThreading.GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
			IEnumerator<object> script;
			Stopwatch clock = Stopwatch.StartNew();
			/// <summary>
			/// True only when the script ran to its end. A stop at the 60-second limit leaves it
			/// false, which Start reports as a time-out.
			/// </summary>
			public bool Finished;
			public Driver(Game game, IEnumerable<object> script) : base(game) { this.script = script.GetEnumerator(); }
			public override void Update(GameTime gameTime)
			{
				// Does the loading thread's graphics work as it comes rather than once a frame, to keep the test short.
				for (Stopwatch frame = Stopwatch.StartNew(); !Loaded((GameLocic)Game) && frame.ElapsedMilliseconds < 200; )
					RunQueued.Invoke(null, null);
				// One script step per frame, so each yield return null waits a frame. Finished is
				// set before the clock is checked, so a script that ends late still counts.
				if ((Finished = !script.MoveNext()) || clock.Elapsed.TotalSeconds > 60)
					Game.Exit();
			}
		}

		// Starts the game through Program.RunProgram with the start's switches and gives the named script the game and the
		// keyboard's pressed keys. The script's driver joins the game on its thread through MonoGame's queue, and the device
		// is made windowed and without multisampling (see NewConfig) once the game has its GraphicsDeviceManager.
		internal static void Start(string script, string[] switches)
		{
			RuntimeHelpers.RunClassConstructor(MonoGameThreading.TypeHandle); // this thread is the game's
			Driver driver = null;
			new Thread(() =>
			{
				// Waits for the game's GraphicsDeviceManager. The handler must be in place before
				// the device is created, because it changes the device's settings.
				while (globals.graphics == null)
					Thread.Yield();
				globals.graphics.PreparingDeviceSettings += (sender, e) => { e.GraphicsDeviceInformation.PresentationParameters.IsFullScreen = false; e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 0; };
				while (globals.game == null)
					Thread.Yield();
				// The list of keys MonoGame's Keyboard reports as pressed. The scripts add and
				// remove keys in it to play key presses.
				object keys = typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				// A script is a private static method of this class taking the game and that key
				// list, found by its name.
				Action join = () => globals.game.Components.Add(driver = new Driver(globals.game, (IEnumerable<object>)typeof(GameStartTests).GetMethod(script, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { globals.game, keys })));
				// The driver is added on the game's thread, and this thread waits until it has
				// been.
				MonoGameThreading.GetMethod("BlockOnUIThread", BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(Action) }).Invoke(null, new object[] { join });
			}) { IsBackground = true }.Start();
			// RunProgram runs the game on this thread and returns when it exits. The helper thread
			// is a background one, so it never holds the process open.
			typeof(GameLocic).Assembly.GetType("SpaceGame.Program").GetMethod("RunProgram", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { switches });
			// A null driver means the script never joined the game.
			Assert.True(driver != null && driver.Finished, "time-out in " + globals.GameState);
		}

		static bool Loaded(GameLocic game)
		{
			return (bool)typeof(GameLocic).GetField("loadingComplete", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
		}

		/// <summary>
		/// The key is down for two frames and up on the third, so a game comparing each frame's
		/// keys with the last frame's sees the press and then the release.
		/// </summary>
		static IEnumerable<object> Press(List<Keys> keys, Keys key)
		{
			keys.Add(key);
			yield return null;
			yield return null;
			keys.Remove(key);
			yield return null;
		}

		static IEnumerable<object> MainScreen(GameLocic game)
		{
			bool intro = false;
			while (globals.GameState != GameStates._MainScreen_PC)
			{
				// The intro is only passed through, so it is noted on the way rather than checked
				// at the end.
				intro |= globals.GameState == GameStates._Intro;
				yield return null;
			}
			Assert.True(intro && Loaded(game));
			Assert.All(new object[] { game.battleScreen, game.briefingScreen, game.missionSelectionScreen, game.shipYardScreen,
				game.skirmishShipYardScreen, game.traderScreen, game.mainScreen_PC, globals.info_screen }, Assert.NotNull);
			Assert.Equal(State.WaitForMasterPlayer, game.mainScreen_PC.ScreenState);
		}

		// The first start: loading, intro, the main screen waiting for a key (in the language -lde chose), which asks for a new profile.
		static IEnumerable<object> FirstStart(GameLocic game, List<Keys> keys)
		{
			foreach (object step in MainScreen(game))
				yield return step;
			// In the game's own process, the command line is the one StartProcess gave it.
			Assert.Equal(Environment.GetCommandLineArgs().Contains("-lde") ? "Drücke eine beliebige Taste" : "Press any key", globals.strings["main_anyKey"]);
			foreach (object step in Press(keys, Keys.Enter))
				yield return step;
			Assert.Equal(State.NewProfile, game.mainScreen_PC.ScreenState);
		}

		// A first start that makes a profile as the new-profile view's Create button does, and waits for it to be saved.
		static IEnumerable<object> FirstStartMakingProfile(GameLocic game, List<Keys> keys)
		{
			foreach (object step in FirstStart(game, keys))
				yield return step;
			// Types "ace", the name that the profile file and SecondStart check.
			foreach (Keys key in new[] { Keys.A, Keys.C, Keys.E })
				foreach (object step in Press(keys, key))
					yield return step;
			var view = (NewProfileView)typeof(MainScreen_PC).GetField("my_newprofile_view", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.mainScreen_PC);
			// Called as the button's handler would be, with no sender.
			view.CreateAProfile(null, EventArgs.Empty);
			Assert.Equal(State.Menu, game.mainScreen_PC.ScreenState);
			// The profile is saved after the menu shows, so the script waits for its file. The
			// driver's 60 seconds bound the wait.
			while (!File.Exists(Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "Solar Struggle", "ace.profile")))
				yield return null;
		}

		// A later start: the main screen, on a key, loads the profile the config names.
		static IEnumerable<object> SecondStart(GameLocic game, List<Keys> keys)
		{
			foreach (object step in MainScreen(game))
				yield return step;
			// Enter is held until the screen leaves WaitForMasterPlayer, rather than for Press's
			// fixed frames.
			keys.Add(Keys.Enter);
			while (game.mainScreen_PC.ScreenState == State.WaitForMasterPlayer)
				yield return null;
			keys.Remove(Keys.Enter);
			// The config the first start left names the profile, so the key loads it instead of
			// asking for a new one.
			Assert.Equal(State.WaitForPlayerProfileLoaded, game.mainScreen_PC.ScreenState);
			while (game.mainScreen_PC.ScreenState == State.WaitForPlayerProfileLoaded)
				yield return null;
			Assert.Equal(State.Menu, game.mainScreen_PC.ScreenState);
			Assert.Equal("ace", globals.players[0].my_player_data.name);
		}

		// A config folder as GameLocic.readConfig writes it on a first start, but windowed (without a window manager SDL
		// cannot go full screen) and without multisampling (whose sample table Mesa's llvmpipe on arm64 can place out of
		// its shaders' reach beside .NET's large address reservation, a native crash)
		static string NewConfig()
		{
			// A fresh folder for each test, named with the Guid's 32 hex digits.
			string dir = Path.Combine(Path.GetTempPath(), "solarstruggle-start-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "Solar Struggle"));
			// One value per line. The first, the language, is what the German test reads back.
			File.WriteAllLines(Path.Combine(dir, "Solar Struggle", "config.ini"),
				new[] { "English", "1024", "768", "1.33", "False", "False", "True", "True", "True", "True", "NoProfile" });
			return dir;
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void FirstStartReachesTheMainScreenWithEverythingLoadedAndAKeyAsksForANewProfile(bool german)
		{
			string config = NewConfig();
			string ini = Path.Combine(config, "Solar Struggle", "config.ini");
			if (german) // with no config yet, the game writes it in the language the switch chose
				File.Delete(ini);
			StartProcess(config, nameof(FirstStart), german ? new[] { "-lde" } : new string[0]);
			Assert.Equal(german ? "German" : "English", File.ReadLines(ini).First());
			Directory.Delete(config, true);
		}

		[Fact]
		public void SecondStartLoadsTheProfileTheFirstMade()
		{
			string config = NewConfig();
			// Both starts share the config folder: the second loads what the first saved.
			StartProcess(config, nameof(FirstStartMakingProfile));
			StartProcess(config, nameof(SecondStart));
			Directory.Delete(config, true);
		}
	}
}

// Runs in a start's process (see GameStartTests.StartProcess) before its entry point, which it never reaches.
public static class StartupHook
{
	/// <summary>
	/// The runtime only calls Initialize on a type named StartupHook outside any namespace. If this
	/// class is moved into a namespace, the hook never runs.
	/// </summary>
	public static void Initialize()
	{
		string script = Environment.GetEnvironmentVariable(SolarStruggle.Tests.GameStartTests.ScriptVariable);
		if (script == null)
			return;
		// Skip(1) drops the program's own path, leaving the switches StartProcess passed.
		try { SolarStruggle.Tests.GameStartTests.Start(script, Environment.GetCommandLineArgs().Skip(1).ToArray()); }
		catch (Exception e) { Console.Error.WriteLine(e); Environment.Exit(1); }
		Console.Write(script + " played");
		Environment.Exit(0);
	}
}
