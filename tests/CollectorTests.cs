/*
 * Drives the host game through the same text commands the console example reads, with one game
 * shared by every test, so state builds up from test to test. Each test's constructor resets the
 * weather and removes wards, but stations placed earlier stay in the world, keep their repeating
 * calls and advance whenever a later test waits. Every place opens a new zone further along x, so
 * a test reaches only its own newest station through Game.m_station, and counts new drops as the
 * growth of the world list.
 */
using System.IO;
using System.Linq;
using CrystalCollector;
using Example;
using UnityEngine;
using Xunit;
using Collector = CrystalCollector.CrystalCollector;

namespace Tests;

// One game for all tests, started as the example starts it, after a user set the cap in the config file.
public class CollectorTests
{
	private const string Config = $"BepInEx/config/{Plugin.GUID}.cfg";

	static CollectorTests()
	{
		Directory.CreateDirectory("BepInEx/config");
		// The file is written before the game starts, so Bind finds MaxCrystals = 3 and appends
		// the missing SecondsPerCrystal default. Replacing the whole file on each run keeps that
		// default from piling up.
		File.WriteAllText(Config, "[General]\nMaxCrystals = 3\n");
		Game.Start();
	}

	public CollectorTests()
	{
		Game.Run("env Clear");
		Game.Run("ward off");
	}

	private static Collector Place(string biome, float seconds)
	{
		Game.Run("place " + biome);
		Game.Run($"wait {seconds}");
		return Game.m_station;
	}

	[Fact]
	public void LoadReadsTheEditedSettingAndWritesTheDefault()
	{
		// The 3 comes from the file written above, and the 10 is the default that Bind fell back
		// on.
		Assert.Equal((3, 10f), (Plugin._maxCrystal.Value, Plugin._secPerUnit.Value));
		Assert.Contains("SecondsPerCrystal = 10", File.ReadAllText(Config));
		Assert.Equal("Not connected", Localization.instance.Localize("$bcc_crystalcollector_notconnected"));
	}

	[Fact]
	public void SceneStartRegistersTheEffectsAndTheStationInTheHammer()
	{
		Assert.All(new[] { "bcc_sfx_build_hammer_wood", "bcc_sfx_rock_hit", "bcc_sfx_wood_destroyed", "bcc_vfx_Place_spinningwheel", "bcc_vfx_SawDust", "bcc_crystalcollector" }, name => Assert.NotNull(ZNetScene.instance.GetPrefab(name)));
		Assert.Equal("bcc_crystalcollector at piece_workbench: 5 SurtlingCore, 16 Iron, 36 ElderBark, 22 FineWood, 80 Stone", Game.Run("pieces"));
		Assert.All(Plugin._crystalCollector.GetComponent<Piece>().m_resources, requirement => Assert.True(requirement.m_recover));
		Collector collector = Plugin._crystalCollector.GetComponent<Collector>();
		Assert.Equal((3, 10f, Heightmap.Biome.Mountain | Heightmap.Biome.DeepNorth), (collector.m_maxCrystal, collector.m_secPerUnit, collector.m_biome));
	}

	[Fact]
	public void GameShadersReplaceTheBundleCopiesOnInactiveChildrenToo()
	{
		Shader[] shaders = Plugin._crystalCollector.GetComponentsInChildren<Renderer>(includeInactive: true).Select(renderer => renderer.sharedMaterials[0].shader).ToArray();
		// The active model, the two inactive ones, and one renderer on a shader that is none of the three.
		Assert.Equal(new[] { true, true, true, false }, shaders.Select(shader => shader == Shader.Find("Custom/Piece")));
		Assert.Equal("Standard", shaders[3].name);
	}

	[Fact]
	public void MountainStationCollectsWithGameTime()
	{
		Assert.Equal(1, Place("Mountain", 20).GetLevel());
	}

	[Fact]
	public void CollectingStopsAtTheConfiguredMost()
	{
		// 300 seconds would make 30 crystals at 10 seconds each, but the level stops at the
		// configured 3.
		Assert.Equal(3, Place("Mountain", 300).GetLevel());
		Assert.Equal("Crystal Collector\n( Full, 3 / 3 ) <color=orange></color>\n[<color=yellow><b>E</b></color>] Extract crystals", Game.Run("hover"));
	}

