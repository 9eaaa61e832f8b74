// The game's six scenes, which the Unity editor would hold, built in code: only the objects and
// fields that the scripts look up, with blank placeholder meshes, materials and clips.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Register hands the engine one builder per scene, and each builder makes GameObjects through New
/// and then fills the fields the game's scripts read, so the names, tags, layers and nesting here
/// are what the scripts find things by: Coin, for one, finds the object named Manager that Player
/// makes. The static placeholder assets are made once, so every scene and part points at the same
/// Mesh, Material and clip objects. Garage builds the menu panels, upgrade rows and track buttons;
/// Player builds the car, its cameras and HUD; Track builds a ground map with a coin prefab and,
/// for Toundra alone, a breakable obstacle and snow.
/// </summary>
static class Scenes
{
    /// <summary>
    /// Player's raycastMask is 1 &lt;&lt; 8 = 256, the bit of this layer, and Track puts each Map
    /// on it, so the car's ground rays hit the map.
    /// </summary>
    const int GroundLayer = 8;

    // Placeholder assets, made once and shared by every scene, as a project's assets are.
    static readonly Mesh bodyMesh = Asset<Mesh>("Body");
    /// <summary>
    /// Two variants each; car parts take index 0, and the Garage menu gets the whole arrays to
    /// choose from.
    /// </summary>
    static readonly Mesh[] bonnets = Assets<Mesh>("Bonnet", 2), tires = Assets<Mesh>("Tire", 2), rims = Assets<Mesh>("Rim", 2);
    static readonly Material paint = Asset<Material>("Paint");
    /// <summary>
    /// Track uses ground[0] to ground[parts - 1], so parts must stay at 6 or below; the four tracks
    /// ask for 6, 4, 6 and 1.
    /// </summary>
    static readonly Material[] ground = Assets<Material>("Ground", 6);
    static readonly AudioClip garageMusic = Asset<AudioClip>("Garage music"), raceMusic = Asset<AudioClip>("Race music");
    static readonly PhysicsMaterial2D grip = Asset<PhysicsMaterial2D>("Wheel grip");

    static T Asset<T>(string name) where T : Object, new() => new T { name = name };
    /// <summary>
    /// Numbered from 1: Assets&lt;Mesh&gt;("Tire", 2) gives Tire 1 and Tire 2.
    /// </summary>
    static T[] Assets<T>(string name, int count) where T : Object, new() => Enumerable.Range(1, count).Select(i => Asset<T>(name + " " + i)).ToArray();

    /// <summary>The scenes in build order.</summary>
    public static void Register()
    {
        // Registration order gives the build indices, Garage 0 to Moon 5: Host loads index 0, and
        // the Garage track buttons take their names from Engine.SceneName(i + 2) for i 0 to 3, so
        // adding a scene in between would shift both.
        Engine.AddScene("Garage", Garage);
        Engine.AddScene("Player", Player);
        Engine.AddScene("Grassy_Hills", () => Track(Generator.LevelType.Grass, 6));
        Engine.AddScene("Rock_Mountain", () => Track(Generator.LevelType.Rock, 4));
        // Toundra reuses the grass generator and differs only by the obstacle prefab and the snow.
        Engine.AddScene("Toundra", () => Track(Generator.LevelType.Grass, 6, true));
        Engine.AddScene("Moon", () => Track(Generator.LevelType.Moon, 1));
    }

