/*
 * Checks the game's content against its asset list and its source code. Every listed asset must
 * load through JadeContentManager as the listed type, and every content path and sound cue named
 * in string literals of the code must be in the list, or on disk when it has a file extension.
 * Both language files of strings must hold every key the code reads. The code is searched with
 * regular expressions over all .cs files of the given folders, so only literal names and a few
 * known ways of building names are found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Xunit;
using ZalnoVia.XnaUtilities;

namespace SolarStruggle.Tests
{
	/// <summary>
	/// Tests in the same xUnit collection do not run in parallel with each other.
	/// </summary>
	[Collection("GraphicsDevice")]
	public class ContentTests
	{
		static string Repo([CallerFilePath] string file = "")
		{
			// The compiler fills in this source file's path, and two folders above its folder is
			// the repository root.
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
		}

		static readonly string Source = Path.Combine(Repo(), "005_SpaceGame", "Content");

		// Type and path of each line of the asset list.
		static IEnumerable<string[]> Assets()
		{
			// Text after '#' is dropped and the rest is split on whitespace; blank and
			// comment-only lines give fewer than two words and are skipped, so f[0] is the type
			// and f[1] the path.
			return File.ReadLines(Path.Combine(Source, "assets.txt"))
				.Select(l => l.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
				.Where(f => f.Length > 1);
		}

		static string Code(string folder)
		{
			// Build output under obj and bin is left out; the check matches only forward-slash
			// separators.
			return string.Join("\n", Directory.GetFiles(Path.Combine(Repo(), folder), "*.cs", SearchOption.AllDirectories)
				.Where(f => !f.Contains("/obj/") && !f.Contains("/bin/")).Select(File.ReadAllText));
		}

		static string Normal(string path)
		{
			// Doubled backslashes, as written inside C# literals, and single ones both become '/',
			// and resolving against the root '/' removes '.' and '..', so different spellings of
			// one path compare equal.
			return Path.GetFullPath(path.Replace("\\\\", "/").Replace('\\', '/'), "/");
		}

		[Fact]
		public void EveryListedAssetLoadsThroughTheGamesContentManagerAsItsType()
		{
			using Game game = new Game();
			new GraphicsDeviceManager(game);
			// One frame is run so that the graphics device exists before textures and models are
			// loaded.
			game.RunOneFrame();
			JadeContentManager content = new JadeContentManager(game.Services);
			// Cue lines are not loaded; the next test checks them by name only. StartsWith lets a
			// listed type match a loaded type whose name begins with it.
			foreach (string[] f in Assets().Where(f => f[0] != "Cue"))
				Assert.True(content.Load<object>("Content/" + f[1]).GetType().Name.StartsWith(f[0]), f[1]);
		}

		[Fact]
		public void AssetListNamesEveryContentPathAndCueTheCodeLoads()
		{
			HashSet<string> listed = Assets().Select(f => Normal("Content/" + f[1])).ToHashSet();
			List<string> paths = new List<string>();
			foreach (string part in new[] { "001_torravan20Storage", "002_ZalnoViaXnaUtilities", "004_Data", "005_SpaceGame/src" })
			{
				string code = Code(part);
				// Takes every string literal that starts with Content or content followed by a
				// slash or backslash.
				paths.AddRange(Regex.Matches(code, @"""([Cc]ontent[\\/][^""]*)""").Select(m => m.Groups[1].Value));
				// A folder held in a variable and the names added to it: skirmish_base_path + "slot_armor".
				foreach (Match folder in Regex.Matches(code, @"(\w+)\s*=\s*@?""([Cc]ontent[^""]*[\\/])""\s*;"))
					paths.AddRange(Regex.Matches(code, @"\b" + folder.Groups[1].Value + @"\s*\+\s*""(\w[^""]*)""").Select(m => folder.Groups[2].Value + m.Groups[1].Value));
			}
			// A path ending in a separator is a folder prefix and is skipped. A path with an
			// extension must exist as a file beside the test assembly; one without must be in the
			// asset list.
			string[] missing = paths.Where(p => !p.EndsWith("/") && !p.EndsWith("\\")).Where(p => Path.HasExtension(p)
				? !File.Exists(Path.Combine(AppContext.BaseDirectory, p.Replace('\\', '/')))
				: !listed.Contains(Normal(p))).Distinct().ToArray();
			Assert.Empty(missing);

			// Cues: SoundBank.PlayCue throws for a name the sound bank lacks. Radio messages and mission endings get the language's number.
			List<string> cues = new List<string>();
			// Group 2 is the literal cue name and group 3 a '+' right after it. For
			// playRadioMessage("x") the cues x_0 and x_1 are required; for PlayCue("x" + ...) they
			// are x0 and x1.
			foreach (Match m in Regex.Matches(Code("005_SpaceGame/src"), @"(PlayCue|Play3DCue|playRadioMessage)\s*\(\s*""(\w+)""\s*(\+?)"))
				cues.AddRange(m.Groups[1].Value == "playRadioMessage" ? new[] { m.Groups[2].Value + "_0", m.Groups[2].Value + "_1" }
					: m.Groups[3].Value == "+" ? new[] { m.Groups[2].Value + "0", m.Groups[2].Value + "1" } : new[] { m.Groups[2].Value });
			Assert.Empty(cues.Where(c => !listed.Contains(Normal("Content/Audio/" + c))).Distinct());
		}

		[Fact]
		public void BothStringsFilesHoldEveryKeyTheCodeReads()
		{
			string code = Code("005_SpaceGame/src");
			// In each match only one of the three groups captures, so joining all three gives that
			// match's key.
			List<string> keys = Regex.Matches(code, @"(?:getString|strings|setSubTitle|setMessage|setFormatedMessage)\s*[(\[]\s*""(\w[^""]*)""\s*[)\],]"
				+ @"|(?:NameIdentfier|DescriptionIdentifier)\s*=\s*""(\w[^""]*)""|FadeOut\s*\([^,()]*,\s*""(\w[^""]*)""")
				.Select(m => m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value).ToList();
			// Keys built at run time: award names and descriptions, mission names, credits groups.
			foreach (Match award in Regex.Matches(code, @"""\d+:(\w+)"""))
				keys.AddRange(new[] { "awardname_" + award.Groups[1].Value, "awarddesc_" + award.Groups[1].Value });
			// Each class MissionNN needs a name key: Mission07 requires mission07_name.
			keys.AddRange(Regex.Matches(code, @"class Mission(\d\d)\b").Select(m => "mission" + m.Groups[1].Value + "_name"));
			// A credits line "+xyz" names a group and requires the key creditsgroup_xyz.
			keys.AddRange(File.ReadLines(Path.Combine(Source, "credits.txt")).Where(l => l.StartsWith("+")).Select(l => "creditsgroup_" + l.Substring(1)));
			foreach (string language in new[] { "english", "german" })
			{
				// Read as GameLocic.readStrings does: a line without '=' or a key twice stops the game.
				Dictionary<string, string> strings = File.ReadLines(Path.Combine(Source, "Strings", language + ".txt"))
					.ToDictionary(l => l.Split('=')[0], l => l.Split('=')[1]);
				Assert.Empty(keys.Where(k => !strings.ContainsKey(k)).Distinct());
			}
		}
	}
}
