/*
 * Plays the example's scenes through the host stub with a fixed 1/60 s frame. It checks the game
 * by reading object state and the sound lines the audio stub writes to standard output, which the
 * constructor redirects into a StringWriter. Each test starts from a reset host, a cleared
 * GameManager.Instance and a loaded menu, and tests run one at a time because that state is
 * static. RunUntil runs frames until a condition holds or a time limit passes. NewRound, Crash and
 * ShowCanvas build on it to reach a round, end it and show its canvas.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs, through the example's scenes, with a fixed frame time.
public class GameTests
{
    const float Step = 1f / 60;
    readonly StringWriter sounds = new StringWriter();

    // A new run of the program: the menu loaded, nothing kept from another test.
    public GameTests()
    {
        Host.Reset();
        // Clears the static Instance by reflection, so a GameManager from an earlier test is not
        // picked up.
        typeof(GameManager).GetProperty("Instance").SetValue(null, null);
        Console.SetOut(sounds);
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        // The load is applied at the end of this frame, after the Start pass, so the menu's
        // behaviours start only in the next one.
        Host.Frame(Step);
        Host.Frame(Step); // the menu's Start
    }

    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    static T Find<T>() where T : Object => All<T>().FirstOrDefault();

    static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += Step) Host.Frame(Step);
    }

    static void RunUntil(Func<bool> done, float seconds)
    {
        // done is checked before each frame, so nothing runs when it already holds; past the time
        // limit the final assert fails the test.
        for (float t = 0; t < seconds && !done(); t += Step) Host.Frame(Step);
        Assert.True(done());
    }

    // The menu's new-game button, played to the loaded round.
    static GameManager NewRound()
    {
        Find<MenuController>().ChangeScene();
        RunUntil(() => Host.scene == "MainScene", 1);
        return GameManager.Instance;
    }

    // Keeps the ball out of the walls' way.
    static void Dodge() => Find<ball>().transform.position.x = -100;

    // Puts the ball in the first wall's lane and waits for the hit.
    static void Crash(GameManager game)
    {
        RunUntil(() => Find<MoveWall>() != null, 1);
        // The ball begins in the upper lane, so a wall below y 0 needs a flip to meet it.
        if (Find<MoveWall>().transform.position.y < 0) Host.Press(KeyCode.Space);
        RunUntil(() => game.over, 3);
    }

    // The first T to spawn: at x 11 in the lane at +-y, then scrolling left with the game speed.
    static Transform Scrolls<T>(GameManager game, float y, float seconds) where T : Component
    {
        RunUntil(() => Find<T>() != null, seconds);
        var spawned = Find<T>().transform;
        Assert.InRange(spawned.position.x, 10.8f, 11);
        Assert.Equal(y, Math.Abs(spawned.position.y));
        float x = spawned.position.x;
        // At speed 2 the test expects one frame to move it 20 * Step, about 0.33 units left.
        game.speed = 2;
        Host.Frame(Step);
        Assert.Equal(x - 20 * Step, spawned.position.x, 0.01);
        return spawned;
    }

    // GameOver's wait is two seconds of real time; a busy machine may resume it a little later.
    static void ShowCanvas(GameManager game)
    {
        // Frames here run faster than real time, so the test sleeps the full two seconds first,
        // then polls about every 20 ms for up to 100 frames.
        Thread.Sleep(2000);
        for (int tries = 0; tries < 100 && !game.overCanva.activeSelf; tries++)
        {
            Thread.Sleep(20);
            Host.Frame(Step);
        }
        Assert.True(game.overCanva.activeSelf);
    }

    [Fact]
    public void NewGame_PlaysItsClipThenStartsAFreshRound()
    {
        var game = GameManager.Instance;
        // Values left from a finished round on the menu's GameManager, which the new round must
        // reset.
        game.speed = 3;
        game.timer = 9;
        game.over = true;

        Find<MenuController>().ChangeScene();
        Host.Frame(Step);
        Assert.Contains("sound: newgameclip", sounds.ToString());
        // One frame after the click the clip has played but the scene has not changed yet.
        Assert.Equal("MainMenu", Host.scene);

        RunUntil(() => Host.scene == "MainScene", 1);
        Assert.Equal(0f, game.timer);
        Assert.Equal(1f, game.speed);
        Assert.False(game.over);
        Assert.True(game.score.enabled);
    }

    [Fact]
    public void Quit_EndsTheProgramWhenItsClipEnds()
    {
        Find<MenuController>().QuitGame();
        Host.Frame(Step);
        Assert.Contains("sound: quitclip", sounds.ToString());
        Assert.False(Host.quit);
        RunUntil(() => Host.quit, 1);
    }

    [Fact]
    public void Flip_MovesTheBallToTheOtherLaneAndReversesItsSpin()
    {
        NewRound();
        Dodge();
        var player = Find<ball>();
        var sprite = player.GetComponent<SpriteRenderer>();
        Host.Frame(Step);
        Assert.Equal(0.6688f, player.transform.position.y);

        float angle = player.transform.rotation.eulerAngles.z;
        Host.Press(KeyCode.Space);
        Host.Frame(Step);
        Assert.Equal(-0.6688f, player.transform.position.y);
        // The lower lane tints the ball's red channel to 1; back in the upper lane it is 0.
        Assert.True(sprite.color.r >= 1);
        Assert.True(player.transform.rotation.eulerAngles.z > angle);
        Assert.Contains("sound: changesideclip", sounds.ToString());

        angle = player.transform.rotation.eulerAngles.z;
        Host.Press(KeyCode.Mouse0);
        Host.Frame(Step);
        Assert.Equal(0.6688f, player.transform.position.y);
        Assert.Equal(0f, sprite.color.r);
        Assert.True(player.transform.rotation.eulerAngles.z < angle);
    }

    [Fact]
    public void ScoreAndSpeed_GrowWithTimeSurvivedAndStopWhenOver()
    {
        var game = NewRound();
        Dodge();
        Run(2.5f);
        Assert.Equal("2", game.score.text);
        // After 2.5 s the score shows the whole seconds, 2, and the speed is 1 + 0.05 * 2.5 =
        // 1.125.
        Assert.Equal(1.125, game.speed, 0.01);

        game.over = true;
        float speed = game.speed;
        Run(1);
        Assert.Equal("2", game.score.text);
        Assert.Equal(speed, game.speed);
    }

    [Fact]
    public void Walls_SpawnInALaneScrollWithTheSpeedAndGoPastTheLeftEdge()
    {
        var game = NewRound();
        Dodge();
        var wall = Scrolls<MoveWall>(game, 1.29f, 1);

        // Waits until walls stand in both lanes, when the y > 0 flags have two distinct values.
        RunUntil(() => All<MoveWall>().Select(w => w.transform.position.y > 0).Distinct().Count() == 2, 10);
        Host.Frame(Step);
        foreach (var w in All<MoveWall>())
        {
            bool upper = w.transform.position.y > 0;
            Assert.Equal(upper ? 0 : -180, w.transform.rotation.eulerAngles.z);
            Assert.Equal(upper ? 0 : 1, w.GetComponent<SpriteRenderer>().color.r);
        }

        var first = wall.GetComponent<MoveWall>();
        RunUntil(() => !All<MoveWall>().Contains(first), 2);
        Assert.InRange(wall.position.x, -11.5f, -10.6f);
    }

    [Fact]
    public void WallGaps_ShrinkAsSpeedGrows()
    {
        var game = NewRound();
        Dodge();
        // Spawn gaps lie within 1 to 2.5 s at speed 1 and within 0.2 to 0.8 s at speed 5, with one
        // frame of slack either way.
        Assert.InRange(Gaps(game, 1).Min(), 1 - Step, 2.5f + Step);
        Assert.InRange(Gaps(game, 5).Max(), 0.2f - Step, 0.8f + Step);
    }

    static IEnumerable<float> Gaps(GameManager game, float speed)
    {
        var seen = new HashSet<MoveWall>(All<MoveWall>());
        var spawned = new List<float>();
        for (int frame = 0; frame < 600; frame++)
        {
            game.speed = speed;
            Host.Frame(Step);
            // HashSet.Add is true only for a wall not seen before, so each wall is recorded once,
            // at the frame it first appears.
            spawned.AddRange(All<MoveWall>().Where(seen.Add).Select(w => frame * Step));
        }
        // Gaps between consecutive spawns: times 0.5, 2.0 and 3.2 give 1.5 and 1.2.
        return spawned.Skip(1).Zip(spawned, (later, earlier) => later - earlier);
    }

    [Fact]
    public void Crash_EndsTheRoundAndShowsTheCanvasTwoSecondsLater()
    {
        var game = NewRound();
        var player = Find<ball>().transform;
        Crash(game);
        Assert.Contains("sound: dieclip", sounds.ToString());
        var walls = All<MoveWall>().ToDictionary(w => w, w => w.transform.position);
        float y = player.position.y;

        Run(0.5f);
        Assert.True(player.position.y < y);
        Assert.Equal(walls.Keys, All<MoveWall>());
        foreach (var (w, at) in walls)
        {
            Assert.Equal(at.x, w.transform.position.x);
            Assert.True(w.transform.position.y < at.y);
        }

        y = player.position.y;
        Host.Press(KeyCode.Space);
        Host.Frame(Step);
        // A flip after the game ends moves the ball at most half a unit, not across to the other
        // lane.
        Assert.InRange(y - player.position.y, 0, 0.5f);

        Assert.False(game.overCanva.activeSelf);
        ShowCanvas(game);
        Assert.Contains("sound: endgameclip", sounds.ToString());
    }

    [Fact]
    public void Pickup_DriftsLeftAndLowersTheSpeedWhenItTouchesTheBall()
    {
        var game = NewRound();
        Dodge();
        var pickup = Scrolls<Arrow>(game, 1.1f, 11);

        // The pickup's collider is a trigger, so overlapping the ball sends OnTriggerEnter2D
        // during the next frame.
        pickup.position = Find<ball>().transform.position;
        float speed = game.speed;
        Host.Frame(Step);
        // Lost speed: the speed before the frame plus that frame's growth of 0.05 * Step, minus
        // the speed after. It is expected between 0.01 and 0.2.
        Assert.InRange(speed + 0.05f * Step - game.speed, 0.01f - 1e-4f, 0.2f + 1e-4f);
        Assert.Null(Find<Arrow>());
        Assert.Contains("sound: changeTime", sounds.ToString());
    }

    [Fact]
    public void Pickup_IsNotSpawnedWhereAWallStands()
    {
        NewRound();
        Dodge();
        foreach (float lane in new[] { 1.1f, -1.1f })
            Object.Instantiate(Find<SpawnWalls>().spawnObject, new Vector3(11, lane, 0), Quaternion.identity).GetComponent<Rigidbody2D>().gravityScale = 0;
        Run(11);
        Assert.Null(Find<Arrow>());
    }

    [Fact]
    public void Scenery_CloudsAboveStarsBelowDriftAtAFixedSpeed()
    {
        var game = NewRound();
        Host.Frame(Step);
        var cloud = All<MoveAndDestroy>().Single(s => s.transform.position.y > 0).transform;
        var star = All<MoveAndDestroy>().Single(s => s.transform.position.y < 0).transform;
        // One frame later a cloud and a star exist: the cloud at x 12 to 14 and y 3 to 5, the star
        // at y -5 to -3.
        Assert.InRange(cloud.position.x, 12, 14);
        Assert.InRange(cloud.position.y, 3, 5);
        Assert.InRange(star.position.y, -5, -3);

        float x = cloud.position.x;
        game.speed = 5;
        Host.Frame(Step);
        // Scenery moves 2 units a second whatever the game speed, here set to 5.
        Assert.Equal(x - 2 * Step, cloud.position.x, 0.001);

        Run(2);
        Assert.Equal(4, All<MoveAndDestroy>().Length);

        // The cloud survives at x -26.5 but is gone after a frame at -26.8, as Destroy acts at the
        // frame's end.
        cloud.position.x = -26.5f;
        Host.Frame(Step);
        Assert.Contains(cloud.GetComponent<MoveAndDestroy>(), All<MoveAndDestroy>());
        cloud.position.x = -26.8f;
        Host.Frame(Step);
        Assert.DoesNotContain(cloud.GetComponent<MoveAndDestroy>(), All<MoveAndDestroy>());
    }

    [Fact]
    public void Restart_ResetsTheRoundAndReloadsTheScene()
    {
        var game = NewRound();
        var player = Find<ball>();
        Crash(game);
        ShowCanvas(game);

        game.Restart();
        Host.Frame(Step);
        Assert.Contains("sound: newgameclip", sounds.ToString());
        Assert.True(game.over);

        RunUntil(() => Find<ball>() != player, 1);
        Assert.Equal(0f, game.timer);
        Assert.Equal(1f, game.speed);
        Assert.False(game.over);
        Assert.False(game.overCanva.activeSelf);
        Assert.Same(game, Find<GameManager>());
        Assert.Single(All<GameManager>());
        // With a limit of one Step, RunUntil runs at most one frame, so a wall must appear at
        // once.
        RunUntil(() => Find<MoveWall>() != null, Step);
    }

    [Fact]
    public void Menu_LoadsTheMenuAndHidesCanvasAndScore()
    {
        var game = NewRound();
        Crash(game);
        ShowCanvas(game);

        game.Menu();
        Host.Frame(Step);
        Assert.Contains("sound: quitclip", sounds.ToString());
        RunUntil(() => Host.scene == "MainMenu", 1);
        Assert.False(game.overCanva.activeSelf);
        Assert.False(game.score.enabled);
        Assert.NotNull(Find<MenuController>());
    }
}