    /// <summary>
    /// The parent is set before localPosition, so x and y are relative to the parent; a null parent
    /// leaves the object at the root of the scene.
    /// </summary>
    static GameObject New(string name, GameObject parent = null, bool active = true, string tag = "Untagged", float x = 0, float y = 0)
    {
        GameObject o = new GameObject(name) { tag = tag };
        o.transform.parent = parent?.transform;
        o.transform.localPosition = new Vector3(x, y);
        o.SetActive(active);
        return o;
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        Text label = New(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Renderer Part(string name, GameObject parent, Mesh mesh, Material material, string tag = "Untagged")
    {
        GameObject part = New(name, parent, tag: tag);
        part.AddComponent<MeshFilter>().mesh = mesh;
        MeshRenderer renderer = part.AddComponent<MeshRenderer>();
        // sharedMaterial, so every part keeps pointing at the one paint asset rather than getting
        // a renderer's own copy.
        renderer.sharedMaterial = material;
        return renderer;
    }

    /// <summary>Body and bonnet, and a tire and a rim on each side of each wheel; gives the scripts' four elements.</summary>
    static Renderer[] CarParts(GameObject car, params GameObject[] wheels)
    {
        // Each wheel gets two tires and two rims, tagged Tire and Rim; only the first of each goes
        // into the returned four, after body and bonnet.
        Renderer body = Part("Body", car, bodyMesh, paint), bonnet = Part("Bonnet", car, bonnets[0], paint);
        Renderer[] tireParts = wheels.SelectMany(w => new[] { w, w }).Select(w => Part("Tire", w, tires[0], paint, "Tire")).ToArray();
        Renderer[] rimParts = wheels.SelectMany(w => new[] { w, w }).Select(w => Part("Rim", w, rims[0], paint, "Rim")).ToArray();
        return new[] { body, bonnet, tireParts[0], rimParts[0] };
    }

    static void Garage()
    {
        GameObject counter = New("FPS Counter");
        counter.AddComponent<FPSCounter>();
        MusicManager music = counter.AddComponent<MusicManager>();
        (music.garage, music.game) = (garageMusic, raceMusic);
        counter.AddComponent<AudioSource>().clip = garageMusic;
        counter.AddComponent<AdsManager>();

        // Raised 2 units and tagged MainCamera; MenuManager gets its transform as menuCamera.
        GameObject camera = New("Main Camera", tag: "MainCamera", y: 2);
        camera.AddComponent<Camera>();
        GameObject car = New("Show car");
        Renderer[] parts = CarParts(car, New("Rear wheel", car, x: -1.2f), New("Front wheel", car, x: 1.2f));

        MenuManager menu = New("Menu").AddComponent<MenuManager>();
        // Only the main panel starts active; the reset confirmation sits inside the Settings panel
        // and starts hidden too.
        GameObject[] panels = { New("Main menu"), New("Upgrades menu", active: false), New("Custom menu", active: false), New("Settings menu", active: false) };
        menu.menuList = panels;
        menu.menuView = Views("Menu view", 8);
        menu.customView = Views("Part view", 4);
        menu.menuCamera = camera.transform;
        menu.loadingScreen = New("Loading screen", active: false);
        menu.confirmReset = New("Confirm reset", panels[3], false);
        menu.elementList = parts;
        (menu.bonnetMeshes, menu.tireMeshes, menu.rimMeshes) = (bonnets, tires, rims);
        menu.upgradesUI = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            // Each row holds a Level Slider with maxValue 10 and a Buy button whose child label is
            // named Text, so the names must match the paths the menu looks these up by.
            GameObject row = New("Upgrade " + i, panels[1]);
            New("Level Slider", row).AddComponent<Slider>().maxValue = 10;
            GameObject buy = New("Buy", row);
            buy.AddComponent<Button>();
            Label("Text", buy);
            menu.upgradesUI[i] = row.transform;
        }
        menu.moneyUI = Label("Money", panels[0]);
        menu.xpSlider = New("XP Slider", panels[0]).AddComponent<Slider>();
        menu.xpText = Label("XP", panels[0]);
        // Four panels in the order Paint, Bonnet, Tire, Rim; only the Paint one (i == 0) starts
        // active.
        menu.customUIList = new[] { "Paint", "Bonnet", "Tire", "Rim" }.Select((n, i) => New(n + " choices", panels[2], i == 0)).ToArray();
        menu.highQualityObjects = new[] { New("High quality scenery") };

        // The track buttons come after the Menu, so that they start once it has worked out the XP level.
        menu.highScoreDisplays = new Text[4];
        for (int i = 0; i < 4; i++)
        {
            // Button i is named after scene i + 2, so Grassy_Hills button through Moon button, and
            // needs level i + 1 to unlock: 1 to 4.
            GameObject track = New(Engine.SceneName(i + 2) + " button", panels[0]);
            track.AddComponent<Button>();
            track.AddComponent<Unlockable>().level = i + 1;
            New("Lock", track);
            Label("Level", track);
            menu.highScoreDisplays[i] = Label("Best", track);
        }

        Translated("Title", panels[0], "Choose a track", "Choisis une piste");
        Translated("Title", panels[1], "Upgrades", "Améliorations");
        Translated("Title", panels[2], "Paint and parts", "Peinture et pièces");
        Translated("Title", panels[3], "Settings", "Paramètres");
        Translated("Question", menu.confirmReset, "Erase all progress?", "Effacer toute->la progression ?");
    }

    /// <summary>
    /// Four views 90 degrees apart around the y axis, each tilted 10 degrees down and placed
    /// distance back along its own forward direction from (0, 2, 0), so it faces that point: Menu
    /// view 0 sits near (0, 3.39, -7.88).
    /// </summary>
    static Transform[] Views(string name, float distance) => Enumerable.Range(0, 4).Select(i =>
    {
        Transform view = New(name + " " + i).transform;
        view.rotation = Quaternion.Euler(10, i * 90, 0);
        view.position = view.rotation * new Vector3(0, 0, -distance) + new Vector3(0, 2, 0);
        return view;
    }).ToArray();

    /// <summary>
    /// The label shows the English text, and its Language component holds the French one.
    /// </summary>
    static void Translated(string name, GameObject parent, string english, string french) => Label(name, parent, english).gameObject.AddComponent<Language>().french = french;

    static void Player()
    {
        GameObject car = New("Car", y: 8);
        car.AddComponent<Rigidbody2D>();
        GameObject rear = Wheel("Rear wheel", car, -1.2f), front = Wheel("Front wheel", car, 1.2f);
        // Both joints sit on the car body, one per wheel, each joined to that wheel's own
        // Rigidbody2D.
        foreach (GameObject wheel in new[] { rear, front }) car.AddComponent<WheelJoint2D>().connectedBody = wheel.GetComponent<Rigidbody2D>();

        CarController controller = car.AddComponent<CarController>();
        // The centre of mass is 0.3 below the car's origin.
        controller.centerOfMass = New("Centre of mass", car, y: -0.3f).transform;
        (controller.rearWheel, controller.frontWheel) = (rear.transform, front.transform);
        controller.elements = CarParts(car, rear, front);
        controller.body = controller.elements[0];
        controller.raycastMask = 1 << GroundLayer;
        GameObject hud = New("HUD");
        controller.scoreDisplay = Label("Score", hud);
        controller.deathDisplay = Label("Countdown", hud);
        controller.deathUI = New("Death screen", hud, false);
        controller.finalScore = Label("Final score", controller.deathUI);
        New("Ads", controller.deathUI).AddComponent<Button>();

        // Both cameras carry the MainCamera tag, but the side camera's Camera starts disabled and
        // the dynamic one's blur starts off; the controller gets both, dynamic first.
        GameObject dynamicCamera = New("Dynamic camera", tag: "MainCamera", y: 9);
        dynamicCamera.AddComponent<Camera>();
        CameraController follow = dynamicCamera.AddComponent<CameraController>();
        (follow.target, follow.offset) = (car.transform, new Vector3(0, 1, -10));
        dynamicCamera.AddComponent<BlurOptimized>().enabled = false;
        GameObject sideCamera = New("Side camera", tag: "MainCamera", y: 9);
        sideCamera.AddComponent<Camera>().enabled = false;
        CameraController side = sideCamera.AddComponent<CameraController>();
        (side.target, side.offset, side.rotate) = (car.transform, new Vector3(0, 2, -20), false);
        controller.cameras = new[] { dynamicCamera, sideCamera };

        GameManager manager = New("Manager").AddComponent<GameManager>();
        manager.coinsDisplay = Label("Coins", hud);
        manager.pauseMenu = New("Pause menu", hud, false);
    }

    static GameObject Wheel(string name, GameObject car, float x)
    {
        // Half a unit below the car at the given x, with its own body and the shared grip material
        // on its collider.
        GameObject wheel = New(name, car, x: x, y: -0.5f);
        wheel.AddComponent<Rigidbody2D>();
        wheel.AddComponent<CircleCollider2D>().sharedMaterial = grip;
        return wheel;
    }

    static void Track(Generator.LevelType type, int parts, bool toundra = false)
    {
        // The map starts 100 units left of the origin, with a PolygonCollider2D on the ground
        // layer.
        GameObject map = New("Map", x: -100);
        map.layer = GroundLayer;
        map.AddComponent<PolygonCollider2D>();
        Generator generator = map.AddComponent<Generator>();
        generator.level = type;
        // Ground parts get no mesh, only one ground material each, in order.
        for (int i = 0; i < parts; i++) Part("Ground " + i, map, null, ground[i]);

        GameObject coin = New("Coin");
        // A trigger, so touching it calls Coin.OnTriggerEnter2D instead of stopping the car.
        coin.AddComponent<CircleCollider2D>().isTrigger = true;
        coin.AddComponent<Coin>();
        Engine.MakePrefab(coin);
        generator.coinPrefab = coin;
        // Only Toundra goes on to the obstacle and snow.
        if (!toundra) return;

        // Breaks into pieces that fall once their colliders and bodies are let go.
        GameObject obstacle = New("Obstacle");
        BoxCollider2D box = obstacle.AddComponent<BoxCollider2D>();
        (box.size, box.offset) = (new Vector2(1, 2), new Vector2(0, 1));
        obstacle.AddComponent<Destructible>();
        for (int i = 0; i < 4; i++)
        {
            // Pieces sit at y 0.25, 0.75, 1.25 and 1.75 with radius 0.25, so they stack exactly
            // over the box, whose offset (0, 1) spans y 0 to 2.
            GameObject piece = New("Piece", obstacle, y: 0.25f + i * 0.5f);
            CircleCollider2D pieceCollider = piece.AddComponent<CircleCollider2D>();
            (pieceCollider.radius, pieceCollider.enabled) = (0.25f, false);
            piece.AddComponent<Rigidbody2D>().isKinematic = true;
        }
        Engine.MakePrefab(obstacle);
        generator.obstacles = new[] { obstacle };
        New("Snow").AddComponent<Snow>().offset = new Vector3(0, 10, 0);
    }
}
