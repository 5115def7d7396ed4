/*
 * Checks the game by driving it only through Scenes.Load, Command and Screen and matching parts of
 * the screen line, with a few direct reads of Engine.Objects and script fields. Engine, Input,
 * PlayerPrefs, Random and StaticVariables are static and outlive a test, so each test loads a
 * scene first. Tests that depend on spawns seed Random through Play. At 0.02 s a frame, 50 frames
 * make one second.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of shared/GAME.md, each through the start's scenes and commands, then the rules they rest on.
public class GameTests {

    /// <summary>
    /// Axes at 0, button up, and the mouse on pixel (400, 300), which ScreenToWorldPoint maps to
    /// the camera's own x and y.
    /// </summary>
    const string Still = " 0 0 0 400 300";

    // The first move, one frame to the right, wakes the player.
    static void Play(int seed = 0) {
        // Seeded before the load, so from the first frame a given seed draws the same numbers.
        Random.InitState(seed);
        Scenes.Load(0);
        Scenes.Command("1 1 0 0 400 300");
    }

    static string Run(string command) => Scenes.Command(command);

    /// <summary>
    /// Inactive objects count too, so FiresAt(0, 0) would include the template fire under Prefabs.
    /// </summary>
    static int FiresAt(float x, float y) => Engine.Objects.Count(o => o.tag == "Fire" && Vector3.Distance(o.transform.position, new Vector3(x, y)) < 0.01f);

    [Fact]
    public void MenuShowsTheBestTimeUntilTheFirstMoveStartsPlay() {
        // 12.5 shows as 12, and 12.7 after a restart also shows as 12, so the fraction is dropped.
        PlayerPrefs.SetFloat("timeHigh", 12.5f);
        Scenes.Load(0);
        var line = Run("50" + Still);
        Assert.Contains("menu=1.00 \"Max score: 12\" game=0.00", line);
        Assert.Contains("sprite=sleep", line);
        Assert.EndsWith("fires=0 light=1.00 warnings=0 fireballs=0 playing=MenuSong", line);
        Assert.NotNull(GameObject.Find("SleepParticles"));
        Assert.Contains("time=0.98 menu=0.00 \"Max score: 12\" game=1.00", Run("50 1 0 0 400 300"));
        // Light rises 0.13 per fire: 1.00 with none, 1.13 with one, and 1.26 with two in later
        // tests.
        Assert.EndsWith("fires=1 light=1.13 warnings=0 fireballs=0 playing=GameSong", Run("1" + Still));
        Assert.Null(GameObject.Find("SleepParticles"));
    }

    [Fact]
    public void WalkingDiagonallyIsNoFaster() {
        Scenes.Load(0);
        // 2.08 on each axis times √2 is about 2.94, the straight run's distance.
        Assert.Contains("player=(2.94,0.00)", Run("50 1 0 0 400 300"));
        Scenes.Load(0);
        Assert.Contains("player=(-2.08,2.08)", Run("50 -1 1 0 400 300"));
    }

    [Fact]
    public void SpriteFollowsTheDirection() {
        Play();
        foreach (var (move, sprite) in new[] { ("1 0", "right"), ("-1 0", "left"), ("0 1", "up"), ("0 -1", "down"), ("1 1", "upR"), ("-1 1", "upL"), ("-1 -1", "downL"), ("1 -1", "downR"), ("0 0", "nothing") }) {
            Assert.Contains($" sprite={sprite} ", Run($"1 {move} 0 400 300"));
        }
    }

    [Fact]
    public void HoseReachesTheMouseAndDrainsTheTankThenRefills() {
        Play();
        // Pixel y 480 lies (480 - 300) / 60 = 3 units above the camera centre; one second of
        // spraying leaves the tank at 0.90.
        Assert.Contains("water=0.90", Run("50 0 0 1 400 480"));
        var jet = GameObject.Find("Jet").transform.position;
        Assert.Equal("0.06 1.50", $"{jet.x:F2} {jet.y:F2}");
        Assert.Contains("water=0.99", Run("50" + Still));
    }

    [Fact]
    public void NoWaterFromAnEmptyTankOrOnABurningPlayer() {
        Play();
        StaticVariables.WaterQuantity = 0;
        Run("1 0 0 1 400 480");
        Assert.False(GameObject.Find("Jet").GetComponent<BoxCollider2D>().enabled);
        Play();
        // Two seconds walking right bring the player to the starting fire at (6, 0).
        Run("100 1 0 0 400 300");
        Assert.Contains("water=1.00", Run("10 0 0 1 400 480"));
        Assert.False(GameObject.Find("Jet").GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void JetPutsOutTheFireItTouches() {
        Play();
        // Pixel x 760 is (760 - 400) / 60 = 6 units right of the camera centre, about where the
        // starting fire stands.
        Assert.Contains("\"FIRES LEFT: 1!\"", Run("240 0 0 1 760 300"));
        var line = Run("20 0 0 1 760 300");
        Assert.Contains("\"FIRES LEFT: 0!\"", line);
        Assert.Contains("fires=0 light=1.00", line);
        Assert.EndsWith("playing=GameSong,FireLeft", line);
    }

    [Fact]
    public void FireSpreadsToANeighbouringCell() {
        // With seed 1 nothing has spread at 150 frames (3.0 s, the timeToCheckPropage value); by
        // 155 frames a second fire stands at (8, 0).
        Play(1);
        Assert.Contains("\"FIRES LEFT: 1!\"", Run("150" + Still));
        var line = Run("5" + Still);
        Assert.Contains("\"FIRES LEFT: 2!\"", line);
        Assert.Contains("fires=2 light=1.26", line);
        Assert.Equal(1, FiresAt(8, 0));
    }

    [Theory]
    [InlineData("Fire")]
    [InlineData("Muro")]
    public void SpreadingIsBlockedByAFireOrAWall(string tag) {
        Play(1);
        // A fire blocker is a copy of the fire template, and a wall blocker is a bare object
        // tagged Muro; either gets a box at (8, 0), the cell that seed 1 spreads to.
        var blocker = tag == "Fire" ? Object.Instantiate(GameObject.Find("GameController").GetComponent<MainController>().FirePrefab, new Vector3(8, 0), Quaternion.identity) : new GameObject("Wall") { tag = tag };
        blocker.AddComponent<BoxCollider2D>();
        blocker.transform.position = new Vector3(8, 0);
        Run("155" + Still);
        Assert.Equal(tag == "Fire" ? 1 : 0, FiresAt(8, 0));
    }

    [Fact]
    public void NewFiresAppearInTheMapOverTime() {
        Play();
        Run("400" + Still);
        Run("30 1 0 0 400 300");
        Assert.Contains("fires=1 light=1.13", Run("45" + Still));
        Assert.Contains("\"FIRES LEFT: 2!\"", Run("5" + Still));
        Assert.Contains("fires=2 light=1.26", Scenes.Screen());
        // The fire made last is the new one; it must lie inside the walls.
        var fire = Engine.Objects.Last(o => o.tag == "Fire").transform.position;
        Assert.InRange(fire.x, -10, 10);
        Assert.InRange(fire.y, -10, 10);
    }

    // Stays at the player's spot until the warning falls, then steps aside.
    static void WaitForTheFireBall() {
        Play();
        Assert.Contains("warnings=1 fireballs=0", Run("385" + Still));
        Run("30 1 0 0 400 300");
        Assert.Contains("warnings=1 fireballs=1", Run("40" + Still));
    }

    [Fact]
    public void FireballFallsOnItsWarningShakesTheCameraAndLightsAFire() {
        WaitForTheFireBall();
        var line = Run("28" + Still);
        Assert.Contains("warnings=0 fireballs=1 playing=GameSong,Explosion", line);
        Assert.DoesNotContain("camera=(1.86,0.00)", line);
        Run("15" + Still);
        // The fireball's fire is left of x = 1, on the spot the player has stepped away from.
        Assert.Equal(1, Engine.Objects.Count(o => o.tag == "Fire" && o.activeInHierarchy && o.transform.position.x < 1));
    }

    [Fact]
    public void FireballPassesAWarningThatIsNotItsOwn() {
        WaitForTheFireBall();
        // 99 matches no warning's id.
        GameObject.Find("FireBall(Clone)").GetComponent<FireBallId>().id = 99;
        Assert.Contains("warnings=1 fireballs=1 playing=GameSong", Run("40" + Still));
    }

    [Fact]
    public void FireballKillsThePlayer() {
        Play();
        Assert.Contains("scene=1", Run("500" + Still));
    }

    [Fact]
    public void StandingInFireFadesTheScreenInThenKills() {
        Play();
        // The alpha climbs from 0.21 to 0.99 over 78 frames in the fire, and scene 1 loads two
        // frames later; the stored 3.56 shows as 3.
        Assert.Contains("burn=0.21", Run("100 1 0 0 400 300"));
        Assert.Contains("burn=0.99", Run("78" + Still));
        Assert.Equal("scene=1 \"You survived 3 seconds\"", Run("2" + Still));
        Assert.Equal(3.56, PlayerPrefs.GetFloat("time"), 2);
    }

    [Fact]
    public void SteppingOutOfFireFadesTheScreenBack() {
        Play();
        Run("100 1 0 0 400 300");
        Assert.Contains("burn=0.05", Run("60 -1 0 0 400 300"));
    }

    // The game-over screen after 12.7 s, with the best time so far.
    static string GameOver(float best) {
        PlayerPrefs.SetFloat("timeHigh", best);
        PlayerPrefs.SetFloat("time", 12.7f);
        Scenes.Load(1);
        // One frame lets the scene's scripts run before the line is read.
        return Run("1" + Still);
    }

    [Fact]
    public void GameOverShowsTheTimeAndRestartShowsTheBest() {
        Assert.Equal("scene=1 \"You survived 12 seconds\"", GameOver(0));
        // The menu shows 12 because 12.7 beat the stored best of 0.
        Assert.StartsWith("scene=0 time=0.00 menu=1.00 \"Max score: 12\"", Run("click"));
    }

    [Fact]
    public void BestTimeIsKeptOnlyWhenBeaten() {
        GameOver(20);
        Assert.Equal(20, PlayerPrefs.GetFloat("timeHigh"));
    }

    [Fact]
    public void CameraFollowsThePlayerBehind() {
        Scenes.Load(0);
        // After one second the camera at 2.58 trails the player at 2.94; ten still frames later it
        // has reached 3.00.
        Assert.Contains("player=(2.94,0.00) sprite=right order=0 camera=(2.58,0.00)", Run("50 1 0 0 400 300"));
        Assert.Contains("camera=(3.00,0.00)", Run("10" + Still));
    }

    [Fact]
    public void CameraShakesForASecondAndNotAgainWithin2_5Seconds() {
        Scenes.Load(0);
        var camera = GameObject.Find("Main Camera").GetComponent<MainCamera>();
        Run("100" + Still);
        camera.ShakeCamera();
        Assert.Contains("camera=(0.00,0.00)", Run("30" + Still));
        camera.ShakeCamera();
        Assert.DoesNotContain("camera=(0.00,0.00)", Run("10" + Still));
        Assert.Contains("camera=(0.00,0.00)", Run("50" + Still));
        // Comes 60 frames (1.2 s) after the shake that ran, so the camera stays at the origin.
        camera.ShakeCamera();
        Assert.Contains("camera=(0.00,0.00)", Run("10" + Still));
    }

    [Fact]
    public void PlayerDrawsInFrontInsideTheBehindTrigger() {
        Scenes.Load(0);
        // The up-left walk enters the Behind box at (-4, 4); the walk back down-right leaves it.
        Assert.Contains("order=1", Run("60 -1 1 0 400 300"));
        Assert.Contains("order=0", Run("60 1 -1 0 400 300"));
    }

    [Fact]
    public void EasterEggStopsTheGameSongAndPlaysItsOwn() {
        Scenes.Load(0);
        // 170 frames down-left reach the Greys box at (-8, -8).
        Assert.EndsWith("playing=Greys", Run("170 -1 -1 0 400 300"));
    }
}
