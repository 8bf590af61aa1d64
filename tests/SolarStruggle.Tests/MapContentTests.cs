/*
 * Checks built map content against the game's scenario sources. Each source file that assigns
 * mapFile becomes one test case, and its map is loaded through JadeContentManager. Every marker,
 * ship and planet that the code asks for by name must be in that map. IDs the scenarios compose at
 * run time come from BuiltLookups, whose ranges depend on how many ships of a given ID the map
 * holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using MapSerializing;
using SpaceGame;
using Xunit;
using ZalnoVia.XnaUtilities;

namespace SolarStruggle.Tests
{
	[Collection("GraphicsDevice")]
	public class MapContentTests
	{
		static string Src([CallerFilePath] string file = "")
		{
			// CallerFilePath is this file's compile-time path; two levels up from
			// tests/SolarStruggle.Tests is the folder holding 005_SpaceGame.
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..", "005_SpaceGame", "src"));
		}

		// Every scenario that names a map (mapFile = "Content\\Maps\\missionNN").
		public static IEnumerable<object[]> Scenarios()
		{
			return Directory.GetFiles(Src(), "*.cs", SearchOption.AllDirectories)
				.Where(f => Regex.IsMatch(File.ReadAllText(f), @"mapFile\s*=")).Select(f => new object[] { Path.GetRelativePath(Src(), f) });
		}

		static IEnumerable<string> Run(string prefix, int first, int last)
		{
			// The range is inclusive, so Run("Marker WP", 1, 23) gives WP1 to WP23. Math.Max turns
			// last < first into an empty list, where Enumerable.Range would throw on a negative
			// count.
			return Enumerable.Range(first, Math.Max(0, last - first + 1)).Select(i => prefix + i);
		}

		// The ids the scenarios build at run time ("WP" + curWP0 up to WP23, "DefensePosition" + i for each defender, ...)
		// and the planets the intro finds by name.
		static IEnumerable<string> BuiltLookups(string map, MapCache cache)
		{
			switch (map)
			{
				case "intro": return Run("Ship LaunchShip", 1, 8).Concat(Run("Marker LaunchShipDestination", 1, 8)).Concat(new[] { "Planet Earth", "Planet Europa" });
				case "mission04": return Run("Marker WP", 1, 23);
				case "mission07": return Run("Marker DefensePosition", 0, cache.GetShipsByID("OutlawsDefense").Count - 1);
				case "mission10": return Run("Marker Artifact_WP", 1, cache.GetShipsByID("KonsortiumTransporter").Count);
				default: return new string[0];
			}
		}

		[Theory]
		[MemberData(nameof(Scenarios))]
		public void BuiltMapHoldsEverythingItsScenarioLooksUp(string scenario)
		{
			string code = File.ReadAllText(Path.Combine(Src(), scenario));
			// \\+ matches one or more backslashes, so the name is found whether the path is
			// written as a verbatim or an escaped string.
			string map = Regex.Match(code, @"mapFile\s*=\s*@?""Content\\+Maps\\+(\w+)""").Groups[1].Value;
			MapCache cache = new JadeContentManager(new GameServiceContainer()).Load<MapCache>(@"Content\Maps\" + map);

			IEnumerable<string> lookups = Regex.Matches(code, @"Get(Marker|Ship|Ships)ByID\s*\(\s*""(\w+)""\s*\)")
				.Select(m => m.Groups[1].Value.TrimEnd('s') + " " + m.Groups[2].Value).Concat(BuiltLookups(map, cache));
			// Substring(7) strips "Marker " or "Planet " and Substring(5) strips "Ship ";
			// GetShipsByID lookups arrive here as Ship after TrimEnd.
			string[] missing = lookups.Where(l => l.StartsWith("Marker") ? cache.GetMarkerByID(l.Substring(7)) == null
				: l.StartsWith("Planet") ? !cache.Planets.Any(p => p.objectID == l.Substring(7)) : cache.GetShipByID(l.Substring(5)) == null).Distinct().ToArray();
			Assert.Empty(missing);
			// map.Planets[9]: the intro shows its planets by index.
			Assert.All(Regex.Matches(code, @"map\.Planets\[(\d+)\]"), m => Assert.InRange(int.Parse(m.Groups[1].Value), 0, cache.Planets.Count - 1));
			// spawnShip turns a ship's model name into its ShipType.
			Assert.All(cache.Ships, s => Assert.True(SpaceShip.ShipTypes.ContainsKey(s.modelName), s.objectID + " " + s.modelName));
		}
	}
}
