// The start: plays the engine host's part. It builds the menu and day scenes and the micro-game
// prefabs in code (there are no engine scene or prefab files), feeds typed keys to the engine
// stand-in in stubs/ and prints what would be on screen after each command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Length of every frame the host runs; a command's seconds become whole frames of it, so "left
    /// 3" is 96 frames. 1/32 is a power of two, so it is an exact float.
    /// </summary>
    public const float FrameLength = 1 / 32f;

    /// <summary>
    /// Maps command words to keys. "wait" maps to null, so its frames pass with no key. Run relies
    /// on the KeyCode order, with Space and Escape ahead of the arrows, to tell presses from held
    /// arrows.
    /// </summary>
    static readonly Dictionary<string, KeyCode?> keys = new Dictionary<string, KeyCode?>
    {
        ["space"] = KeyCode.Space, ["escape"] = KeyCode.Escape, ["left"] = KeyCode.LeftArrow,
        ["right"] = KeyCode.RightArrow, ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["wait"] = null,
    };

    public static void Main()
    {
        // Screen formats numbers with the current culture, so this keeps a dot as the decimal sign
        // (a0.50, not a0,50) on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Start();
        Console.WriteLine(Screen());
        string line;
        // The quit flag is checked first, so no further line is read once a frame has called
        // Application.Quit; end of input (ReadLine gives null) also ends the loop.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            // A rejected command runs no frame and prints no screen.
            Console.WriteLine(Run(line) ? Screen() : "unknown command: " + line);
        }
    }

    /// <summary>
    /// Lists the scenes in build order and loads scene 0.
    /// </summary>
    public static void Start()
    {
        // Clearing and refilling lets Start be called again, as the tests do, without the list
        // growing; index 0 is the menu and index 1 is the day.
        Engine.scenes.Clear();
        Engine.scenes.AddRange(new Action[] { MainMenu, Day });
        // quit is reset so that a new run after Escape can start over.
        Engine.quit = false;
        // LoadScene only records the index. In the zero-length frame below, any scripts still live
        // get Start and Update first. Then every existing object is destroyed, the menu is built,
        // and Awake and OnEnable are sent. The new scripts get Start and their first Update only
        // in the next frame.
        SceneManager.LoadScene(0);
        Engine.Frame(0);
    }

    /// <summary>
    /// Runs a command's frames: a pressed key goes down in the first, an arrow is held in all.
    /// </summary>
    public static bool Run(string command)
    {
        // Accepts a known key name and optional seconds. An empty line, a third word, an unknown
        // name or an unparsable number all return false.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float seconds = 0;
        if (words.Length == 0 || words.Length > 2 || !keys.TryGetValue(words[0], out var key)
            || (words.Length == 2 && !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)))
        {
            return false;
        }
        // Arrows follow Escape in KeyCode, so this is true for the four arrows only. For "wait",
        // the null key compares as false.
        bool arrow = key > KeyCode.Escape;
        // Seconds become rounded frames, with at least one. "wait" alone is 1 frame and "up 0.5"
        // is 16. "wait 0.01" rounds to 0 and still runs 1, and a negative time also runs 1.
        int frames = Math.Max(1, (int)Math.Round(seconds / FrameLength));
        // A frame that sets quit ends the command early.
        for (int i = 0; i < frames && !Engine.quit; i++)
        {
            // Space and Escape reach GetKeyDown in the first frame only, so one command is one
            // press. An arrow is passed as held in every frame, for GetAxisRaw.
            Engine.Frame(FrameLength, !arrow && i == 0 ? key : null, arrow ? key : null);
        }
        return true;
    }

    /// <summary>
    /// Each active object that shows something, with its position, then the sounds playing.
    /// </summary>
    public static string Screen()
    {
        // Objects are listed in Engine.objects order, which is creation order; inactive ones are
        // left out.
        var shown = new List<string>();
        foreach (var obj in Engine.objects.Where(o => o.activeInHierarchy))
        {
            var text = obj.GetComponent<TextMeshProUGUI>();
            var group = obj.GetComponent<CanvasGroup>();
            // An object is listed if it has an enabled SpriteRenderer or non-empty text, unless
            // its CanvasGroup alpha is 0 or less. With no CanvasGroup the alpha test gives null
            // and skips nothing, while an intro at alpha 0 stays off the screen.
            if ((obj.GetComponent<SpriteRenderer>()?.enabled != true && string.IsNullOrEmpty(text?.text)) || group?.alpha <= 0) continue;
            var position = obj.transform.position;
            // Positions are world positions rounded to whole units, e.g. Character2(-150,-200).
            var item = obj.name + (text != null ? "\"" + text.text + "\"" : "") + $"({position.x:0},{position.y:0})";
            if (group != null) item += $" a{group.alpha:0.00} x{obj.transform.localScale.x:0.00}";
            var animator = obj.GetComponent<Animator>();
            // The animator's clip time is shown only once it has moved past 0.
            if (animator?.clock > 0) item += $" t{animator.clock:0.00}";
            shown.Add(item);
        }
        // Sounds are taken from every object, active or not, but only from sources that are
        // playing and have a clip. Each one is written as ~ plus the clip name, e.g. ~Music.
        shown.AddRange(Engine.objects.SelectMany(o => o.components.OfType<AudioSource>()).Where(a => a.isPlaying && a.clip != null).Select(a => "~" + a.clip.name));
        return string.Join(" ", shown);
    }

    static void MainMenu()
    {
        Make("MainMenu").AddComponent<MainMenuController>();
    }

    /// <summary>
    /// Scene 1. Everything is built and wired here before any script wakes: Engine.Frame sends
    /// Awake and OnEnable to root objects only after this method returns, so scripts find these
    /// fields already set.
    /// </summary>
    static void Day()
    {
        var manager = Make("GameManager", sprite: false);
        var game = manager.AddComponent<GameManager>();
        var day = manager.AddComponent<DayController>();
        // The result source gets no clip here; the tests later find victoryClip or defeatClip in
        // it.
        game.resultAudioSource = manager.AddComponent<AudioSource>();
        day.musicSource = Sound(manager, "Music");
        day.crowSource = Sound(manager, "Crow");
        game.victoryClip = new AudioClip { name = "Victory" };
        game.defeatClip = new AudioClip { name = "Defeat" };
        // The three backgrounds start as inactive roots, so their scripts wake only when
        // SetActive(true) is called on them.
        day.startBackground = Background("StartBackground");
        day.startNewDayBackground = Background("NewDayBackground");
        day.startNewDayBackground.AddComponent<NewDayController>().dayText = Make("DayText", day.startNewDayBackground, sprite: false).AddComponent<TextMeshProUGUI>();
        day.dayBackground = Background("DayBackground");
        // Characters stand at x -450, -150, 150 and 450 (300·i − 750), y −200. Arms stand at x
        // −400, −100 and 200, y −100. Only the first of each starts active.
        day.characters = Enumerable.Range(1, 4).Select(i => Make("Character" + i, day.dayBackground, 300 * i - 750, -200, active: i == 1)).ToList();
        day.charactersArms = Enumerable.Range(1, 3).Select(i => Make("Arm" + i, day.dayBackground, 300 * i - 700, -100, active: i == 1)).ToList();
        day.gameEnded = Make("GameOver", active: false);
        day.todayMicrogames = new List<GameObject>();
        // The micro-game templates hang under this inactive holder, so none of their scripts start
        // or update and their colliders never touch. Only copies made by Instantiate, which become
        // active roots, play.
        var prefabs = Make("Prefabs", sprite: false, active: false);
        game.microGamesList = new List<GameObject> { Burger(prefabs), Dishes(prefabs), Glass(prefabs) };
    }

    static GameObject Burger(GameObject holder)
    {
        var burger = Make("Burger", holder, sprite: false);
        var controller = burger.AddComponent<BurguerGameController>();
        controller.background = Make("Background", burger);
        controller.animatedBackground = Make("AnimatedBackground", burger, active: false);
        // The plate starts 300 below the centre; the tests move it at speed units per second.
        var plate = Make("Plate", burger, 0, -300);
        plate.AddComponent<BurguerController>().speed = 1000;
        Attach(plate);
        Box(plate, 300, 40);
        // A wide, spriteless floor 200 under the plate; it is the only object here given layer 6.
        Box(Make("Floor", burger, 0, -500, sprite: false), 4000, 40).gameObject.layer = 6;
        controller.ingredients = new List<GameObject>();
        foreach (var name in new[] { "BottomBun", "Patty", "TopBun" })
        {
            // Each ingredient starts 600 above the centre with a solid box, a sound source without
            // a clip and a Top point like the plate's.
            var ingredient = Make(name, burger, 0, 600);
            ingredient.AddComponent<Ingredient>().speed = 40;
            ingredient.AddComponent<AudioSource>();
            Box(ingredient, 250, 40);
            Attach(ingredient);
            controller.ingredients.Add(ingredient);
        }
        Intro(burger, "Monte o hamburguer!");
        return burger;
    }

    static GameObject Dishes(GameObject holder)
    {
        var dishes = Make("Dishes", holder, sprite: false);
        var controller = dishes.AddComponent<CleanGameController>();
        controller.speed = 800;
        Sound(dishes, "Scrub");
        // The cleaner starts 400 below the centre with a 100 by 100 solid box.
        controller.cleaner = Make("Cleaner", dishes, 0, -400);
        Box(controller.cleaner, 100, 100);
        controller.clearDishes = Enumerable.Range(0, 3).Select(i => Make("Dish" + i, dishes)).ToList();
        // Five timer marks at x −200 to 200 in steps of 100, all hidden at first.
        controller.visualTimer = Enumerable.Range(0, 5).Select(i => Make("Timer" + i, dishes, 100 * i - 200, 450, active: false)).ToList();
        for (int i = 0; i < 2; i++)
        {
            // Two dirt patches at y −150 and 150 with trigger boxes, so the engine sends trigger
            // enter and exit messages rather than collision ones.
            var dirt = Make("Dirt" + i, dishes, 0, 300 * i - 150);
            dirt.AddComponent<DirtyDish>().ciclyes = 2;
            Box(dirt, 300, 100, true);
        }
        Intro(dishes, "Lave a louca!");
        return dishes;
    }

    static GameObject Glass(GameObject holder)
    {
        // The glass's own sprite is the stream; the fill clip's events open and close the sweet spot.
        var glass = Make("Glass", holder);
        var controller = glass.AddComponent<FillController>();
        Sound(glass, "Pour");
        controller.animator = Clip(glass);
        // Event times are on the clip clock, which advances by deltaTime times the animator speed.
        // At speed 1 the sweet spot opens 2 seconds and closes 2.5 seconds into the 3-second clip.
        controller.animator.events.Add((2f, nameof(FillController.EnableSweetSpot)));
        controller.animator.events.Add((2.5f, nameof(FillController.DisableSweetSpot)));
        // The second clip, on a child 200 below, has no events.
        controller.animatorWithoutStream = Clip(Make("GlassFill", glass, 0, -200));
        controller.winIndicator = Make("WinLine", glass, 0, 100);
        Intro(glass, "Encha o copo!");
        return glass;
    }

    /// <summary>
    /// The text starts 400 above the centre at half scale and alpha 0, so Screen hides it until it
    /// is faded in.
    /// </summary>
    static void Intro(GameObject microGame, string text)
    {
        var intro = Make("Intro", microGame, 0, 400, sprite: false);
        intro.transform.localScale = Vector3.one * 0.5f;
        intro.AddComponent<CanvasGroup>().alpha = 0;
        intro.AddComponent<TextMeshProUGUI>().text = text;
        intro.AddComponent<TextIntroController>().microGame = microGame;
    }

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, bool sprite = true, bool active = true)
    {
        var obj = new GameObject(name);
        // SetParent comes before localPosition, so x and y are relative to the parent. The
        // SetActive below never wakes a new object, so components added after Make are woken later
        // by the scene load, by Instantiate or by SetActive(true).
        obj.transform.SetParent(parent?.transform);
        obj.transform.localPosition = new Vector3(x, y, 0);
        if (sprite) obj.AddComponent<SpriteRenderer>();
        obj.SetActive(active);
        return obj;
    }

    static GameObject Background(string name)
    {
        var background = Make(name, active: false);
        background.AddComponent<BackGroundController>();
        return background;
    }

    static AudioSource Sound(GameObject obj, string clip)
    {
        var source = obj.AddComponent<AudioSource>();
        source.clip = new AudioClip { name = clip };
        return source;
    }

    /// <summary>
    /// Each clip is 3 seconds of animator time and advances only while SetBool has turned it on.
    /// </summary>
    static Animator Clip(GameObject obj)
    {
        var animator = obj.AddComponent<Animator>();
        animator.length = 3;
        return animator;
    }

    /// <summary>
    /// The box is width by height, centred on the object's world position. If either box in a pair
    /// is a trigger, the pair gets trigger messages; otherwise it gets collision messages.
    /// </summary>
    static Collider2D Box(GameObject obj, float width, float height, bool trigger = false)
    {
        var collider = obj.AddComponent<Collider2D>();
        collider.size = new Vector3(width, height, 0);
        collider.isTrigger = trigger;
        return collider;
    }

    /// <summary>
    /// Gives obj a connection script whose point is a spriteless child 30 above it.
    /// </summary>
    static void Attach(GameObject obj) => obj.AddComponent<ConnectionController>().connectionTransform = Make("Top", obj, 0, 30, sprite: false).transform;
}
