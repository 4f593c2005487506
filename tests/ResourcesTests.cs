using System;
using System.Linq;
using MiteRa.CommonTools.Localization;
using MiteRa.CommonTools.Pools;
using UnityEngine;
using Xunit;

// The data, placeholder art and prefabs of src/Resources, used through the game's own code.
public class ResourcesTests : GameTest {
	private static readonly string[] Levels = { "M1T1", "M1T2", "M1T3", "M2L1", "M2L2" };

	// Each pool key and the component its users look up on the object it hands out.
	private static readonly Tuple<string, Type>[] Pools = {
		Tuple.Create("SonarWave", typeof(SonarWave)),
		Tuple.Create("SonarWavePulsedTrace", typeof(SonarWavePulsedTrace)),
		Tuple.Create("SonarWaveTrace", typeof(SonarWaveTrace)),
		Tuple.Create("MineRing", typeof(MineRing)),
		Tuple.Create("MineCounter", typeof(GUIText)),
		Tuple.Create("Explosion", typeof(Explosion)),
		Tuple.Create("Torpedo", typeof(Torpedo)),
		Tuple.Create("DustGenerator", typeof(ParticleSystem)),
	};

	private static GameManager Boot() {
		MainCamera();
		GameObject go = Place("GameManager", typeof(GameManager));
		go.SetActive(true);
		return go.GetComponent<GameManager>();
	}

	private static void AssertNothingThrown() {
		Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("Exception") || line.StartsWith("Error"));
	}

	[Fact]
	public void GameManagerBootsFromTheResources() {
		Debug.isDebugBuild = true;
		GameManager game = Boot();
		Frames(2);

		Assert.Equal("M1T1", game.GetWorldFirstUnfinishedLevel(1));
		Assert.Equal("M2L1", game.GetWorldFirstUnfinishedLevel(2));
		Assert.All(Pools, pool => Assert.NotNull(GameObjectPool.GetInstance(pool.Item1)));
		// A debug build shows the first five pools' statistics every frame.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<GUIText>(), t => t.text.Contains("Pool<MineRing>"));
		AssertNothingThrown();
	}

	[Fact]
	public void ALevelSceneGetsTheHudBuiltFromThePrefabs() {
		EngineHost.Scenes.AddRange(Levels);
		EngineHost.PlaceScene = scene => MainCamera();
		GameManager game = Boot();
		Application.LoadLevel("M1T1");
		Frames(2);

		Assert.Equal("M1T1", Application.loadedLevelName);
		Assert.Equal(EndLevelCases.Live, game.LevelMainObjectiveStatus);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<GUIText>(), t => t.enabled && t.text == "10 / 10");
		HealthJauge health = UnityEngine.Object.FindObjectOfType<HealthJauge>();
		Assert.Equal(1f, health.renderer.material.GetFloat("_Fill"));
		Assert.NotNull(health.renderer.material.GetTexture("_SecondaryTex"));
		MineJauge mines = UnityEngine.Object.FindObjectOfType<MineJauge>();
		Assert.Equal(10, mines.GetComponentsInChildren<MineIndicator>().Length);
		GUITexture pause = GameObject.Find("PauseButton").GetComponent<GUITexture>();
		Assert.Equal(new Rect(0f, 0f, 84f, 84f), pause.pixelInset);
		AssertNothingThrown();
	}

	[Fact]
	public void EachPoolAllocatesAndDeallocatesItsObject() {
		Boot();
		Frames(1);

		foreach (Tuple<string, Type> entry in Pools) {
			GameObjectPool pool = GameObjectPool.GetInstance(entry.Item1);
			int allocated = pool.Allocated;
			GameObject go = pool.Allocate(Vector3.zero, Quaternion.identity);
			Assert.Contains(go.GetComponentsInChildren<Component>(), c => entry.Item2.IsInstanceOfType(c));
			Assert.Equal(allocated + 1, pool.Allocated);
			Frames(1);

			Assert.True(pool.Deallocate(go), entry.Item1);
			Assert.False(go.activeSelf);
			Assert.Equal(allocated, pool.Allocated);
		}
		AssertNothingThrown();
	}

	[Fact]
	public void L10nGivesFrenchTextsForFrAndEnglishOnesForDefault() {
		L10n.Language = "fr";
		Assert.Equal("Monde 1", L10n.GetText("world01"));
		Assert.Equal("Gagnez encore 1 étoile dans le monde précédent pour débloquer", string.Format(L10n.GetText("unlock_stars", 1), 1));

		L10n.Language = "default";
		Assert.Equal("World 1", L10n.GetText("world01"));
		Assert.Equal("Win 2 more stars in the previous world to unlock", string.Format(L10n.GetText("unlock_stars", 2), 2));
	}
}
