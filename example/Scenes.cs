/*
 * Builds the game's two scenes in code and turns typed lines into frames and a one-line screen
 * summary. Load hands Play and GameOver to Engine as scenes 0 and 1; each one creates objects with
 * Make, attaches components with Add (which fills named fields by reflection) and keeps static
 * references to the parts that Screen later reads. Command sets Input from a line and runs
 * Engine.Frame, or presses Restart, and then returns Screen. The references are replaced whenever
 * a scene is rebuilt. While scene 1 is loaded, Screen reads only score, because the scene-0
 * references then point at objects no longer in Engine.Objects.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The host's part: the two scenes built from the scripts with their serialized values, the typed commands
// that run the frames, and the screen line.
public static class Scenes {

    /// <summary>
    /// Filled by Play, or by GameOver for score, and read only by Screen and Count; controller
    /// supplies the value printed as time=.
    /// </summary>
    static MainController controller;
    static CanvasGroup menu, game;
    static Text maxScore, firesLeft, score;
    static Image water, burn;
    static SpriteRenderer player;
    static Transform camera;
    static Light light;

    public static void Load(int index) {
        // The array position is the scene number, so SceneManager.LoadScene(1) reaches GameOver
        // through Engine's pending load at the end of a frame.
        Engine.Scenes = new Action[] { Play, GameOver };
        Engine.Load(index);
    }

    static void Play() {
        var gameUI = Make("GameUI");
        game = Add<CanvasGroup>(gameUI);
        water = Add<Image>(Make("WaterBar", gameUI));
        firesLeft = Add<Text>(Make("FiresLeft", gameUI));
        var menuUI = Make("Menu");
        menu = Add<CanvasGroup>(menuUI);
        maxScore = Add<Text>(Make("MaxScore", menuUI));
        // Starts fully transparent (alpha 0); CharController receives it as alphaImage, and Screen
        // prints its alpha as burn=.
        burn = Add<Image>(Make("Burn"), "color", new Color(1, 0, 0, 0));
        var menuSong = Add<AudioSource>(Make("MenuSong"));
        // Only the menu song is started while building, so the first screen line lists
        // playing=MenuSong; the other audio sources start silent.
        menuSong.Play();
        var gameSong = Add<AudioSource>(Make("GameSong"));
        Add<AudioSource>(Make("FireLeft"));
        Add<AudioSource>(Make("Explosion"));
        light = Add<Light>(Make("Light"));
        var sleepParticles = Make("SleepParticles");
        Add<ParticleSystem>(sleepParticles).Play();

        var body = Make("Player", null, "Player");
        Add<Rigidbody2D>(body);
        Add<BoxCollider2D>(body);
        player = Add<SpriteRenderer>(body);
        Add<CharController>(body, "alphaImage", burn);
        // Turns the ten names into name and sprite pairs such as ("left", a Sprite named "left"),
        // one per field set on CharSpritesController; each new sprite is also assigned to
        // player.sprite in turn, which leaves the renderer holding the last one, "sleep".
        Add<CharSpritesController>(body, "nothing left right up down downL downR upL upR sleep".Split(' ').SelectMany(n => new object[] { n, player.sprite = new Sprite { name = n } }).ToArray());
        var hose = Make("Hose", body);
        Add<ParticleSystem>(hose);
        Add<Water>(hose);
        // As a child of Hose, which is a child of Player, the jet's world position and rotation
        // are worked out through both parents on every read.
        var jet = Make("Jet", hose, "Water");
        jet.transform.localRotation = Quaternion.Euler(0, 90, 0);
        Add<BoxCollider2D>(jet, "size", new Vector2(1, 0.5f));

        // Camera.main looks up the MainCamera tag; the z of -10 does not change the x and y that
        // ScreenToWorldPoint returns.
        var mainCamera = Make("Main Camera", null, "MainCamera", new Vector3(0, 0, -10));
        camera = mainCamera.transform;
        Add<Camera>(mainCamera);
        Add<MainCamera>(mainCamera, "target", body.transform);

        // The level's starting fire at (6, 0); the same helper later builds the template that fire
        // copies come from.
        Fire(null, new Vector3(6, 0));
        // Each direction gives one wall: (1, 0) places a 1 x 22 box at (10.5, 0), and (0, 1)
        // places a 22 x 1 box at (0, 10.5), closing a square whose inner faces are at ±10.
        foreach (var (x, y) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }) {
            Add<BoxCollider2D>(Make("Wall", null, "Muro", new Vector3(x * 10.5f, y * 10.5f)), "size", new Vector2(x == 0 ? 22 : 1, y == 0 ? 22 : 1));
        }
        var behind = Make("Behind", null, "Untagged", new Vector3(-4, 4));
        Add<BoxCollider2D>(behind, "size", new Vector2(2, 2));
        Add<Sprite_Behind>(behind);
        var greys = Make("Greys", null, "Untagged", new Vector3(-8, -8));
        Add<AudioSource>(greys);
        Add<BoxCollider2D>(greys);
        Add<GreysEasterEgg>(greys, "otherMusic", gameSong);

        var prefabs = Make("Prefabs");
        // Made inactive so that its children, the fire, fireball and warning templates, are
        // skipped by Engine's frames, by Find and by Screen's counts; an Instantiate copy has no
        // parent and so is active.
        prefabs.SetActive(false);
        var firePrefab = Fire(prefabs, Vector3.zero);
        var fireBall = Make("FireBall", prefabs, "FireBall");
        Add<Rigidbody2D>(fireBall);
        Add<BoxCollider2D>(fireBall, "size", new Vector2(0.5f, 0.5f));
        Add<FireBallId>(fireBall);
        var warning = Make("Warning", prefabs, "Warning");
        Add<BoxCollider2D>(warning);
        Add<WarningScript>(warning, "fireBallPrefab", fireBall, "fire", firePrefab, "delayTime", 1f, "positionFireBall", 8f, "speed", 8f);

        // AnimationCurve is linear between keys and flat beyond them, so spawnFireByTime gives 10
        // at time 0, 7 at 60 (10 + (4 - 10) * 60 / 120) and 4 from 120 on.
        controller = Add<MainController>(Make("GameController", null, "GameController"),
            "waterImage", water, "firePrefab", firePrefab, "warningPrefab", warning, "mapSize", new Vector2(20, 20),
            "spawnWaterByTime", new AnimationCurve(new Keyframe(0, 5), new Keyframe(3, 30)),
            "spawnFireByTime", new AnimationCurve(new Keyframe(0, 10), new Keyframe(120, 4)),
            "spawnWarningsByTime", new AnimationCurve(new Keyframe(0, 8), new Keyframe(120, 3)),
            "fireText", firesLeft, "gameUI", game, "menuUI", menu, "menuSong", menuSong, "gameSong", gameSong,
            "maxScoreText", maxScore, "sleepParticles", sleepParticles);
    }

    static void GameOver() {
        // Scene 1 holds only the score text and its controller.
        score = Add<Text>(Make("Score"));
        Add<GameOverController>(Make("GameOver"), "textScore", score);
    }

    static GameObject Fire(GameObject parent, Vector3 position) {
        var fire = Make("Fire", parent, "Fire", position);
        Add<ParticleSystem>(fire, "emissionRate", 10f).Play();
        Add<BoxCollider2D>(fire, "size", new Vector2(1.5f, 1.5f));
        Add<FirePropagator>(fire, "timeToCheckPropage", 3f, "oddsToPropage", 30f);
        return fire;
    }

    static GameObject Make(string name, GameObject parent = null, string tag = "Untagged", Vector3 position = default) {
        // The GameObject constructor has already added the object to Engine.Objects, so it takes
        // part in frames as soon as it is made.
        var made = new GameObject(name) { tag = tag };
        made.transform.parent = parent?.transform;
        // Set after the parent, so the given position is measured from that parent.
        made.transform.localPosition = position;
        return made;
    }

    // Sets the fields as the scene file would: pairs of a name and a value.
    static T Add<T>(GameObject target, params object[] fields) where T : Component, new() {
        var component = target.AddComponent<T>();
        // Walks the fields as name and value pairs. An odd count throws on the missing value, a
        // name with no matching field makes GetField return null and throws, and a value of the
        // wrong type throws from SetValue.
        for (int i = 0; i < fields.Length; i += 2) {
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        }
        return component;
    }

    // "N H V B X Y" runs N frames with the axes at H and V, the left button held (B = 1) and the mouse at
    // screen pixel (X, Y); "click" presses Restart on the game-over screen.
    public static string Command(string line) {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Words that are not numbers become NaN, so "click" or a typo fails the six-number check
        // below.
        var values = words.Select(w => float.TryParse(w, out var value) ? value : float.NaN).ToArray();
        // Trimmed so that " click " also counts; it is checked before the number form.
        if (line.Trim() == "click") {
            // Find sees only active objects; in scene 0 there is no GameOver object, so the line
            // only reports the screen.
            var restart = GameObject.Find("GameOver");
            if (restart != null) {
                restart.GetComponent<GameOverController>().OnRestartClick();
                // This frame lets a scene load asked for by the click take effect, since Engine
                // loads a pending scene at the end of Frame.
                Engine.Frame();
            }
        } else if (values.Length == 6 && !values.Any(float.IsNaN) && int.TryParse(words[0], out var frames)) {
            Input.horizontal = values[1];
            Input.vertical = values[2];
            // Only exactly 1 counts as held; 0.5 or 2 leave the button up.
            Input.mouseButton = values[3] == 1;
            // These inputs stay in force for all N frames and for later lines until changed. With
            // the camera at the origin, pixel (400, 480) maps to world (0, 3), since (480 - 300) /
            // 60 = 3.
            Input.mousePosition = new Vector3(values[4], values[5]);
            for (int i = 0; i < frames; i++) {
                Engine.Frame();
            }
        } else {
            // A malformed line runs no frame and returns no screen line.
            return "usage: N H V B X Y (frames, axes, left button 0/1, mouse pixel) | click";
        }
        return Screen();
    }

    public static string Screen() {
        if (Engine.Scene == 1) {
            return $"scene=1 \"{score.text}\"";
        }
        var at = player.transform.position;
        // Names of the active objects whose AudioSource is playing, in the order they were made,
        // for example "GameSong,FireLeft".
        var playing = Engine.Objects.Where(o => o.activeInHierarchy && o.GetComponent<AudioSource>()?.isPlaying == true).Select(o => o.name);
        return $"scene=0 time={controller.Timer:F2} menu={menu.alpha:F2} \"{maxScore.text}\" game={game.alpha:F2} \"{firesLeft.text}\" " +
            $"water={water.fillAmount:F2} burn={burn.color.a:F2} player=({at.x:F2},{at.y:F2}) sprite={player.sprite.name} order={player.sortingOrder} " +
            $"camera=({camera.position.x:F2},{camera.position.y:F2}) fires={Count("Fire")} light={light.intensity:F2} warnings={Count("Warning")} " +
            $"fireballs={Count("FireBall")} playing={string.Join(",", playing)}";
    }

    /// <summary>
    /// Objects under the inactive Prefabs are not counted, so the templates never show up in
    /// fires=, warnings= or fireballs=.
    /// </summary>
    static int Count(string tag) => Engine.Objects.Count(o => o.activeInHierarchy && o.tag == tag);
}
