/*
 * Checks how tribes form, take members from one another, keep their place and size, draw frames
 * and labels, and dissolve. Most tests open a quiet scene and link active figures by hand through
 * Scene.Pair, which calls EntityManager.Connect. Where each figure ends up follows from how the
 * link's strength compares with the ties the two figures already have, and from whether the link's
 * core lies above or below an existing core. Free colours and centre anchors sit in private lists
 * on the manager, read by reflection, so the tests can see a dissolved tribe give them back.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class TribeTests
{
    /// <summary>
    /// Ten cores, one for each pair of the 20 active figures.
    /// </summary>
    private static readonly string[] Cores = { "carnivore", "tool", "city", "food", "plant", "bird", "person", "cell", "people", "region" };

    /// <summary>
    /// The manager's private list of tribe colours not yet in use.
    /// </summary>
    private static List<Color> Colours(EntityManager manager) => Scene.Private<List<Color>>(manager, "_availableTribeColor");

    [Fact]
    public void TwoLooseFiguresFormATribeOnTheirLeastCommonSynSet()
    {
        var manager = Scene.Open();
        var f = Scene.Active;
        // Pairs f0–f1 through f18–f19, each on its own core.
        var tribes = Cores.Select((x, i) => Scene.Pair(manager, f[2 * i], f[2 * i + 1], x)).ToList();
        var tribe = tribes[0];
        Assert.Same(Scene.Noun(manager, "carnivore"), tribe.CoreSynSet);
        Assert.Equal(new[] { f[0], f[1] }, tribe.TribeEntities);
        // Ten tribes take every configured tribe colour, which leaves the free list empty.
        Assert.Equal(Player.Graphic.EntityGraphicSettings.TribeColors.OrderBy(x => x.ToString()),
            tribes.Select(x => x.TribeColor).OrderBy(x => x.ToString()));
        Assert.Empty(Colours(manager));

        var a = f[0].ConnectedTo[f[1]];
        var b = f[1].ConnectedTo[f[0]];
        Assert.Same(a.ConnectionLine, b.ConnectionLine);
        // Both ends share one line. The first figure holds point 0 and the second holds point 1,
        // each at its figure's position.
        Assert.Equal((0, 1), (a.PointIndexInLine, b.PointIndexInLine));
        Assert.Equal(new[] { f[0].transform.position, f[1].transform.position }, a.ConnectionLine.points3);

        // A second link between the same pair changes nothing.
        manager.Connect(f[1], f[0], 1f, Scene.Noun(manager, "dog"), "dog", "dog");
        Assert.Single(f[0].ConnectedTo);
        Assert.Same(tribe, f[1].CurrentTribe);
    }

    [Fact]
    public void LooseFiguresJoinATribeOfTheirCoreOrOneWhoseCoreIsAbove()
    {
        var manager = Scene.Open();
        var f = Scene.Active;
        var tribe = Scene.Pair(manager, f[0], f[1], "carnivore");
        // A second pair on the same core joins the existing tribe rather than founding a new one,
        // giving four members.
        Scene.Pair(manager, f[2], f[3], "carnivore");
        Assert.Equal(new[] { f[0], f[1], f[2], f[3] }, tribe.TribeEntities);

        // Dog lies below carnivore in the noun hierarchy, so f4 joins. Animal lies above
        // carnivore, so f5 stays loose.
        Scene.Pair(manager, f[4], f[0], "dog");
        Assert.Same(tribe, f[4].CurrentTribe);
        Scene.Pair(manager, f[5], f[0], "animal");
        Assert.Null(f[5].CurrentTribe);
    }

    [Fact]
    public void AMemberLeavesWithALooseFigureOnlyForAStrongerLink()
    {
        var manager = Scene.Open();
        var f = Scene.Active;
        var old = Scene.Pair(manager, f[0], f[1], "carnivore");
        // At 0.8 the link is weaker than f0's 0.9 tie, so f0 stays in its tribe and f2 stays
        // loose. At 0.95 the link is stronger, so f0 leaves with f3 into a new tribe on city.
        Scene.Pair(manager, f[0], f[2], "tool", 0.8f);
        Assert.Same(old, f[0].CurrentTribe);
        Assert.Null(f[2].CurrentTribe);

        var tribe = Scene.Pair(manager, f[0], f[3], "city", 0.95f);
        Assert.Equal("city", tribe.CoreSynSet.word[0]);
        Assert.Same(tribe, f[3].CurrentTribe);
        // The old tribe, left with one member, releases it and gives back its colour.
        Assert.Null(f[1].CurrentTribe);
        Assert.Contains(old.TribeColor, Colours(manager));

        // So it does when the member moves to a tribe that already has this link's core.
        var left = Scene.Pair(manager, f[4], f[5], "carnivore");
        // The link's core, city, already has a tribe, so f4 and f6 both join it and f5 is
        // released.
        Scene.Pair(manager, f[4], f[6], "city", 0.95f);
        Assert.Same(tribe, f[6].CurrentTribe);
        Assert.Null(f[5].CurrentTribe);
        Assert.Contains(left.TribeColor, Colours(manager));
    }

    [Fact]
    public void MembersOfTwoTribesMoveByHowTheLinkComparesToTheirTies()
    {
        var manager = Scene.Open();
        var f = Scene.Active;
        // Free tribe centres. A dissolved tribe's centre comes back to this list.
        var anchors = Scene.Private<List<Vector2>>(manager, "_possibleTribeCenter");
        Scene.Pair(manager, f[0], f[1], "carnivore");
        Scene.Pair(manager, f[2], f[3], "tool");
        // At 0.95 the link beats both 0.9 ties, so both figures leave their tribes and form a city
        // tribe together, releasing f1 and f3.
        var both = Scene.Pair(manager, f[0], f[2], "city", 0.95f);
        Assert.Equal(new[] { f[0], f[2] }, both.TribeEntities);
        Assert.Null(f[1].CurrentTribe);
        Assert.Null(f[3].CurrentTribe);

        var strong = Scene.Pair(manager, f[4], f[5], "carnivore", 0.99f);
        var weak = Scene.Pair(manager, f[6], f[7], "animal", 0.8f);
        // A 0.85 link is above f6's 0.8 tie but below f5's 0.99 tie, and it leaves f6 in its own
        // tribe.
        Scene.Pair(manager, f[6], f[5], "cell", 0.85f);
        Assert.Same(weak, f[6].CurrentTribe);

        // At 0.9 on dog, which lies below the strong tribe's carnivore core, f6 moves over. Weak
        // is left with only f7 and dissolves: its colour and centre go back to the pools and its
        // label is no longer among the live texts.
        Scene.Pair(manager, f[6], f[4], "dog", 0.9f);
        Assert.Same(strong, f[6].CurrentTribe);
        Assert.Null(f[7].CurrentTribe);
        Assert.Contains(weak.TribeColor, Colours(manager));
        Assert.Contains(weak.TribeCenter, anchors);
        Assert.DoesNotContain(weak.SynSetText, Object.FindObjectsOfType<TextMeshProUGUI>());

        // Two members that both move to a tribe of this link's core leave no one behind.
        Scene.Pair(manager, f[8], f[9], "tool");
        Scene.Pair(manager, f[10], f[11], "plant");
        Scene.Pair(manager, f[8], f[10], "city", 0.95f);
        Assert.Same(both, f[10].CurrentTribe);
        Assert.Null(f[9].CurrentTribe);
        Assert.Null(f[11].CurrentTribe);
    }

    /// <summary>
    /// Builds a white tribe directly, at a chosen centre, with the word's synset as core and a new
    /// label instance.
    /// </summary>
    private static Tribe NewTribe(EntityManager manager, Vector2 center, string word) => new Tribe(Color.white, center,
        Scene.Noun(manager, word), Object.Instantiate(Player.General.EntityManagerSettings.SynSetTextPrefab), Camera.main,
        Object.FindObjectsOfType<PaintTexture>().Single(), Player.Design.EntityManagerDesignSettings, Player.General.EntityManagerSettings);

    [Fact]
    public void ATribeStaysInsideTheBounds()
    {
        var manager = Scene.Open();
        // A centre past the bounds is pulled in: (8.4, 4.5) becomes (7, 3.1), and its mirror
        // (-8.4, -4.5) becomes (-7, -3.1).
        Scene.Near(new Vector2(7f, 3.1f), NewTribe(manager, new Vector2(8.4f, 4.5f), "dog").TribeCenter);
        var corner = NewTribe(manager, new Vector2(-8.4f, -4.5f), "dog");
        Scene.Near(new Vector2(-7f, -3.1f), corner.TribeCenter);

        var tribe = NewTribe(manager, new Vector2(0f, 0f), "dog");
        tribe.Join(Scene.Active[0]);
        tribe.Join(Scene.Active[1]);
        var before = Scene.Active[0].transform.position;
        // Moving the centre is clamped the same way, from (20, -1) to (7, -1). Within 0.6 s the
        // members have moved by the full offset.
        tribe.ChangeCenter(new Vector2(20f, -1f));
        Scene.Near(new Vector2(7f, -1f), tribe.TribeCenter);
        Scene.Seconds(0.6f);
        Scene.Near(before + new Vector3(7f, -1f), Scene.Active[0].transform.position);

        // Two hundred random picks all land inside the territory.
        for (var i = 0; i < 200; i++) Assert.True(tribe.IsInTerritory(tribe.GetPositionInTerritory()));

        // Grown against the left and bottom bounds, the radius shrinks there as at the right and top.
        foreach (var figure in Scene.Figures.Skip(100).Take(10)) corner.Join(figure);
        // At the centre, ten members give radius 1.2 (see the next test), but the corner tribe
        // stays at (1, 1).
        Scene.Near(new Vector2(1f, 1f), corner.TribeRadius);
    }

    [Fact]
    public void JoinGrowsTheRadiusInStepsAndShowsTheEmblemAtTwenty()
    {
        var manager = Scene.Open();
        var tribe = NewTribe(manager, new Vector2(0f, 0f), "animal");
        // The emblem is the sprite named after the core word, found before any figure joins.
        var emblem = Object.FindObjectsOfType<SpriteRenderer>().Single(x => x.sprite?.name == "animal");
        // Radius by member count: 1 at 9, 1.2 from 10 through 24, 1.5 at 25, 1.8 at 50, and 2 at
        // 100. Counts in between are not checked.
        var radius = new Dictionary<int, float> { [9] = 1f, [10] = 1.2f, [24] = 1.2f, [25] = 1.5f, [50] = 1.8f, [100] = 2f };
        foreach (var figure in Scene.Figures.Take(100))
        {
            tribe.Join(figure);
            if (radius.TryGetValue(tribe.TribeStrength, out var expected)) Assert.Equal(expected, tribe.TribeRadius.y, 5);
            // The emblem is visible from 20 members on and hidden below that.
            Assert.Equal(tribe.TribeStrength >= 20, emblem.enabled);
        }
    }

    [Fact]
    public void DrawRectangleMakesFourLinesOnceThenMovesThem()
    {
        var manager = Scene.Open();
        var f = Scene.Active;
        var tribe = Scene.Pair(manager, f[0], f[1], "carnivore");
        tribe.DrawRectangle();
        // The first call makes four lines and the second call keeps the same four objects, moving
        // them instead of making new ones.
        var lines = tribe.Lines.ToList();
        Assert.Equal(4, lines.Count);
        f[0].transform.position = new Vector3(-9f, -5f);
        tribe.DrawRectangle();
        Assert.Equal(lines, tribe.Lines);
        // With f0 at (-9, -5), the frame corner lies 0.5 beyond it at (-9.5, -5.5). That point is
        // where the first line starts and the fourth line ends.
        Scene.Near(new Vector3(-9.5f, -5.5f), lines[0].points3[0]);
        Scene.Near(new Vector3(-9.5f, -5.5f), lines[3].points3[1]);
        // The label shows the core word and the member count.
        Assert.Equal("carnivore(2)", tribe.SynSetText.text);
        Assert.True(tribe.SynSetText.enabled);
    }

    [Fact]
    public void OnlyTheSixStrongestTribesAreFramedAndLabelled()
    {
        var manager = Scene.Open();
        var f = Scene.Active;
        var tribes = Cores.Take(7).Select((x, i) => Scene.Pair(manager, f[2 * i], f[2 * i + 1], x)).ToList();
        // A third member puts the seventh tribe among the six strongest. After one frame, it and
        // its new member show their frame and texts, while the sixth tribe, the same size as five
        // others, has no frame.
        f[14].JoinTribe(tribes[6]);
        Scene.Frames(1);
        Assert.Equal(4, tribes[6].Lines.Count);
        Assert.True(tribes[6].SynSetText.enabled && f[14].Text.enabled);
        Assert.Empty(tribes[5].Lines);

        // Once f14 leaves, the seventh tribe falls back out: its frame, its label and its members'
        // texts go off, and the first six all have frames.
        f[14].LeaveTribe(true);
        Scene.Frames(1);
        Assert.Empty(tribes[6].Lines);
        Assert.False(tribes[6].SynSetText.enabled || f[12].Text.enabled);
        Assert.All(tribes.Take(6), x => Assert.Equal(4, x.Lines.Count));
        Assert.True(f[0].Text.enabled);
    }

    [Fact]
    public void WithTenTribesSomeDieEveryFortyFiveSeconds()
    {
        var manager = Scene.Open();
        var f = Scene.Active;
        // Ten tribes of two, covering all 20 active figures.
        var tribes = Cores.Select((x, i) => Scene.Pair(manager, f[2 * i], f[2 * i + 1], x)).ToList();
        var words = f.Take(20).Select(x => x.Vocabulary).ToList();
        // At 44 s every figure is still in a tribe. By 46 s some are loose and have a new
        // Vocabulary object, and the manager holds fewer than ten tribes.
        Scene.Seconds(44f);
        Assert.All(f.Take(20), x => Assert.NotNull(x.CurrentTribe));
        Scene.Seconds(2f);
        var dead = Enumerable.Range(0, 20).Where(i => f[i].CurrentTribe == null).ToList();
        Assert.NotEmpty(dead);
        Assert.All(dead, i => Assert.NotSame(words[i], f[i].Vocabulary));
        Assert.True(Scene.Private<List<Tribe>>(manager, "_tribes").Count < 10);
    }

    [Fact]
    public void AFigureThatTalksTenTimesAloneStartsOver()
    {
        var manager = Scene.Open(configure: () =>
        {
            // A talk every 0.1 s means ten talks a second. With the floor at 2, figures f2 to f19
            // form no link and start over with new words and a new place within 12 s.
            Player.Design.EntityDesignSettings.TalkEveryXSeconds = 0.1f;
            Player.Design.EntityDesignSettings.LikeabilityFloor = 2f;
        });
        var f = Scene.Active;
        Scene.Pair(manager, f[0], f[1], "dog");
        var words = f.Select(x => x.Vocabulary).ToList();
        var places = f.Select(x => x.transform.position).ToList();
        Scene.Seconds(12f);
        // f0 is linked to f1 and keeps its vocabulary.
        Assert.Same(words[0], f[0].Vocabulary);
        Assert.All(Enumerable.Range(2, 18), i => Assert.NotSame(words[i], f[i].Vocabulary));
        Assert.All(Enumerable.Range(2, 18), i => Assert.NotEqual(places[i], f[i].transform.position));
        Assert.All(f.Skip(2), x => Assert.Empty(x.ConnectedTo));
    }

    [Fact]
    public void ConnectToGrowsAFigureInSteps()
    {
        Scene.Open();
        var f = Scene.Active;
        var size = Player.Animation.EntityAnimationSettings.DefaultSize;
        Scene.Seconds(1f);
        // Each new link goes to the next unused figure, f1 up to f10. After 1.1 s the scale is 1.5
        // × DefaultSize at 1 link, 1.3 × at 2 links, 1.5 × at 5 and 1.8 × at 10.
        foreach (var (links, factor) in new[] { (1, 1.5f), (2, 1.3f), (5, 1.5f), (10, 1.8f) })
        {
            while (f[0].ConnectedTo.Count < links) f[0].ConnectTo(f[f[0].ConnectedTo.Count + 1], null, 0, 0.9f, null, "dog");
            Scene.Seconds(1.1f);
            Assert.Equal(size * factor, f[0].transform.localScale.x, 4);
        }
    }
}
