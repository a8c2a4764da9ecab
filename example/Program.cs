// The start: it does the host's part that the Unity engine plays. BuildScene builds the game's
// scene as the Unity scene holds it (the tests build theirs with it too); Main plays the saved
// level to its end, one contact at a time, and saves the progress.
using System;
using System.Linq;
using System.Reflection;
using Billing;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The gold packs and their prices, as the store's console lists them.
    /// </summary>
    static readonly (string pack, string price)[] GoldPacks =
        { ("12", "$0.99"), ("39", "$2.99"), ("125", "$7.99"), ("250", "$14.99"), ("720", "$34.99") };

    /// <summary>
    /// Builds the scene objects and the prefabs, wiring private serialized fields through Set. No
    /// Awake or Start runs here: they wait for the first Engine.Frame, so each manager's Instance
    /// is set only after that frame.
    /// </summary>
    public static GameManager BuildScene()
    {
        // Engine.Clear destroys what a previous build left, with its pending Invokes and tweens,
        // so tests can call BuildScene again. AddProduct overwrites by id, so the store needs no
        // clearing.
        Engine.Clear();
        // Each pack is registered under its product id, e.g. "12" becomes "gold_12" at "$0.99".
        foreach (var (pack, price) in GoldPacks)
            AppStore.AddProduct(UnityIAP.ProductId(pack), price);

        var paddle = new GameObject("Paddle") { tag = "Paddle" };
        paddle.transform.position = new Vector3(0, -4, 0);
        paddle.AddComponent<BoxCollider2D>();
        paddle.AddComponent<PaddleScript>();

        var floor = new GameObject("Floor") { tag = "Floor" };
        floor.AddComponent<BoxCollider2D>().isTrigger = true;
        floor.AddComponent<FloorScript>();

        var ball = new GameObject("Ball") { tag = "Ball", layer = LayerMask.NameToLayer("Ball") };
        ball.transform.localScale = new Vector3(0.3f, 0.3f, 1);
        ball.AddComponent<Rigidbody2D>().isKinematic = true;
        // A plain, non-trigger Collider2D, so touches with the paddle's and bricks' box colliders
        // arrive as OnCollisionEnter2D, which BallScript forwards to GameManager.BallCollider.
        ball.AddComponent<Collider2D>();
        var fire = Child(ball, "Fire");
        fire.SetActive(false);
        // The Fire child stays hidden until SetFireBall(true). When the ball prefab is
        // instantiated, Engine.Copy points the copy's fire field at the copy's own Fire child.
        Set(ball.AddComponent<BallScript>(), "fire", fire);

        var brick = new GameObject("Brick") { tag = "Brick" };
        brick.AddComponent<BoxCollider2D>();
        Set(brick.AddComponent<Block_Script>(), "breakEffect", Engine.Prefab(new GameObject("BrickBreak")));
        // Engine.Prefab takes the brick out of the scene, so FindGameObjectsWithTag("Brick") in
        // Main finds only the bricks that LevelsManager instantiates.
        Set(new GameObject("LevelsManager").AddComponent<LevelsManager>(), "brickPrefab", Engine.Prefab(brick));

        var ui = new GameObject("UiManager").AddComponent<UiManager>();
        foreach (var text in new[] { "bricksText", "scoreText", "livesText" })
            Set(ui, text, Child(ui.gameObject, text).AddComponent<Text>());
        // Children were added in the order bricksText, scoreText, livesText, so index 2 is the
        // lives text. It must hold a number, since UiManager.CollectBonus parses it when a Live
        // bonus is caught.
        ui.transform.GetChild(2).GetComponent<Text>().text = "3";

        var scoreText = new GameObject("TextScore");
        scoreText.AddComponent<Text>();
        scoreText.AddComponent<TextScoreScript>();
        var pool = new GameObject("TextScorePool").AddComponent<ObjectPool>();
        Set(pool, "prefab", Engine.Prefab(scoreText));

        var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        Set(sound, "audioSource", sound.gameObject.AddComponent<AudioSource>());
        foreach (var clip in new[] { "brickClip", "paddleClip", "bonusClip", "loseClip", "clickClip", "buyBoostClip" })
            Set(sound, clip, new AudioClip { name = clip });
        new GameObject("CP_Manager").AddComponent<CP_Manager>();
        new GameObject("UnityIAP").AddComponent<UnityIAP>();

        var shop = new GameObject("Shop").AddComponent<IAPManager>();
        var store = Child(shop.gameObject, "IapStore");
        store.SetActive(false);
        Set(shop, "_IapStore", store);
        Set(shop, "_initOnStart", true);
        foreach (var boost in new[] { "fireballBoost", "paddleBoost", "movesBoost" })
        {
            var button = Child(shop.gameObject, boost);
            Child(button, "Check").SetActive(false);
            Set(shop, boost, button);
        }
        foreach (var (pack, _) in GoldPacks)
        {
            var button = Child(store, "Price" + pack);
            button.AddComponent<Text>();
            // PriceName is the bare pack number, e.g. "12", which UnityIAP.GetPrice turns into the
            // product id "gold_12" registered above.
            button.AddComponent<IAPPrice_Btn>().PriceName = pack;
        }

        var game = new GameObject("GameManager").AddComponent<GameManager>();
        game.paddle = paddle;
        game.ballInstance = Engine.Prefab(ball);
        game.BStar = Bonus("BStar", "Star");
        game.BSuperStar = Bonus("BSuperStar", "SuperStar");
        game.BFireball = Bonus("BFireball", "FireBall");
        game.BScale = Bonus("BScale", "LargePaddle");
        game.BLive = Bonus("BLive", "Live");
        // Counts level lines the way LevelsManager splits them, on newlines with empty entries
        // dropped; e.g. five lines ending in a newline give 5.
        game.maxLevel = Resources.Load<TextAsset>("Levels").text.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length;
        Set(game, "uiManager", ui);
        Set(game, "tutorialFinger", new GameObject("TutorialFinger"));
        Set(game, "_textScorePooling", pool);
        return game;
    }

    static void Main()
    {
        PlayerPrefs.Load();
        var game = BuildScene();
        // At least one frame runs, so every behaviour gets Awake, Start and Update before the
        // state is checked. Frames go on until CurrentGameState is GameState.Start.
        do
            Engine.Frame();
        while (game.CurrentGameState != GameManager.GameState.Start);
        // The key stays down for the next frame only, since Engine.Frame clears Input.KeysDown at
        // its end.
        Input.KeysDown.Add(KeyCode.Space);
        Engine.Frame();
        while (game.CurrentGameState == GameManager.GameState.Playing)
        {
            // Takes the first active brick that is not a block, since blocks never break. First
            // needs at least one such brick to exist.
            var brick = GameObject.FindGameObjectsWithTag("Brick")
                .First(b => b.GetComponent<Block_Script>().CurrentType != Block_Script.TypeBrick.block);
            // Each touch sends OnCollisionEnter2D both ways: BallScript reports the brick and then
            // the paddle to GameManager, and the paddle's PaddleScript reports the ball.
            Engine.Touch(game.ball, brick);
            Engine.Touch(game.ball, game.paddle);
            Engine.Frame();
        }
        var level = LevelsManager.Instance.LevelNumber;
        Console.WriteLine($"Level {level}: {game.CurrentGameState}, score {game.Score}, " +
            $"stars stored {PlayerPrefs.GetInt(level.ToString())}, level saved {PlayerPrefs.GetInt("CurrentLevel")}");
        // Writes every stored int to the prefs file, so the next run's PlayerPrefs.Load sees this
        // progress.
        PlayerPrefs.Save();
    }

    static GameObject Bonus(string name, string tag)
    {
        var bonus = new GameObject(name) { tag = tag };
        // A trigger collider, so a touch with the paddle arrives as OnTriggerEnter2D and reaches
        // GameManager.PaddleCollider.
        bonus.AddComponent<Collider2D>().isTrigger = true;
        return Engine.Prefab(bonus);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        // Parenting makes the child's activeInHierarchy follow the parent's, and brings the child
        // along when the parent is copied or removed.
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>
    /// Sets a private [SerializeField] field, as Unity's scene loading does.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        // GetField finds only non-public instance fields declared on the target's own type. A
        // wrong name yields null, and the call then throws NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
