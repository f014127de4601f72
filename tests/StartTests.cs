/*
 * Checks what the host sees once the main scene is up: the figure pool, each spawning strategy,
 * reloading on Space, and a long run with talking on, where figures link and gather into labelled
 * tribes. Each test opens the scene through Scene.Open, changes settings in its configure
 * callback, and then moves time on by frames or seconds. The click test changes a setting after
 * opening, so the change applies to the next click.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class StartTests
{
    [Fact]
    public void StartLoadsTheMainSceneWithItsPoolAndPaintsTheBackground()
    {
        var manager = Scene.Open();
        var design = Player.Design.EntityManagerDesignSettings;
        Assert.Empty(Object.FindObjectsOfType<Preload>());
        // The pool holds 200 figures and 20 start active. Inactive figures wait 10 units past the
        // top-right bounds.
        Assert.Equal(200, Scene.Figures.Length);
        Assert.Equal(20, Scene.Active.Length);
        Assert.All(Scene.Figures, x =>
            Assert.Same(x.transform, Scene.Private<SpriteRenderer>(x, "_outerCircleSpriteRenderer").transform.parent));
        Assert.All(Scene.Figures.Where(x => !x.IsActive), x =>
            Assert.Equal(new Vector2(design.MaxXBound + 10f, design.MaxYBound + 10f), (Vector2)x.transform.position));
        Assert.All(Scene.Active, x => Assert.InRange(x.transform.position.x, design.MinXBound, design.MaxXBound));
        // A volume of 0.1 matches 20 active out of 200. The same ratio is checked again later at
        // 23/200.
        Assert.Equal(0.1f, manager.GetComponent<AudioSource>().volume, 5);
        var texture = (Texture2D)Object.FindObjectsOfType<PaintTexture>().Single().GetComponent<Renderer>().material.mainTexture;
        Assert.Equal(Player.Graphic.EntityManagerGraphicSettings.BackgroundColor, texture.GetPixel(5, 300));
    }

    [Fact]
    public void SpaceLoadsAFreshMainScene()
    {
        var first = Scene.Open();
        // The link gives the old scene a tribe. Every figure then having a null CurrentTribe shows
        // that the reload starts from nothing.
        Scene.Pair(first, Scene.Active[0], Scene.Active[1], "dog");
        Input.PressKey(KeyCode.Space);
        Scene.Frames(2);
        Assert.NotSame(first, Object.FindObjectsOfType<EntityManager>().Single());
        Assert.Equal(200, Scene.Figures.Length);
        Assert.All(Scene.Figures, x => Assert.Null(x.CurrentTribe));
    }

    [Fact]
    public void EveryFewSecondsSpawnsOneAtTheStartThenOneEachFixedOrRandomInterval()
    {
        Scene.Open(configure: () =>
            Player.Design.EntityManagerDesignSettings.SpawningStrategy = SpawningStrategies.EveryFewSeconds);
        // One figure spawns at the start, making 21 active; five seconds then add two more.
        Assert.Equal(21, Scene.Active.Length);
        Scene.Seconds(5f);
        Assert.Equal(23, Scene.Active.Length);
        // Volume follows the share of active figures: 23/200.
        Assert.Equal(23f / 200f, Object.FindObjectsOfType<AudioSource>().Single().volume, 5);

        Scene.Open(configure: () =>
        {
            Player.Design.EntityManagerDesignSettings.SpawningStrategy = SpawningStrategies.EveryFewSeconds;
            Player.Design.EntityManagerDesignSettings.RandomizeSpawnIntervals = true;
            Player.Design.EntityManagerDesignSettings.MaxSpawnInterval = 1.5f;
        });
        Scene.Seconds(5f);
        // With random intervals of up to 1.5 s, the range 24 to 26 leaves room for the random
        // draws.
        Assert.InRange(Scene.Active.Length, 24, 26);
    }

    [Fact]
    public void SpawnEveryFrameAddsOneFigureEachFrame()
    {
        Scene.Open(configure: () =>
            Player.Design.EntityManagerDesignSettings.SpawningStrategy = SpawningStrategies.SpawnEveryFrame);
        var active = Scene.Active.Length;
        Scene.Frames(3);
        Assert.Equal(active + 3, Scene.Active.Length);
    }

    [Fact]
    public void ClickSpawnsAtTheMousePositionOrOnAFreeCell()
    {
        Scene.Open();
        var before = Scene.Active;
        // Screen point (160, 90) maps to world (-2.5·640/360, -2.5), and the figure spawns exactly
        // there.
        Input.Click(new Vector3(160f, 90f));
        Scene.Frames(1);
        var spawned = Scene.Active.Except(before).Single();
        Assert.Equal((Vector2)Camera.main.ScreenToWorldPoint(new Vector3(160f, 90f)), (Vector2)spawned.transform.position);
        Assert.Equal(new Vector2(-640f / 360f * 2.5f, -2.5f), (Vector2)spawned.transform.position);

        // This is set after opening, so it affects the next click. A figure still spawns, giving
        // 22 active, but its position is not checked.
        Player.Design.EntityManagerDesignSettings.SpawnOnMousePosition = false;
        Input.Click(new Vector3(160f, 90f));
        Scene.Frames(1);
        Assert.Equal(22, Scene.Active.Length);
    }

    [Fact]
    public void FiguresTalkLinkAndGatherIntoLabelledTribes()
    {
        // With quiet off, figures talk and spawn on their own for a simulated minute.
        Scene.Open(quiet: false);
        Scene.Seconds(60f);
        var counter = Object.FindObjectsOfType<TextMeshProUGUI>().Single(x => x.name == "EntitiesCounter");
        Assert.Matches(@"^Entities: \d+\nTribes: \d+\nTribe RGBA\(.*\): \d+$", counter.text);
        var links = Scene.Figures.SelectMany(x => x.ConnectedTo).ToList();
        Assert.NotEmpty(links);
        Assert.All(links, x =>
        {
            // Each link has a mirror entry on the other figure that shares one two-point line.
            // Their point indices are 0 and 1, so they sum to 1.
            var back = x.Key.ConnectedTo.Values.Single(y => y.ConnectionLine == x.Value.ConnectionLine);
            Assert.Equal(1, back.PointIndexInLine + x.Value.PointIndexInLine);
            Assert.Equal(2, x.Value.ConnectionLine.points3.Count);
            Assert.InRange(x.Value.Strength, Player.Design.EntityDesignSettings.LikeabilityFloor, 1f);
        });
        var tribes = Scene.Figures.Select(x => x.CurrentTribe).Where(x => x != null).Distinct().ToList();
        Assert.NotEmpty(tribes);
        // Only tribes with a visible label are checked. A visible label shows the core synset's
        // first word, followed by the member count in brackets.
        Assert.All(tribes.Where(x => x.SynSetText.enabled), x =>
            Assert.Equal($"{x.CoreSynSet.word[0]}({x.TribeStrength})", x.SynSetText.text));
        Assert.Contains(tribes, x => Regex.IsMatch(x.SynSetText.text, @"^\w+\(\d+\)$") && x.SynSetText.enabled);
    }
}
