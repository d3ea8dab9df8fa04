using System.Reflection;
using TMPro;
using UnityEngine;

/// <summary>
/// The two scenes as the engine would load them, with the values their Inspector sets. Art and
/// sound are blank placeholders: a clip is a name and a length.
/// </summary>
public static class Scenes
{
    public const int WallLayer = 8;

    public static void Register()
    {
        Host.AddScene("MainMenu", MainMenu);
        Host.AddScene("MainScene", MainScene);
    }

    static void MainMenu()
    {
        Camera();
        Manager(false);
        var menu = new GameObject("Menu");
        menu.AddComponent<AudioSource>();
        Clips(menu.AddComponent<MenuController>(), "newgameclip", "quitclip");
    }

    static void MainScene()
    {
        Camera();
        Manager(true);

        var player = Body("Ball", 0.6f, false);
        player.transform.position = new Vector3(-5, 0, 0);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<AudioSource>();
        Clips(player.AddComponent<ball>(), "changesideclip", "changeTime", "dieclip");

        var wall = Body("Wall", 1, true);
        wall.layer = WallLayer;
        wall.AddComponent<Rigidbody2D>();
        var walls = new GameObject("SpawnWalls").AddComponent<SpawnWalls>();
        walls.spawnObject = wall;
        walls.vel = -10;

        var pickup = Body("Up", 0.5f, true);
        pickup.GetComponent<Collider2D>().isTrigger = true;
        pickup.AddComponent<AudioSource>();
        var arrows = new GameObject("ArrowSpawner").AddComponent<ArrowSpawner>();
        arrows.arrowPrefab = pickup;
        arrows.wallLayer = 1 << WallLayer;

        new GameObject("NuvemSpawn").AddComponent<NuvemSpawn>().spawnObject = new GameObject("Cloud", true).AddComponent<SpriteRenderer>().gameObject;
        new GameObject("StarSpawner").AddComponent<StarSpawner>().spawnObject = new GameObject("Star", true).AddComponent<SpriteRenderer>().gameObject;
    }

    static void Camera()
    {
        var camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
    }

    // Inactive while its fields are set, so that its Awake sees them, as in a loaded scene.
    static void Manager(bool scoreShown)
    {
        var manager = new GameObject("GameManager");
        manager.SetActive(false);
        manager.AddComponent<AudioSource>();
        var game = Clips(manager.AddComponent<GameManager>(), "newgameclip", "endgameclip", "quitclip", "backgroundclip");
        game.score = manager.AddComponent<TextMeshProUGUI>();
        game.score.enabled = scoreShown;
        game.overCanva = new GameObject("GameOverCanvas");
        manager.SetActive(true);
    }

    // Tagged with its name, with a sprite and a box collider of the given size.
    static GameObject Body(string name, float size, bool prefab)
    {
        var body = new GameObject(name, prefab) { tag = name };
        body.AddComponent<SpriteRenderer>();
        body.AddComponent<Collider2D>().size = new Vector2(size, size);
        return body;
    }

    // Sets private [SerializeField] clips the way the Inspector does.
    static T Clips<T>(T component, params string[] fields)
    {
        foreach (var field in fields)
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, new AudioClip(field, 0.5f));
        return component;
    }
}
