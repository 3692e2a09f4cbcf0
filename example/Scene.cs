/*
 * Fills the scene for Engine.Start, which wakes what is left once this returns. The templates
 * (explosion, container, score indicator, target, ship) are assembled first and passed to
 * Engine.Prefab. Prefab lifts their trees out of the scene, so they are neither woken nor listed
 * and only appear as copies. The explosion is built first because both the container and the
 * effects demo keep it. Then come the cranes with their slots and forklifts, the lane, water,
 * camera, effects wall and map forklift, and finally the menu canvases.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's one scene, built in code: every object, component and field that the scripts look up,
/// with blank placeholders for art and sound. The quay is at height 20 with the cranes' hooks at 21;
/// ships sail along z 0 at height 0, from x -100 towards +x; each crane tower stands 10 back from
/// where its hook rests and reaches its two slots at a quarter turn; forklifts bring containers from
/// z 110 to the slots at z 10.
/// </summary>
public static class Scene
{
    public static void Build()
    {
        GameObject explosion = Explosion();
        GameObject container = Make("Container", null, 0, 0, 0, "Container");
        ContainerController containerController = container.AddComponent<ContainerController>();
        containerController.explosionPrefab = explosion;
        // The indicator is its own root rather than a child of the container, so it needs its own
        // Prefab call below; without that it would stay in the scene and show up in the world
        // listing.
        containerController.scoreIndicatorPrefab = Make("ScoreIndicator", null, 0, 0, 0);
        containerController.scoreIndicatorPrefab.AddComponent<TextMesh>();
        containerController.scoreIndicatorPrefab.AddComponent<MeshRenderer>();
        containerController.collectSound = new AudioClip { name = "collect" };
        containerController.explosionSound = new AudioClip { name = "explosion" };
        // Full extents, so two containers overlap once their centres are less than (2 + 2) / 2 = 2
        // apart on every axis.
        Box(container, 2, 2, 2);
        container.AddComponent<MeshRenderer>();
        container.AddComponent<AudioSource>();
        Engine.Prefab(containerController.scoreIndicatorPrefab);
        // Prefab takes the tree as it stands, so it comes after every component is added; copies
        // keep pointing at the explosion and indicator templates, since those lie outside the
        // copied tree.
        Engine.Prefab(container);

        GameObject controller = Make("GameController", null, 0, 0, 0);
        GameController game = controller.AddComponent<GameController>();
        controller.AddComponent<UIController>();
        game.shipSpawnPoint = Make("ShipSpawnPoint", null, -100, 20, 0);
        game.shipPrefabs.Add(Ship());
        Menus();

        // Each crane brings its own two slots and forklifts at its x ± 10.
        Crane("RightCrane", 0, container);
        Crane("LeftCrane", -30, container);

        GameObject lane = Make("Lane", null, 25, -10, 0);
        // Make sets the world position, so the box centres on (25, -10, 0) rather than offset from
        // Lane; it spans x -175 to 225 and z -20 to 20, below the water at -1.
        Box(Make("MissTarget", lane, 25, -10, 0, "MissTarget"), 400, 2, 40);
        GameObject water = Make("Water", null, 25, -1, 0);
        water.AddComponent<WaterController>();
        water.AddComponent<MeshRenderer>();
        // The MainCamera tag is what Camera.main searches for.
        Make("Main Camera", null, 0, 20, -60, "MainCamera").AddComponent<Camera>();

        // Seen at screen x 650-750, y 250-350.
        GameObject wall = Make("EffectsWall", null, 30, 20, 40);
        Box(wall, 10, 10, 1);
        wall.AddComponent<MeshRenderer>();
        GameObject demo = Make("EffectsDemo", null, 30, 20, 30);
        // The demo instantiates explosions at its own position, 10 nearer the camera than the
        // wall.
        demo.AddComponent<WFX_Demo_New>().particle = explosion;
        // The demo component must already exist, since the wall stores it by lookup.
        wall.AddComponent<WFX_Demo_Wall>().demo = demo.GetComponent<WFX_Demo_New>();

        GameObject mapForklift = Make("MapForklift", null, 60, 20, 20);
        MapForkliftController mapController = mapForklift.AddComponent<MapForkliftController>();
        mapForklift.AddComponent<MeshRenderer>();
        mapController.start = Make("MapForkliftStart", null, 60, 20, 20);
        // The path runs 40 along z from the start marker.
        mapController.end = Make("MapForkliftEnd", null, 60, 20, 60);
    }

    static GameObject Make(string name, GameObject parent, float x, float y, float z, string tag = "Untagged")
    {
        GameObject o = new GameObject(name);
        o.tag = tag;
        if (parent != null)
        {
            o.transform.parent = parent.transform;
        }
        // Set after parenting, as a world position, so every object in this file is placed by
        // absolute coordinates.
        o.transform.position = new Vector3(x, y, z);
        return o;
    }

    static void Box(GameObject o, float x, float y, float z)
    {
        // The size is the full extent on each axis, centred on the object's position.
        o.AddComponent<Collider>().size = new Vector3(x, y, z);
    }

    static GameObject Explosion()
    {
        GameObject explosion = Make("Explosion", null, 0, 0, 0);
        explosion.AddComponent<ParticleSystem>();
        explosion.AddComponent<CFX_AutoDestructShuriken>();
        explosion.AddComponent<WFX_Demo_RandomDir>();
        explosion.AddComponent<MeshRenderer>();
        // As a child, the light is lifted out with the explosion and copied along with it.
        GameObject light = Make("Light", explosion, 0, 0, 0);
        light.AddComponent<Light>();
        light.AddComponent<WFX_LightFlicker>();
        Engine.Prefab(explosion);
        return explosion;
    }

    /// <summary>Targets sit 8 before and 8 behind the middle once the ship is turned.</summary>
    static GameObject Ship()
    {
        GameObject ship = Make("Ship", null, 0, 0, 0);
        ShipController shipController = ship.AddComponent<ShipController>();
        ship.AddComponent<MeshRenderer>();
        // Since the ship sits at the origin, these world positions equal the local offsets (0, 2,
        // ±8).
        shipController.spawns.Add(Make("TargetSpawn", ship, 0, 2, 8).transform);
        shipController.spawns.Add(Make("TargetSpawn", ship, 0, 2, -8).transform);

        // Nested boxes whose tops step down by 1, so a falling container meets the highest one it is
        // over first.
        GameObject target = Make("Target", null, 0, 0, 0, "TargetWrapper");
        string[] parts = { "MaxHitpoint", "MidHitpoint", "MinHitpoint" };
        for (int i = 0; i < 3; i++)
        {
            // The parts sit at heights 2, 1 and 0 with widths 3, 5 and 7 and height 1, so their
            // tops are at 2.5, 1.5 and 0.5; each is tagged with its own name.
            GameObject part = Make(parts[i], target, 0, 2 - i, 0, parts[i]);
            Box(part, 3 + 2 * i, 1, 3 + 2 * i);
            part.AddComponent<MeshRenderer>();
        }
        // The target is a separate root, lifted out on its own; the ship holds it only as a
        // template.
        Engine.Prefab(target);
        shipController.targetPrefab = target;
        Engine.Prefab(ship);
        return ship;
    }

    /// <summary>The crane object sits where its hook rests.</summary>
    static void Crane(string name, float x, GameObject container)
    {
        GameObject crane = Make(name, null, x, 21, 0);
        CraneController craneController = crane.AddComponent<CraneController>();
        // The hook is 10 from the tower along z, and each slot lies 10 from the tower along x at
        // the tower's z, so both are at the same radius.
        GameObject tower = Make("Tower", crane, x, 21, 10);
        tower.AddComponent<MeshRenderer>();
        Box(Make("Hook", tower, x, 21, 0, "Hook"), 1, 1, 1);
        Make("StartRotation", crane, x, 21, 10);
        // The two end markers carry opposite quarter-turn yaws, one for each slot; StartRotation
        // keeps the unturned pose.
        Make("EndRotation", crane, x, 21, 10).transform.rotation = Quaternion.Euler(0, -90, 0);
        Make("EndRotationLeft", crane, x, 21, 10).transform.rotation = Quaternion.Euler(0, 90, 0);
        // For RightCrane the slots are at x -10 and 10, and for LeftCrane at -40 and -20.
        craneController.leftSpawn = Slot(crane, "Left", x - 10, container);
        craneController.rightSpawn = Slot(crane, "Right", x + 10, container);
    }

    static GameObject Slot(GameObject crane, string side, float x, GameObject container)
    {
        // Children of the crane, placed absolutely; the forklift drives from z 110 to z 8, where
        // the slot's box, centred at 10, spans 9 to 11.
        GameObject forklift = Make(side + "Forklift", crane, x, 20, 110, "Forklift");
        ForkliftController forkliftController = forklift.AddComponent<ForkliftController>();
        forklift.AddComponent<MeshRenderer>();
        forkliftController.startPosition = Make(side + "ForkliftStart", crane, x, 20, 110).transform;
        forkliftController.endPosition = Make(side + "ForkliftEnd", crane, x, 20, 8).transform;
        // This child of the forklift is 1 above it, at the container's height in the slot.
        forkliftController.containerSpawnPosition = Make("ContainerSpawnPosition", forklift, x, 21, 110).transform;
        forkliftController.containerPrefabs = new List<GameObject> { container };
        GameObject slot = Make(side + "ContainerSpawn", crane, x, 21, 10, "ContainerSpawn");
        // The same 2-unit box as a container.
        Box(slot, 2, 2, 2);
        slot.AddComponent<ContainerSpawnController>().forklift = forkliftController;
        return slot;
    }

    static void Menus()
    {
        GameObject menu = Canvas("MenuUI");
        Label(menu, "GameTitleText", "Container Port");
        Label(menu, "HighScoreText", "");
        Button(menu, "StartButton");
        Button(menu, "StoreButton");

        GameObject store = Canvas("StoreUI");
        Label(store, "PointsText", "");
        GameObject wrapper = Make("Wrapper", store, 0, 0, 0);
        GameObject description = Make("Description", wrapper, 0, 0, 0);
        Button(description, "BackButton");
        Button(description, "BuyButton");
        Label(description, "Price", "");
        Label(description, "DescriptionLabel", "");
        Label(description, "DescriptionContent", "");
        // Six store items, each with a grey background and an Owned label; only the two ending in
        // Boost also get a Value label.
        foreach (string item in new[] { "CraneOne", "CraneOneFLTwo", "CraneTwo", "CraneTwoFLTwo", "CraneBoost", "FLBoost" })
        {
            GameObject button = Button(wrapper, item);
            ColorUtility.TryParseHtmlString("#606060", out Make("Background", button, 0, 0, 0).AddComponent<Image>().color);
            Label(button, "AlreadyOwned", "Owned");
            if (item.EndsWith("Boost"))
            {
                Label(button, "Value", "");
            }
        }

        GameObject inGame = Canvas("InGameUI");
        Label(inGame, "ScoreText", "");
        Label(inGame, "LevelText", "");

        GameObject tutorial = Canvas("TutorialUI");
        Label(tutorial, "TutorialText", "Drop each container on a ship's target: W or a touch, Q or the left half for crane II.");
        Button(tutorial, "CloseButton");

        GameObject reward = Canvas("RewardAddUI");
        Label(reward, "RewardText", "Watch a video for 10 points?");
        Button(reward, "YesButton");
        Button(reward, "NoButton");

        GameObject consent = Canvas("AddConsentUI");
        // The panel sits two levels down, so these YesButton and NoButton paths differ from
        // RewardAddUI's buttons of the same names.
        GameObject panel = Make("GameObject", Make("Background", consent, 0, 0, 0), 0, 0, 0);
        Label(panel, "ConsentText", "Do you consent to ads?");
        Button(panel, "YesButton");
        Button(panel, "NoButton");
    }

    static GameObject Canvas(string name)
    {
        GameObject canvas = Make(name, null, 0, 0, 0);
        // Show prints only root objects whose Canvas is enabled and active.
        canvas.AddComponent<Canvas>();
        return canvas;
    }

    static void Label(GameObject parent, string name, string text)
    {
        Make(name, parent, 0, 0, 0).AddComponent<Text>().text = text;
    }

    static GameObject Button(GameObject parent, string name)
    {
        GameObject button = Make(name, parent, 0, 0, 0);
        // The button is returned so that backgrounds and labels can be hung under it.
        button.AddComponent<Button>();
        return button;
    }
}