	[Fact]
	public void SnowstormTimeCountsOnceItEndsAndTheRemainderIsDropped()
	{
		Game.Run("env SnowStorm");
		Collector station = Place("Mountain", 25);
		Assert.Equal("Crystal Collector\n( Snowstorm, 0 / 3 ) ", Game.Run("hover"));
		Game.Run("env Clear");
		Game.Run("wait 5");
		// 25 to 27 stored seconds give two crystals, and a whole unit is left to wait.
		Assert.Equal(2, station.GetLevel());
		Assert.Contains("<color=orange>( 00:10 )</color>", Game.Run("hover"));
	}

	[Fact]
	public void WrongBiomeCollectsNothingAndLeavesTheUseUnhandled()
	{
		Place("Meadows", 60);
		Assert.Equal("Crystal Collector\n( Wrong area, 0 / 3 ) ", Game.Run("hover"));
		Assert.StartsWith("handled: False", Game.Run("use"));
	}

	[Fact]
	public void StationOfAnotherPeerGainsNothingHereAndShowsNoCountdown()
	{
		// Raising the owner by one makes IsOwner false, so this peer gains nothing for the
		// station. The id is drawn below long.MaxValue, so the increment cannot overflow.
		Place("Mountain", 0).m_nview.GetZDO().m_owner++;
		Game.Run("wait 60");
		Assert.Equal("Crystal Collector\n( Collecting, 0 / 3 ) <color=orange></color>", Game.Run("hover"));
	}

	[Fact]
	public void HoverShowsStatusLevelCountdownAndPrompt()
	{
		Place("Mountain", 20);
		Assert.Matches(@"^Crystal Collector\n\( Collecting, 1 / 3 \) <color=orange>\( 00:0[45] \)</color>\n\[<color=yellow><b>E</b></color>\] Extract crystals$", Game.Run("hover"));
	}

	[Fact]
	public void UseUnderAnotherWardOrHeldTakesNothing()
	{
		Collector station = Place("Mountain", 300);
		Game.Run("ward on");
		// Under another peer's ward, hover shows only the name and the denial. A plain use still
		// counts as handled and a held use does not, but neither one takes crystals.
		Assert.Equal("Crystal Collector\nYou have no access", Game.Run("hover"));
		Assert.True(station.Interact(null, false, false));
		Game.Run("ward off");
		Assert.False(station.Interact(null, true, false));
		Assert.Equal(3, station.GetLevel());
	}

	[Fact]
	public void UseDropsEachCrystalAtTheOutputAndEmptiesTheStation()
	{
		Collector station = Place("Mountain", 300);
		int before = Object.s_instances.Count;
		Assert.True(station.Interact(null, false, false));
		// Instantiate appends each new root to the world list, so everything past the earlier
		// count came from this use. In order, these are the two pick effects, then one crystal per
		// unit, each 0.25 higher than the last.
		GameObject[] dropped = Object.s_instances.Skip(before).ToArray();
		Assert.Equal(new[] { "sfx_pickable_pick(Clone)", "vfx_pickable_pick(Clone)", "Crystal(Clone)", "Crystal(Clone)", "Crystal(Clone)" }, dropped.Select(o => o.name));
		Assert.Equal(new[] { 0f, 0.25f, 0.5f }, dropped.Skip(2).Select(o => o.transform.position.y));
		Assert.Equal("showing: _enabled; CollectorHigh active=True activef=1", Game.Run("look"));
	}

	[Fact]
	public void LookShowsWorkingThenFullOnTheActiveModelOnly()
	{
		Collector station = Place("Mountain", 20);
		Assert.Equal("showing: _enabled _notEmpty; CollectorHigh active=True activef=1", Game.Run("look"));
		// The second animator sits on an inactive model, which the look command leaves out, and
		// its flag stays false.
		Assert.False(station.m_animators[1].GetBool("active"));
		Game.Run("wait 300");
		Assert.Equal("showing: _full; CollectorHigh active=False activef=0", Game.Run("look"));
	}

	[Fact]
	public void StateObjectsFollowTheLevel()
	{
		// Meadows gains nothing, so the level moves only by hand, from 0 to 3 with the cap at 3.
		// Nothing shows at 0, then _notEmpty at 1, _halfEmpty at 2 and _full at 3.
		Collector station = Place("Meadows", 0);
		foreach (string shown in new[] { "", "_notEmpty", "_halfEmpty", "_full" })
		{
			station.UpdateEffects();
			Assert.Equal($"showing: {shown}; CollectorHigh active=False activef=0", Game.Run("look"));
			station.IncreaseLevel(1);
		}
	}
}
