/*
 * Runs the game scene through a scripted engine and checks what it leaves behind: the game state,
 * saved PlayerPrefs, on-screen text, analytics events and scheduled notifications. SceneTest
 * resets the shared static stores and seeds the random generator before each test. Its helpers
 * then build the scene, advance frames, press keys, touch objects together and call button
 * handlers. LevelTests covers starting, scoring, winning and losing a level. ShopTests covers
 * buying boosters with gold and buying gold packs through the store.
 */
using System.Linq;
using Assets.SimpleAndroidNotifications;
using Billing;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;
using State = GameManager.GameState;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the start's scene from cleared prefs and plays the host's part: frames, input,
/// contacts and button calls.
/// </summary>
public abstract class SceneTest
{
    /// <summary>
    /// Set by StartLevel and replaced each time it runs; it stays null in a test until then.
    /// </summary>
    protected GameManager game;

    /// <summary>
    /// xUnit makes a new instance for every test, so this reset runs before each one. Seeding with
    /// 7 makes any use of UnityEngine.Random repeat the same way in every run.
    /// </summary>
    protected SceneTest()
    {
        PlayerPrefs.DeleteAll();
        Analytics.Events.Clear();
        NotificationManager.Scheduled.Clear();
        UnityEngine.Random.InitState(7);
    }

    /// <summary>
    /// With the default 0, CurrentLevel is left unset and the scene picks its own level (level 1 on
    /// a cleared store, as the first test shows). The single frame after building lets the scene's
    /// start-up code run before anything is asserted.
    /// </summary>
    protected void StartLevel(int level = 0)
    {
        if (level > 0)
            PlayerPrefs.SetInt("CurrentLevel", level);
        game = Program.BuildScene();
        Engine.Frame();
    }

    protected static void Run(float seconds)
    {
        // Steps by Time.deltaTime until seconds plus 0.05 have passed. The extra 0.05 makes sure a
        // timer of exactly `seconds` has run out despite float rounding. For example, Run(2.1f)
        // covers at least 2.15 seconds.
        for (var t = 0f; t < seconds + 0.05f; t += Time.deltaTime)
            Engine.Frame();
    }

    /// <summary>
    /// Waits out the 2.1-second grow-in that moves the game from PreStart to Start, then holds
    /// Space for one frame to release the ball.
    /// </summary>
    protected void Launch()
    {
        Run(2.1f);
        Input.KeysDown.Add(KeyCode.Space);
        Engine.Frame();
    }

    /// <summary>
    /// First throws if no object has this name, so a missing object fails the test at once.
    /// </summary>
    protected static GameObject Named(string name) => Engine.Scene.First(o => o.name == name);

    /// <summary>
    /// Leaves out the unbreakable block type, so the result holds only the bricks that must go for
    /// a win.
    /// </summary>
    protected static GameObject[] Bricks() => GameObject.FindGameObjectsWithTag("Brick")
        .Where(b => b.GetComponent<Block_Script>().CurrentType != Block_Script.TypeBrick.block).ToArray();

    /// <summary>
    /// Asks for the bricks again on each pass because touched bricks get destroyed. A brick that
    /// needs several hits stays at index 0 until it breaks. The last frame lets the scene notice
    /// the level is clear.
    /// </summary>
    protected void BreakAll()
    {
        while (Bricks().Any())
            Engine.Touch(game.ball, Bricks()[0]);
        Engine.Frame();
    }

    protected static string[] Events() => Analytics.Events.Select(e => e.name).ToArray();

    protected static string Text(string name) => Named(name).GetComponent<Text>().text;
}

public class LevelTests : SceneTest
{
    [Fact]
    public void FirstLaunchBuildsLevelOneAndGrowsTheBallIn()
    {
        StartLevel();
        Assert.Equal(1, LevelsManager.Instance.LevelNumber);
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Equal(1, Analytics.Events.Single(e => e.name == "level_start").data["level_index"]);
        Assert.Equal("8/8", Text("bricksText"));
        Assert.True(Named("TutorialFinger").activeSelf);
        Assert.Equal(State.PreStart, game.CurrentGameState);
        Assert.Same(game.paddle.transform, game.ball.transform.parent);
        Run(2.1f);
        Assert.Equal(State.Start, game.CurrentGameState);
        Assert.Equal(0.3f, game.ball.transform.localScale.x);

        // Rebuilding at level 6 shows the tutorial finger is shown on level 1 but not here.
        StartLevel(6);
        Assert.False(Named("TutorialFinger").activeSelf);
    }

