using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps global state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static DayController Day => GameManager.instance.dayController;

    static AudioSource Result => GameManager.instance.resultAudioSource;

    /// <summary>
    /// This is the micro-game being played. Only Instantiate gives a root a name ending in (Clone),
    /// and the copy's children keep plain names.
    /// </summary>
    static GameObject Current => Engine.objects.First(o => o.name.EndsWith("(Clone)"));

    /// <summary>
    /// Templates and copies share child names. Copies are appended to Engine.objects after the
    /// templates, so the last match belongs to the live copy.
    /// </summary>
    static GameObject Last(string name) => Engine.objects.Last(o => o.name == name);

    /// <summary>
    /// Uses activeSelf rather than activeInHierarchy, so objects under a hidden background still
    /// count as shown.
    /// </summary>
    static bool[] Shown(System.Collections.Generic.IEnumerable<GameObject> objects) => objects.Select(o => o.activeSelf).ToArray();

    static void Run(params string[] commands)
    {
        // A rejected command fails the test, with the command as the message.
        foreach (var command in commands) Assert.True(Program.Run(command), command);
    }

    // From the main menu into the day; game, when given, is the only micro-game left for the day.
    static void ToDay(string game = null)
    {
        Program.Start();
        // Space on the menu loads the day at the end of that frame; the wait frame then runs Start
        // on the day scripts.
        Run("space", "wait");
        // The list holds the templates, so the names to match are plain ones such as Burger, not
        // the (Clone) names.
        if (game != null) Day.todayMicrogames.RemoveAll(g => g.name != game);
    }

    // Plays the current micro-game as a player would, to a win or a loss, at the day's speed.
    static void Play(bool win)
    {
        var game = Current;
        // Seconds per stroke: 1 at speed 1, 0.8 at speed 1.25, written with a dot so that Run can
        // parse it.
        string stroke = FormattableString.Invariant($" {1 / GameManager.instance.SpeedMultiplier}");
        // Glass: 6 seconds without a press is a loss. Dishes: four alternating strokes win, and
        // 8.5 idle seconds lose. Burger: holding left for 3 seconds loses.
        if (game.GetComponent<FillController>() != null && !win) Run("wait 6");
        else if (game.GetComponent<FillController>() != null)
        {
            // Lets the clip start, then steps single frames until it is past 2.1, inside the 2 to
            // 2.5 sweet spot, and presses.
            Run("wait 3");
            while (game.GetComponent<Animator>().clock < 2.1f) Run("wait");
            Run("space");
        }
        else if (game.GetComponent<CleanGameController>() != null) Run(win ? new[] { "wait 3", "up" + stroke, "down" + stroke, "up" + stroke, "down" + stroke } : new[] { "wait 8.5" });
        else if (!win) Run("left 3", "wait 3");
        else
        {
            Run("wait");
            // Each ingredient is waited for until it is active and given one more frame before the
            // offset is measured.
            foreach (var ingredient in game.GetComponent<BurguerGameController>().ingredients)
            {
                while (!ingredient.activeSelf) Run("wait 0.1");
                Run("wait");
                var plate = Last("Plate").GetComponent<BurguerController>();
                float offset = ingredient.transform.position.x - plate.transform.position.x;
                // Holds the arrow for offset/speed seconds to bring the plate under the piece. An
                // offset of −250 at speed 1000 gives "left 0.25": 8 frames of 31.25 units.
                Run(FormattableString.Invariant($"{(offset > 0 ? "right" : "left")} {Math.Abs(offset) / plate.speed}"));
            }
            Run("wait 2.5");
        }
    }

    [Fact]
    public void MainMenuSpaceLoadsTheDayAndEscapeQuits()
    {
        Program.Start();
        Run("escape");
        Assert.True(Engine.quit);
        ToDay();
        Assert.True(Day.startBackground.activeInHierarchy);
        Assert.Contains("StartBackground(0,0)", Program.Screen());
    }

    [Fact]
    public void DayDrawsEachMicroGameOnceThenStartsANewDay()
    {
        ToDay();
        Run("wait 5");
        Assert.False(Day.startBackground.activeSelf);
        var drawn = new[] { true, false, true }.Select((win, i) =>
        {
            if (i > 0) Run("space");
            var name = Current.name;
            Play(win);
            Run("wait 5");
            return name;
        }).ToList();
        // Sorted because the draw order is random; each of the three games comes up once.
        Assert.Equal(new[] { "Burger(Clone)", "Dishes(Clone)", "Glass(Clone)" }, drawn.OrderBy(n => n));
        // One loss out of three takes lives from 3 to 2.
        Assert.Equal(2, GameManager.instance.lives);

        // Space after the last game shows the new day, with lives back at 3, the list refilled and
        // speed 1.25. The next space starts the day and takes one game off the list.
        Run("space");
        Assert.Contains("DayText\"Dia 1\"", Program.Screen());
        Assert.True(Day.crowSource.isPlaying);
        Assert.Equal(3, GameManager.instance.lives);
        Assert.Equal(3, Day.todayMicrogames.Count);
        Assert.Equal(1.25f, GameManager.instance.SpeedMultiplier);
        Run("space");
        Assert.False(Day.crowSource.isPlaying);
        Assert.Equal(2, Day.todayMicrogames.Count);
    }

    [Fact]
    public void ResultsPlayTheirClipAndMoveLivesAndHelpers()
    {
        ToDay();
        Run("space");
        Play(true);
        Assert.Same(GameManager.instance.victoryClip, Result.clip);
        Assert.True(Result.isPlaying);
        Run("wait 5");
        Assert.DoesNotContain(Engine.objects, o => o.name.EndsWith("(Clone)"));
        Assert.True(Day.dayBackground.activeSelf);
        // A win shows the next character; a loss hides it again.
        Assert.Equal(new[] { true, true, false, false }, Shown(Day.characters));

        Run("space");
        Play(false);
        Assert.Same(GameManager.instance.defeatClip, Result.clip);
        Assert.Equal(2, GameManager.instance.lives);
        Run("wait 5");
        Assert.Equal(new[] { true, false, false, false }, Shown(Day.characters));
    }

    [Fact]
    public void BurgerPlateKeepsItsLimitsAndTheStackWinsOrTheFloorLoses()
    {
        ToDay("Burger");
        Run("space", "left 3");
        var plate = Last("Plate").transform;
        float stopped = plate.position.x;
        // Held left, the plate stops at most one frame's move (1000 × 1/32 = 31.25) past −1700,
        // and it stays there after release.
        Assert.InRange(stopped, -1700 - 1000 * Program.FrameLength, -1700);
        Run("wait 3");
        Assert.Equal(stopped, plate.position.x);
        Assert.Equal(GameManager.instance.defeatClip, Result.clip);
        Assert.Equal(2, GameManager.instance.lives);

        ToDay("Burger");
        Run("space");
        Play(true);
        var ingredients = Current.GetComponent<BurguerGameController>().ingredients;
        // The stack sits 30 apart from −270 up: the plate is at −300, and each Top point is 30
        // above its object.
        Assert.Equal(new[] { -270f, -240f, -210f }, ingredients.Select(i => i.transform.position.y));
        plate = Last("Plate").transform;
        Assert.Equal(GameManager.instance.victoryClip, Result.clip);
        float onPlate = ingredients[2].transform.position.x - plate.position.x;
        Run("right 0.5");
        // The top piece moves with the plate, to two decimals.
        Assert.Equal(onPlate, ingredients[2].transform.position.x - plate.position.x, 2);
    }

    [Fact]
    public void DishesWearOffLayerByLayerAndTheTimerCanLose()
    {
        ToDay("Dishes");
        Run("space", "up 1");
        var controller = Current.GetComponent<CleanGameController>();
        var scrub = controller.GetComponent<AudioSource>();
        // After one second of up, the cleaner is still at −400.
        Assert.Equal(-400, controller.cleaner.transform.position.y);
        Run("wait 2", "up 1");
        // The scrub sound plays while the arrow is held and stops one frame after release.
        Assert.True(scrub.isPlaying);
        Run("wait");
        Assert.False(scrub.isPlaying);
        Run("down 1", "up 1");
        // Dishes appear one by one with the strokes; after the fourth stroke all three show and
        // the game is won.
        Assert.Equal(new[] { true, false, false }, Shown(controller.clearDishes));
        Run("down 1");
        Assert.Equal(new[] { true, true, true }, Shown(controller.clearDishes));
        Assert.Equal(GameManager.instance.victoryClip, Result.clip);

        ToDay("Dishes");
        Run("space", "wait 5");
        controller = Current.GetComponent<CleanGameController>();
        // After 5 seconds two of the five timer marks show; 3.1 seconds more fill all five and
        // lose the game.
        Assert.Equal(new[] { true, true, false, false, false }, Shown(controller.visualTimer));
        Run("wait 3.1");
        Assert.All(controller.visualTimer, t => Assert.True(t.activeSelf));
        Assert.Equal(GameManager.instance.defeatClip, Result.clip);
    }

    [Fact]
    public void GlassWinsOnlyInsideTheSweetSpot()
    {
        ToDay("Glass");
        // A press 5.2 seconds after starting falls inside the sweet spot, wins and keeps all
        // lives.
        Run("space", "wait 5.2", "space");
        Assert.Equal(GameManager.instance.victoryClip, Result.clip);
        Assert.Equal(3, GameManager.instance.lives);

        ToDay("Glass");
        // A press after 1 second loses and freezes the clip where it stood.
        Run("space", "wait 1", "space");
        var animator = Current.GetComponent<Animator>();
        float frozen = animator.clock;
        Run("wait 3");
        Assert.Equal(frozen, animator.clock);
        Assert.Equal(GameManager.instance.defeatClip, Result.clip);
        Assert.Equal(2, GameManager.instance.lives);

        ToDay("Glass");
        // With no press, the life is still there at 5.4 seconds and gone by 5.7.
        Run("space", "wait 5.4");
        Assert.Equal(3, GameManager.instance.lives);
        Run("wait 0.3");
        Assert.Equal(2, GameManager.instance.lives);
    }

    [Fact]
    public void IntroTextGrowsAndFadesInThenFadesOut()
    {
        ToDay();
        Run("space", "wait 1");
        var intro = Last("Intro");
        // After one second the intro is fully shown at scale 1; a second later it is partly faded,
        // and after a third it is gone.
        Assert.Equal(1, intro.GetComponent<CanvasGroup>().alpha, 2);
        Assert.Equal(1, intro.transform.localScale.x, 2);
        Run("wait 1");
        Assert.InRange(intro.GetComponent<CanvasGroup>().alpha, 0.5f, 0.9f);
        Run("wait 1");
        Assert.Equal(0, intro.GetComponent<CanvasGroup>().alpha, 2);
    }

    [Fact]
    public void EscapeQuitsFromTheDay()
    {
        ToDay();
        Run("escape");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void LivesHelpersAndDaysKeepTheirBounds()
    {
        ToDay();
        for (int i = 0; i < 3; i++)
        {
            Run("space");
            Play(false);
            Run("wait 5");
        }
        // Three losses end the game: no lives left, the game-over object shown, the day background
        // hidden and only the first character left.
        Assert.Equal(0, GameManager.instance.lives);
        Assert.True(Day.gameEnded.activeSelf);
        Assert.False(Day.dayBackground.activeSelf);
        Assert.Equal(new[] { true, false, false, false }, Shown(Day.characters));

        ToDay();
        for (int i = 0; i < 4; i++)
        {
            Run("space");
            // The fourth game falls on the next day, after the extra space that leaves the new-day
            // screen.
            if (i == 3) Run("space");
            Play(true);
            Run("wait 5");
        }
        Assert.Equal(new[] { true, true, true, false }, Shown(Day.characters));
        Assert.Equal(3, GameManager.instance.lives);
        // Four wins show three characters, keep lives at 3 and pass one day.
        Assert.Equal(1, Day.currentDay);

        ToDay("Glass");
        // Starting from day 3, the only game is lost and the next day begins; the fourth character
        // shows, and the speed reaches 2 with a full list again.
        Day.currentDay = 3;
        Run("space", "wait 6", "wait 5");
        Assert.True(Day.characters[3].activeSelf);
        Run("space");
        Assert.Equal(2f, GameManager.instance.SpeedMultiplier);
        Assert.Equal(3, Day.todayMicrogames.Count);
    }
}
