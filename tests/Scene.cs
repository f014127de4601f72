using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Opens the program as the host does and reaches into its main scene.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Starts at build index 0 and runs the two frames that load Preload, then the main scene.
    /// Quiet: figures never talk and nothing spawns by itself, so a test links them by hand.
    /// </summary>
    public static EntityManager Open(bool quiet = true, Action configure = null)
    {
        Random.InitState(7);
        Player.Start(() =>
        {
            if (quiet)
            {
                Player.Design.EntityDesignSettings.TalkEveryXSeconds = 1000f;
                Player.Design.EntityManagerDesignSettings.SpawningStrategy = SpawningStrategies.SpawnOnClick;
            }

            configure?.Invoke();
        });
        Frames(2);
        return Object.FindObjectsOfType<EntityManager>().Single();
    }

    public static void Frames(int count)
    {
        for (var i = 0; i < count; i++) Player.Frame();
    }

    public static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds / Player.FrameTime));

    public static Entity[] Figures => Object.FindObjectsOfType<Entity>();

    public static Entity[] Active => Figures.Where(x => x.IsActive).ToArray();

    /// <summary>
    /// The first synset of a noun, through the program's own lexical queries.
    /// </summary>
    public static SynSet Noun(EntityManager manager, string word)
    {
        manager.WordNetBehaviour.Similarity(word, word, POS.Noun, out var synSet);
        return synSet;
    }

    /// <summary>
    /// Links two figures on a word's synset, as a listener that found it similar enough would.
    /// </summary>
    public static Tribe Pair(EntityManager manager, Entity a, Entity b, string word, float strength = 0.9f)
    {
        manager.Connect(a, b, strength, Noun(manager, word), word, word);
        return a.CurrentTribe;
    }

    public static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 4);
        Assert.Equal(expected.y, actual.y, 4);
    }

    public static T Private<T>(object target, string field) => (T)target.GetType()
        .GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
}