    [Fact]
    public void BoostersAreAppliedAtLevelStart()
    {
        foreach (var booster in new[] { "Paddle", "Fireball", "Limit" })
            PlayerPrefs.SetInt(booster, 1);
        StartLevel(6);
        Run(1f);
        Assert.Equal(2f, game.paddle.transform.localScale.x);
        Assert.True(game.ball.GetComponent<BallScript>().isFireBall);
        Assert.True(game.ball.transform.GetChild(0).gameObject.activeSelf);
        foreach (var brick in GameObject.FindGameObjectsWithTag("Brick"))
            Assert.Equal(brick.GetComponent<Block_Script>().CurrentType != Block_Script.TypeBrick.block, brick.GetComponent<BoxCollider2D>().isTrigger);
        // Limit is used up at level start (its pref is back to 0), while Paddle and Fireball are
        // only cleared at launch, as the next test shows.
        Assert.Equal(34, LevelsManager.Instance.LimitLevel);
        Assert.Equal(0, PlayerPrefs.GetInt("Limit"));
        Assert.Equal(new[] { "Paddle_Large", "Fire_Ball", "Moves" },
            Analytics.Events.Where(e => e.name == "booster_used").Select(e => e.data["booster"]));
    }

    [Fact]
    public void LaunchSendsTheBallAndTimesOutTheBoosters()
    {
        PlayerPrefs.SetInt("Paddle", 1);
        PlayerPrefs.SetInt("Fireball", 1);
        StartLevel();
        Run(2.1f);
        // Ending a touch launches the ball just as Space does in Launch.
        Input.Touches.Add(new Touch { phase = TouchPhase.Ended });
        Engine.Frame();
        var body = game.ball.GetComponent<Rigidbody2D>();
        Assert.Equal(State.Playing, game.CurrentGameState);
        Assert.Equal(6f, body.velocity.y);
        Assert.False(body.isKinematic);
        Assert.Null(game.ball.transform.parent);
        Assert.Equal(0, PlayerPrefs.GetInt("Fireball") + PlayerPrefs.GetInt("Paddle"));
        // After 15 seconds the fireball has ended but the large paddle remains; after 36 seconds
        // in all the paddle is back to scale 1.
        Run(15f);
        Assert.False(game.ball.GetComponent<BallScript>().isFireBall);
        Assert.False(Bricks()[0].GetComponent<BoxCollider2D>().isTrigger);
        Assert.Equal(2f, game.paddle.transform.localScale.x);
        Run(21f);
        Assert.Equal(1f, game.paddle.transform.localScale.x);
    }

    [Fact]
    public void BricksScoreByTypeAndDropBonuses()
    {
        StartLevel(9);
        Launch();
        Assert.Equal("10/10", Text("bricksText"));
        var gold = Bricks()[0];
        var block = GameObject.FindGameObjectsWithTag("Brick")[4];
        Assert.Equal(Block_Script.TypeBrick.block, block.GetComponent<Block_Script>().CurrentType);
        // A gold brick takes four hits: 100, +50, +30 and +20, reaching 200. The brick counter
        // drops only when the brick is destroyed.
        foreach (var score in new[] { 100, 150, 180 })
        {
            Engine.Touch(game.ball, gold);
            Assert.Equal(score, game.Score);
            Assert.Equal("10/10", Text("bricksText"));
        }
        Engine.Touch(game.ball, gold);
        Assert.Equal(200, game.Score);
        // Unity's bool conversion of a destroyed object is false, so this checks that the brick is
        // gone.
        Assert.False(gold);
        Assert.Equal("9/10", Text("bricksText"));
        // Hitting an unbreakable block adds no score and leaves it in place.
        Engine.Touch(game.ball, block);
        Assert.Equal(200, game.Score);
        Assert.True(block);
        Assert.Equal(new[] { "+100", "+50", "+30", "+20" },
            Engine.Scene.Where(o => o.name == "TextScore").Select(o => o.GetComponent<Text>().text));
        BreakAll();
        // Only checks that breaking the level dropped at least one bonus of these tags.
        Assert.Contains(Engine.Scene, o => new[] { "Star", "SuperStar", "FireBall", "LargePaddle", "Live" }.Contains(o.tag));
    }

