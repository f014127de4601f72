/*
 * Runs the program outside the engine. Start resets the loop and fills each settings installer
 * from a JSON file under Settings next to the binary. It then builds prefabs and placeholder
 * sprites in code, lets an optional callback adjust them, registers two scene builders and loads
 * index 0. Frame advances the player loop and the tweens by one fixed step. BuildMain assembles
 * the main scene and binds its camera, painter, entity manager, canvas and counter for injection.
 */
using System;
using System.IO;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

/// <summary>
/// Plays the Unity player's part for the scripts: loads the assets (installer values from
/// Settings/, prefabs, blank placeholder sprites), holds the build's scene list, builds each
/// scene's objects in code and runs frames of 1/30 s.
/// </summary>
public static class Player
{
    /// <summary>
    /// Both the player loop and the tween runner get this same step, so script timers and tweens
    /// stay in step; one second is 30 frames.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    /// <summary>
    /// Emblem sprites are named after core words in the lexical data, as Tribe matches them by name.
    /// </summary>
    private static readonly string[] EmblemNames = { "organism", "object", "animal", "plant", "food", "person", "tool", "city" };

    public static GeneralSettings General { get; private set; }
    public static GraphicSettings Graphic { get; private set; }
    public static DesignSettings Design { get; private set; }
    public static AnimationSettings Animation { get; private set; }
    public static AudioSettings Audio { get; private set; }
    public static ControlSettings Control { get; private set; }

    /// <summary>
    /// Loads the assets, lets configure change them, and opens build index 0 at the next frame.
    /// </summary>
    public static void Start(Action configure = null)
    {
        PlayerLoop.Reset();
        Screen.SetResolution(640, 360, false);
        General = Load<GeneralSettings>();
        Graphic = Load<GraphicSettings>();
        Design = Load<DesignSettings>();
        Animation = Load<AnimationSettings>();
        Audio = Load<AudioSettings>();
        Control = Load<ControlSettings>();

        var figure = new GameObject("Entity");
        figure.AddComponent<SpriteRenderer>();
        figure.AddComponent<Entity>();
        var circleOut = new GameObject("CircleOut").AddComponent<SpriteRenderer>();
        circleOut.transform.SetParent(figure.transform);
        // A ZenjectBinding on a prefab binds only within each instantiated copy, so every spawned
        // figure receives its own CircleOut child under the id "circleOut".
        Bind(figure, "circleOut", circleOut);
        // The prefabs and sprites are assigned after loading, so the JSON never has to describe
        // them.
        General.EntitySettings.EntityPrefab = figure;
        General.EntityManagerSettings.SynSetTextPrefab = NewText("SynSetText");
        General.EntityManagerSettings.EmblemPrefab = new GameObject("Emblem").AddComponent<SpriteRenderer>();
        // Eight placeholder sprites, one per name and in the same order, carrying nothing but
        // their name.
        General.EntityManagerSettings.Emblems = EmblemNames.Select(x => new Sprite { name = x }).ToArray();
        Graphic.EntityGraphicSettings.EntitySprites = new[] { new Sprite { name = "Entity" } };
        Graphic.EntityGraphicSettings.OuterCircleSprite = new Sprite { name = "CircleOut" };

        // The callback runs after loading and after the placeholders are set, so it can override
        // any of them before a scene reads the settings.
        configure?.Invoke();
        // Build index 0 is Preload and index 1 is the main scene.
        PlayerLoop.Scenes = new Action[] { BuildPreload, BuildMain };
        SceneManager.LoadScene(0);
    }

    public static void Frame()
    {
        PlayerLoop.Frame(FrameTime);
        // A tween created during this frame takes its start value here and has already moved one
        // step before the next frame.
        DOTween.ManualUpdate(FrameTime, FrameTime);
    }

    private static T Load<T>() where T : ScriptableObject, new()
    {
        var installer = new T { name = typeof(T).Name };
        var path = Path.Combine(AppContext.BaseDirectory, "Settings", typeof(T).Name + ".json");
        // Keys missing from the JSON keep the defaults the type gives them, and a missing file
        // throws from ReadAllText.
        JsonConvert.PopulateObject(File.ReadAllText(path), installer);
        return installer;
    }

    private static void BuildPreload() => new GameObject("Preload").AddComponent<Preload>();

    /// <summary>
    /// The scene context comes first, so that it installs and injects before the others' Awake.
    /// </summary>
    private static void BuildMain()
    {
        var context = new GameObject("SceneContext").AddComponent<SceneContext>();
        // The installers run InstallBindings in this order.
        context.ScriptableObjectInstallers.AddRange(new ScriptableObjectInstaller[]
            { General, Graphic, Design, Animation, Audio, Control });
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.orthographicSize = 5f;
        camera.transform.position = new Vector3(0f, 0f, -10f);
        var canvas = (RectTransform)new GameObject("Canvas", typeof(RectTransform)).transform;
        var counter = NewText("EntitiesCounter");
        counter.transform.SetParent(canvas);
        var background = new GameObject("Background");
        background.AddComponent<Renderer>();
        var painter = background.AddComponent<PaintTexture>();
        var manager = new GameObject("EntityManager");
        manager.AddComponent<AudioSource>();
        var entityManager = manager.AddComponent<EntityManager>();
        new GameObject("ToMainScene").AddComponent<ToMainScene>();

        context.Installers.Add(context.gameObject.AddComponent<MainInstaller>());
        // With no identifier, each component is bound by its concrete type. A second binding of
        // the same type and id would throw.
        Bind(context.gameObject, null, camera, entityManager, painter);
        Bind(context.gameObject, "canvas", canvas);
        Bind(context.gameObject, "entitiesCounter", counter);
    }

    private static TextMeshProUGUI NewText(string name) =>
        new GameObject(name, typeof(RectTransform)).AddComponent<TextMeshProUGUI>();

    private static void Bind(GameObject gameObject, string identifier, params Component[] components)
    {
        // A null or empty identifier binds without an id.
        var binding = gameObject.AddComponent<ZenjectBinding>();
        binding.Identifier = identifier;
        binding.Components = components;
    }
}