    [Fact]
    public void WinningStoresStarsAndAdvances()
    {
        StartLevel();
        Launch();
        BreakAll();
        Assert.Equal(State.Won, game.CurrentGameState);
        // The keys are level numbers: level 1 stores 4 and level 2 stores 1 once level 1 is won.
        Assert.Equal(4, PlayerPrefs.GetInt("1"));
        Assert.Equal(1, PlayerPrefs.GetInt("2"));
        Assert.Equal(230, PlayerPrefs.GetInt("TargetLevel2"));
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Equal(2, PlayerPrefs.GetInt("LastLevel"));
        var reminder = NotificationManager.Scheduled[PlayerPrefs.GetInt("notify_level_id")];
        // The reminder is found by the id saved under notify_level_id and fires 47 hours later.
        Assert.Equal((47d, "Level 2 waiting for you!"), (reminder.delay.TotalHours, reminder.message));
        Assert.Contains("level_complete", Events());
        Assert.Contains("level_reached", Events());
    }

    [Fact]
    public void ReplayNeverLowersStarsAndSendsNoCompletion()
    {
        // LastLevel 10 makes level 4 a replay, which schedules no reminder and sends no
        // level_complete event.
        PlayerPrefs.SetInt("4", 4);
        PlayerPrefs.SetInt("LastLevel", 10);
        StartLevel(4);
        Launch();
        BreakAll();
        Assert.Equal(4, PlayerPrefs.GetInt("4"));
        Assert.Equal(5, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.DoesNotContain("level_complete", Events());
        Assert.Empty(NotificationManager.Scheduled);

        // With 2 stars stored, this run's 3 stars replace them; in the first run the stored 4 were
        // kept. So the stored value only ever rises.
        PlayerPrefs.SetInt("4", 2);
        StartLevel(4);
        Launch();
        BreakAll();
        Assert.Equal(3, PlayerPrefs.GetInt("4"));
    }

    [Fact]
    public void LastLevelSendsOnlyTheFinishEvent()
    {
        // On level 31, winning keeps CurrentLevel at 31 and sends finish_levels in place of
        // level_complete.
        StartLevel(31);
        Launch();
        BreakAll();
        Assert.Equal(State.Won, game.CurrentGameState);
        Assert.Equal(31, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Contains("finish_levels", Events());
        Assert.DoesNotContain("level_complete", Events());
    }

    [Fact]
    public void ReminderReplacesTheOneBefore()
    {
        StartLevel();
        Launch();
        BreakAll();
        StartLevel();
        Launch();
        BreakAll();
        // Both wins save their reminder under the same notify_level_id, so only the level 3
        // message is left.
        Assert.Equal("Level 3 waiting for you!", NotificationManager.Scheduled.Values.Single().message);
    }

    [Fact]
    public void GoingBelowTheMoveLimitLoses()
    {
        StartLevel();
        Launch();
        // On level 1, 18 paddle hits still play but the 19th goes below the limit. The loss is
        // only applied on the following frame.
        for (int i = 0; i < 19; i++)
            Engine.Touch(game.ball, game.paddle);
        Engine.Frame();
        Assert.Equal(State.Lose, game.CurrentGameState);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Ball"));
        Assert.Contains("level_failed", Events());
        Assert.Equal(1, PlayerPrefs.GetInt("CountFailed"));
    }

    [Fact]
    public void MoveLimitAllowsTheLastMoveAndAWinInTheSameFrame()
    {
        StartLevel();
        Launch();
        for (int i = 0; i < 18; i++)
            Engine.Touch(game.ball, game.paddle);
        Engine.Frame();
        Assert.Equal(State.Playing, game.CurrentGameState);

        // The 19th hit and the final brick are handled in the same frame at the end of BreakAll,
        // and the win comes first.
        Engine.Touch(game.ball, game.paddle);
        BreakAll();
        Assert.Equal(State.Won, game.CurrentGameState);
    }

    [Fact]
    public void CaughtBonusesScoreAndChangeBallsAndPaddle()
    {
        StartLevel();
        Launch();
        // Star and SuperStar together give 300 points, and Live raises the lives from 3 to 4.
        foreach (var bonus in new[] { game.BStar, game.BSuperStar, game.BLive })
            Engine.Touch(Object.Instantiate(bonus), game.paddle);
        Engine.Frame();
        Assert.Equal("300", Text("scoreText"));
        Assert.Equal("4", Text("livesText"));
        Assert.DoesNotContain(Engine.Scene, o => o.tag == "Star" || o.tag == "Live");

        // The cloned ball checks that Fireball reaches every ball in play, not just game.ball.
        var second = Object.Instantiate(game.ball);
        Engine.Touch(Object.Instantiate(game.BFireball), game.paddle);
        Engine.Touch(Object.Instantiate(game.BScale), game.paddle);
        Assert.True(second.GetComponent<BallScript>().isFireBall && game.ball.GetComponent<BallScript>().isFireBall);
        Assert.True(Bricks()[0].GetComponent<BoxCollider2D>().isTrigger);
        Run(1f);
        // A caught paddle bonus gives scale 1.5, smaller than the booster's 2. The fireball ends
        // within 11 seconds and the paddle returns to 1 within 26.
        Assert.Equal(1.5f, game.paddle.transform.localScale.x);
        Run(10f);
        Assert.False(game.ball.GetComponent<BallScript>().isFireBall);
        Run(15f);
        Assert.Equal(1f, game.paddle.transform.localScale.x);
    }

    [Fact]
    public void TheFloorTakesBallsAndBonuses()
    {
        StartLevel();
        Launch();
        var star = Object.Instantiate(game.BStar);
        Engine.Touch(star, Named("Floor"));
        Assert.False(star);
        // Raises the ball count to match the clone made next, so losing the first ball leaves one
        // in play.
        game.CountBalls++;
        var first = game.ball;
        var second = Object.Instantiate(game.ball);
        Engine.Touch(first, Named("Floor"));
        Assert.Equal(State.Playing, game.CurrentGameState);
        // After the first ball falls, game.ball points to the ball that is still in play.
        Assert.Same(second, game.ball);
        Engine.Touch(second, Named("Floor"));
        Assert.Equal(State.Lose, game.CurrentGameState);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Ball"));
        Assert.Equal(1, PlayerPrefs.GetInt("CountFailed"));
    }

    [Fact]
    public void ANewBallGrowsInOnThePaddle()
    {
        PlayerPrefs.SetInt("Fireball", 1);
        StartLevel();
        Launch();
        var old = game.ball;
        game.RestBallPaddle();
        Assert.False(old);
        Assert.Same(game.paddle.transform, game.ball.transform.parent);
        Assert.False(game.ball.GetComponent<BallScript>().isFireBall);
        Assert.Equal(State.Again, game.CurrentGameState);
        Run(2.1f);
        Assert.Equal(State.Start, game.CurrentGameState);
    }

    [Fact]
    public void WeakPlayersGetALargerPaddleAndASlowerBall()
    {
        // Loses level 2 twice. Touching the floor with the only ball ends the level and adds to
        // CountFailed.
        for (int lost = 1; lost <= 2; lost++)
        {
            StartLevel(2);
            Launch();
            Engine.Touch(game.ball, Named("Floor"));
        }
        // Losing leaves CurrentLevel at 2, so it is set back to 1 before the next start.
        PlayerPrefs.SetInt("CurrentLevel", 1);
        StartLevel();
        Launch();
        Assert.Equal(1.5f, game.paddle.transform.localScale.x);
        Assert.Equal(4f, game.ball.GetComponent<Rigidbody2D>().velocity.y);

        // With CountFailed at 1, the normal paddle scale and ball speed of 6 return, so the help
        // needs two failures.
        PlayerPrefs.SetInt("CountFailed", 1);
        StartLevel();
        Launch();
        Assert.Equal(1f, game.paddle.transform.localScale.x);
        Assert.Equal(6f, game.ball.GetComponent<Rigidbody2D>().velocity.y);
    }
}

public class ShopTests : SceneTest
{
    /// <summary>
    /// Uses the first IAPManager found in the scene.
    /// </summary>
    IAPManager Shop => Object.FindObjectsOfType<IAPManager>()[0];

    [Fact]
    public void ShopTogglesAndShowsBoughtBoosters()
    {
        PlayerPrefs.SetInt("Paddle", 1);
        StartLevel();
        // The first child of a booster button shows whether that booster is owned.
        Assert.True(Named("paddleBoost").transform.GetChild(0).gameObject.activeSelf);
        Assert.False(Named("fireballBoost").transform.GetChild(0).gameObject.activeSelf);
        Shop.OpenCloseIAP();
        Assert.True(Named("IapStore").activeSelf);
        Shop.OpenCloseIAP();
        Assert.False(Named("IapStore").activeSelf);
    }

    [Fact]
    public void BoostersBuyWithGoldAndReturn()
    {
        PlayerPrefs.SetInt("Gold", 10);
        StartLevel();
        var fireball = Named("fireballBoost");
        // The first buy spends 6 of the 10 gold. A second buy of the same booster gives the gold
        // back and clears the booster.
        Shop.BuyFireball(fireball);
        Assert.Equal((1, 4), (PlayerPrefs.GetInt("Fireball"), PlayerPrefs.GetInt("Gold")));
        Assert.True(fireball.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal("Fireball", Analytics.Events.Single(e => e.name == "booster_click").data["booster"]);
        Shop.BuyFireball(fireball);
        Assert.Equal((0, 10), (PlayerPrefs.GetInt("Fireball"), PlayerPrefs.GetInt("Gold")));
        Assert.False(fireball.transform.GetChild(0).gameObject.activeSelf);

        Shop.BuyPaddle(Named("paddleBoost"));
        Shop.BuyLimits(Named("movesBoost"));
        // Paddle and Limit together cost 9 gold, leaving 1.
        Assert.Equal((1, 1, 1), (PlayerPrefs.GetInt("Paddle"), PlayerPrefs.GetInt("Limit"), PlayerPrefs.GetInt("Gold")));
        Assert.False(Named("IapStore").activeSelf);
        // With too little gold, Fireball is not bought and the store opens.
        Shop.BuyFireball(fireball);
        Assert.Equal((0, 1), (PlayerPrefs.GetInt("Fireball"), PlayerPrefs.GetInt("Gold")));
        Assert.True(Named("IapStore").activeSelf);
    }

    [Fact]
    public void GoldPacksAddGoldOnlyWhenPaid()
    {
        StartLevel();
        Shop.Buy("125");
        Assert.Equal(0, PlayerPrefs.GetInt("Gold"));
        // Store purchases add gold only when the store answers that the next one is paid. Even a
        // paid "100" pack leaves the gold unchanged.
        AppStore.AnswerNextPaid();
        Shop.Buy("125");
        Assert.Equal(125, PlayerPrefs.GetInt("Gold"));
        AppStore.AnswerNextPaid();
        Shop.Buy("100");
        Assert.Equal(125, PlayerPrefs.GetInt("Gold"));
    }

    [Fact]
    public void PriceButtonsShowTheStorePrice()
    {
        StartLevel();
        Shop.OpenCloseIAP();
        // The extra frame lets the opened store fill in its price labels before they are read.
        Engine.Frame();
        Assert.Equal("$0.99", Text("Price12"));
        Assert.Equal("$34.99", Text("Price720"));
    }
}
