/*
 * Runs one brick-breaking level as a singleton. Start loads the saved level through LevelsManager,
 * applies boosters bought earlier and stored as PlayerPrefs flags, spawns a ball resting on the
 * paddle, and may ease the level for players who have failed before. Update drives a state
 * machine: the ball's spawn tween sets Start, a tap or Space launches into Playing, and Playing
 * ends in Won when bricksNumber reaches zero or in Lose when the move limit drops below zero. The
 * public collider methods take the other object and update Score, bricksNumber, CountBalls and the
 * move limit, and they spawn bonus pickups whose odds depend on the level. Timed reverts of the
 * fireball and paddle effects are scheduled with Invoke by method name.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using Assets.SimpleAndroidNotifications;
using System;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Update acts only on Start and Playing, and Again has an empty case. PreStart holds while a
    /// new ball scales in, so launch input is ignored until CreateBall's tween sets Start.
    /// </summary>
    public enum GameState
    {
        Start,
        Playing,
        Won,
        Lose,
        LostAllLives,
        Pause,
        Again,
        PreStart
    }

    /// <summary>
    /// Start sets this only while it is null. A second GameManager then returns from Start at once
    /// and keeps its own fields unused.
    /// </summary>
    public static GameManager Instance { get; set; }

    public GameState CurrentGameState;
    /// <summary>
    /// Prefab that CreateBall instantiates; the live ball is kept separately in ball.
    /// </summary>
    public GameObject ballInstance;
    public GameObject paddle;
    /// <summary>
    /// Current ball. It can point to a destroyed object after balls leave, so several paths look it
    /// up again by the "Ball" tag before use.
    /// </summary>
    public GameObject ball;
    /// <summary>
    /// Pickup prefabs that the bonus rolls spawn at the hit brick's position.
    /// </summary>
    public GameObject BStar;
    public GameObject BSuperStar;
    public GameObject BFireball;
    public GameObject BScale;
    public GameObject BLive;
    public GameObject ScoreAnimation;
    public Sprite BBall;
    /// <summary>
    /// Raised by brick hits (100/50/30/20) and star pickups (100/200), and sent with the
    /// level_complete event.
    /// </summary>
    public int Score;
    /// <summary>
    /// Loaded from LevelsManager.SumBricks and decremented only when a counted brick is destroyed.
    /// Update declares the win once this is zero or less.
    /// </summary>
    public int bricksNumber;
    /// <summary>
    /// Brick total at level start, passed to the UI together with the remaining count.
    /// </summary>
    public int startBricks;
    /// <summary>
    /// SaveLevel advances CurrentLevel only while the finished level is below this value.
    /// </summary>
    public int maxLevel;

    private GameObject[] allBricks;
    /// <summary>
    /// Guards the LargePaddle pickup so only one revert timer is scheduled while the paddle is
    /// large.
    /// </summary>
    private bool paddleIsLarge = false;

    /// <summary>
    /// Live ball count. CreateBall sets it to 1, each extra-ball bonus adds one and FloorCollider
    /// subtracts one per ball lost.
    /// </summary>
    public int CountBalls;

    [SerializeField]
    private UiManager uiManager;

    [SerializeField]
    private GameObject tutorialFinger;

    [SerializeField] private ObjectPool _textScorePooling;

    /// <summary>
    /// Grows only in the Playing state.
    /// </summary>
    public float TimeGameplay;

    /// <summary>
    /// 1 normally and 2 after HelpToWeakPlayers. In the easy table it divides the fireball and
    /// scale ranges and multiplies the star ranges, so with 2 the fireball roll becomes 1 in 20
    /// instead of 1 in 40.
    /// </summary>
    private int helperBonus = 1;

    /// <summary>
    /// The order matters. GetLevel must run before LevelNumber, SumBricks or LimitLevel are read.
    /// The fireball booster and the weak-player help both touch ball, so they come after
    /// CreateBall.
    /// </summary>
    void Start()
    {
        if (Instance != null)
            return;

        Instance = this;
        CurrentGameState = GameState.PreStart;

        // Zero means no level saved yet, so level 1 is stored and played.
        int currentLevel = PlayerPrefs.GetInt("CurrentLevel");
        if (currentLevel == 0)
        {
            currentLevel = 1;
            PlayerPrefs.SetInt("CurrentLevel", 1);
        }
        Application.targetFrameRate = 300;
        // Loads the level whose number, brick total and move limit are read below.
        LevelsManager.Instance.GetLevel(currentLevel);
        // The tutorial finger stays visible only on levels 1–5.
        if (LevelsManager.Instance.LevelNumber > 5)
        {
            tutorialFinger.SetActive(false);
        }

        allBricks = GameObject.FindGameObjectsWithTag("Brick");

        bricksNumber = LevelsManager.Instance.SumBricks;
        startBricks = bricksNumber;
        uiManager.OnBricksChange(startBricks, bricksNumber);

        print(bricksNumber);

        // The Paddle flag is applied here but cleared only in StartGame, which also schedules the
        // 35-second revert.
        if (PlayerPrefs.GetInt("Paddle") == 1)
        {
            paddle.GetComponent<PaddleScript>().PaddleExtraLarge();
            paddleIsLarge = true;
            if(CP_Manager.Instance)
                CP_Manager.Instance.PostUseBooster("Paddle_Large");
        }

        CreateBall();

        // Turns non-block bricks into triggers so the fire ball passes through them. The flag is
        // cleared at launch, which also starts the 15-second revert.
        if (PlayerPrefs.GetInt("Fireball") == 1)
        {
            ball.GetComponent<BallScript>().SetFireBall(true);
            becomeBrickToTrigger(true);
            if (CP_Manager.Instance)
                CP_Manager.Instance.PostUseBooster("Fire_Ball");
        }

        // The move booster is used up at once, unlike Fireball and Paddle, and adds 10 to this
        // level's move limit.
        if (PlayerPrefs.GetInt("Limit") == 1)
        {
            PlayerPrefs.SetInt("Limit", 0);
            LevelsManager.Instance.LimitLevel += 10;
            if(CP_Manager.Instance)
                CP_Manager.Instance.PostUseBooster("Moves");
        }

        Analytics.CustomEvent("level_start", new System.Collections.Generic.Dictionary<string, object> 
        {
            { "level_index", currentLevel }
        });

        // Help applies only on levels 1–5 and only after at least one recorded failure. Both loss
        // paths increment CountFailed.
        if (LevelsManager.Instance.LevelNumber <= 5)
        {
            int countFailed = PlayerPrefs.GetInt("CountFailed");
            if (countFailed > 0)
            {
                HelpToWeakPlayers(countFailed);
            }
        }
    }

    void Update()
    {
        switch (CurrentGameState)
        {
            case GameState.Start:

                // Space or the end of the first touch launches the ball; a touch launches on
                // release, not on press.
                if (Input.GetKeyDown(KeyCode.Space))
                {
                  StartGame();
                }

                if (Input.touchCount > 0)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        StartGame();
                    }
                }
            
            break;
            case GameState.Playing:

                TimeGameplay += Time.deltaTime;

                // The move-limit check runs only when the level is not won in this frame.
                if (bricksNumber <= 0)
                {
                    // SaveLevel runs before the state changes. Every remaining Block_Script object
                    // is then removed from the scene.
                    SaveLevel();
                    CurrentGameState = GameState.Won;
                    var allBlocks = FindObjectsOfType<Block_Script>();
                    foreach (var bl in allBlocks)
                    {
                        Destroy(bl.gameObject);
                    }
                }

                else if (LevelsManager.Instance.LimitLevel < 0)
                {
                    var balls = GameObject.FindGameObjectsWithTag("Ball");
                    foreach (var b in balls)
                    {
                        Destroy(b);
                    }
                    CurrentGameState = GameState.Lose;
                    PlayerPrefs.SetInt("CountFailed", PlayerPrefs.GetInt("CountFailed") + 1);
                    if (CP_Manager.Instance)
                        CP_Manager.Instance.PostLevelFailed();

                }

                break;
            case GameState.Again:

                break;
        }
    }

    /// <summary>
    /// Unparents the ball and enables its physics so it leaves the paddle. The Fireball and Paddle
    /// flags are cleared here, so each booster lasts one launch. After RestBallPaddle the flags are
    /// already 0 and no new timers start.
    /// </summary>
    private void StartGame()
    {
        ball.GetComponent<BallScript>().StartBall();
        ball.GetComponent<Rigidbody2D>().isKinematic = false;
        ball.transform.SetParent(null);
        CurrentGameState = GameState.Playing;
        if (PlayerPrefs.GetInt("Fireball") == 1)
        {
            PlayerPrefs.SetInt("Fireball", 0);
            // Invoked by name, so renaming ChangeFireBalls would silently stop the revert.
            Invoke("ChangeFireBalls", 15);
        }
        if (PlayerPrefs.GetInt("Paddle") == 1)
        {
            PlayerPrefs.SetInt("Paddle", 0);
            Invoke("ReturnPaddleScale", 35);
        }
    }

    /// <summary>
    /// Resets CountBalls to 1 and parents the new ball to the paddle so it follows the paddle until
    /// launch. It sits 0.55 units above the paddle's position.
    /// </summary>
    void CreateBall()
    {
        CountBalls = 1;
        ball = Instantiate(ballInstance, paddle.transform.position, Quaternion.identity);
        ball.transform.SetParent(paddle.transform);
        ball.transform.position = new Vector3(ball.transform.position.x, ball.transform.position.y + 0.55f, ball.transform.position.z);

        var ballScale = ball.transform.localScale;

        // A zero-length tween collapses the ball's scale, so the next tween can grow it back to
        // the ballScale captured above.
        ball.transform.DOScale(0, 0);
        // After a 0.5 s delay and a 1.5 s bounce, the completion callback sets Start, so launch
        // input is accepted about 2 s after the ball appears.
        ball.transform.DOScale(ballScale, 1.5f).SetDelay(0.5f).SetEase(Ease.OutBounce).OnComplete(() =>
        {
            CurrentGameState = GameState.Start;
        });
    }

    /// <summary>
    /// Each level's key holds 1 once unlocked and stars+1 after a win. A stored 0 or 1 is always
    /// overwritten; higher values only by a better result. Example: stored 3 (two stars), a
    /// one-star win gives 2, which is not greater, so 3 stays.
    /// </summary>
    void SaveLevel()
    {
        
        var scoreStar = PlayerPrefs.GetInt(LevelsManager.Instance.LevelNumber.ToString());

        if (scoreStar == 0 || scoreStar == 1)
        {
            PlayerPrefs.SetInt(LevelsManager.Instance.LevelNumber.ToString(), LevelsManager.Instance.GetStarsLevel() + 1);
        } else if (LevelsManager.Instance.GetStarsLevel() + 1 > scoreStar)
        {
            PlayerPrefs.SetInt(LevelsManager.Instance.LevelNumber.ToString(), LevelsManager.Instance.GetStarsLevel() + 1);
        }

        // Unlocks the next level with 1 without lowering a star score it already has.
        if (PlayerPrefs.GetInt((LevelsManager.Instance.LevelNumber + 1).ToString()) == 0)
        {
            PlayerPrefs.SetInt((LevelsManager.Instance.LevelNumber + 1).ToString(), 1);
        }

        // Progress advances only below maxLevel. CurrentLevel is incremented from its own stored
        // value (default 1), not set from LevelNumber.
        if (LevelsManager.Instance.LevelNumber < maxLevel)
        {
            // 0 means no target is cached yet for the next level, so it is fetched once and
            // stored.
            if (PlayerPrefs.GetInt("TargetLevel" + (LevelsManager.Instance.LevelNumber + 1)) == 0)
            {
                var target = LevelsManager.Instance.GetDataLevel(LevelsManager.Instance.LevelNumber + 1);
                PlayerPrefs.SetInt("TargetLevel" + (LevelsManager.Instance.LevelNumber + 1), target);
            }

            PlayerPrefs.SetInt("CurrentLevel", PlayerPrefs.GetInt("CurrentLevel", 1) + 1);

            var currentLevel = PlayerPrefs.GetInt("CurrentLevel");
            var lastLevel = PlayerPrefs.GetInt("LastLevel");
            // Only new furthest progress updates LastLevel, posts to CP_Manager, schedules the
            // reminder and logs level_complete, so replaying an old level sends none of these.
            // Example: LastLevel 5, CurrentLevel goes to 5: nothing is sent.
            if (currentLevel > lastLevel)
            {
                PlayerPrefs.SetInt("LastLevel", currentLevel);
                if(CP_Manager.Instance)
                    CP_Manager.Instance.PostLevel(currentLevel);

                if (currentLevel > 0)
                {
                   SendNotificationLevel(currentLevel);
                }

                Analytics.CustomEvent("level_complete", new System.Collections.Generic.Dictionary<string, object>
                {
                    { "level_index", currentLevel },
                    {"level_score", Score }
                });
            }

        }
        else
        {
            // At or past maxLevel, no progress is saved; only the level number and current gold
            // are logged.
            Analytics.CustomEvent("finish_levels", new System.Collections.Generic.Dictionary<string, object>
                {
                    { "Levels", LevelsManager.Instance.LevelNumber },
                    {"Coins", PlayerPrefs.GetInt("Gold") }
                });
        }
    }

    /// <summary>
    /// Gold, silver and bronze bricks are hit and scored but not counted or destroyed here. Any
    /// other non-block type is counted, scored 20 and destroyed, unless IsExplosion is set. An
    /// IsExplosion brick is still destroyed, but without score, bonus roll or count change.
    /// </summary>
    public void BallCollider(GameObject col)
    {
        switch (col.tag)
        {
            case "Brick":
                
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.BrickSound();
                }
                
                // A block-type brick only plays the sound; it is never scored, counted or
                // destroyed here.
                if (col.GetComponent<Block_Script>().CurrentType == Block_Script.TypeBrick.block)
                {

                }
                else if (col.GetComponent<Block_Script>().CurrentType == Block_Script.TypeBrick.gold)
                {
                    col.GetComponent<Block_Script>().HitMe();
                    Score += 100;
                    ShootScorePopup(col.transform.position, 100);
                } else if (col.GetComponent<Block_Script>().CurrentType == Block_Script.TypeBrick.silver)
                {
                    col.GetComponent<Block_Script>().HitMe();
                    ShootScorePopup(col.transform.position, 50);
                    Score += 50;
                }
                else if (col.GetComponent<Block_Script>().CurrentType == Block_Script.TypeBrick.bronze)
                {
                    // Among the hit-but-kept types, only bronze rolls for a bonus.
                    ChanceToBonus(col.transform.position);
                    col.GetComponent<Block_Script>().HitMe();
                    ShootScorePopup(col.transform.position, 30);
                    Score += 30;
                }
                else
                {
                    var b = col.GetComponent<Block_Script>();
                    if (!b.IsExplosion)
                    {
                        ChanceToBonus(col.transform.position);
                        ShootScorePopup(col.transform.position, 20);
                        bricksNumber--;
                        uiManager.OnBricksChange(startBricks, bricksNumber);
                        col.GetComponent<Block_Script>().PlayAnimation();
                        Score += 20;
                    }

                    Destroy(col);
                }
                break;
        }
    }

    /// <summary>
    /// Takes a text object from the pool and plays the score popup at the hit position.
    /// </summary>
    void ShootScorePopup(Vector3 posScore, int score)
    {
        GameObject obj = _textScorePooling.GetObject();
        obj.GetComponent<TextScoreScript>().PlayTextScore(posScore, score);
    }

    /// <summary>
    /// Live only hands the pickup to the UI. Star and SuperStar also add 100 and 200 points. A
    /// "Ball" hit costs one move, and each pickup below destroys itself after applying its effect.
    /// </summary>
    public void PaddleCollider(GameObject col)
    {
        switch (col.tag)
        {
            case "Live":
                
                uiManager.CollectBonus(col);

                break;
            case "Star":

                Score += 100;
                ShootScorePopup(col.transform.position, 100);

                uiManager.CollectBonus(col);

                break;
            case "SuperStar":

                ShootScorePopup(col.transform.position, 200);

                uiManager.CollectBonus(col);

                Score += 200;

                break;
            case "Ball":
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PaddleSound();
                }
                // Each paddle hit by the ball spends one move of the level limit that Update
                // checks.
                LevelsManager.Instance.LimitLevel--;
                break;
            case "FireBall":
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PaddleSound();
                }
                // Every object tagged "Ball" becomes a fire ball, including extra balls from
                // bonuses. The cached ball is looked up again if it was lost.
                var balls = GameObject.FindGameObjectsWithTag("Ball");

                if (ball == null)
                {
                    ball = GameObject.FindGameObjectWithTag("Ball");
                    ball.GetComponent<BallScript>().SetFireBall(true);
                }

                foreach (var item in balls)
                {
                    if (item.GetComponent<BallScript>() != null)
                    {
                        item.GetComponent<BallScript>().SetFireBall(true);
                    }
                }
                
                // Each pickup cancels the pending revert and schedules its own 10-second one.
                CancelInvoke("ChangeFireBalls");
                Invoke("ChangeFireBalls", 10);
                Destroy(col);
                // Bricks become triggers for as long as the fire effect lasts.
                becomeBrickToTrigger(true);
                break;
            case "LargePaddle":
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.BonusSound();
                }
                // A second pickup while large adds no timer. Example: a pickup at t=0 reverts at
                // t=25, and another pickup at t=20 still reverts at t=25.
                if (paddleIsLarge == false)
                {
                    Invoke("ReturnPaddleScale", 25);
                    
                }
                PaddleLarge();
                Destroy(col);
                break;
        }
    }

    /// <summary>
    /// Enlarges the paddle and records it. ReturnPaddleScale, run by Invoke, undoes both.
    /// </summary>
    private void PaddleLarge()
    {
        paddle.GetComponent<PaddleScript>().PaddleLarge(0.8f);
        paddleIsLarge = true;
    }

    private void ReturnPaddleScale()
    {
        paddle.GetComponent<PaddleScript>().PaddleRegular();
        paddleIsLarge = false;
    }


    /// <summary>
    /// Replaces all balls with a fresh one on the paddle and ends any fire effect. The state waits
    /// in Again until the new ball's tween sets Start. A pending ChangeFireBalls invoke still runs
    /// later and only reapplies the off state.
    /// </summary>
    public void RestBallPaddle()
    {
        var balls = GameObject.FindGameObjectsWithTag("Ball");
        foreach (var ballPlayer in balls)
        {
            Destroy(ballPlayer);
        }
        CreateBall();
        ChangeFireBalls();
        CurrentGameState = GameState.Again;
    }

    /// <summary>
    /// Runs through Invoke by name from StartGame and PaddleCollider, and directly from
    /// RestBallPaddle. It turns off fire on every "Ball" object and restores solid bricks.
    /// </summary>
    private void ChangeFireBalls()
    {
        var balls = GameObject.FindGameObjectsWithTag("Ball");
        foreach (var ball in balls)
        {
            ball.GetComponent<BallScript>().SetFireBall(false);
        }
        becomeBrickToTrigger(false);
    }

    /// <summary>
    /// A trigger collider gives no bounce, so while flag is true the ball passes through every
    /// brick except the block type.
    /// </summary>
    private void becomeBrickToTrigger(bool flag)
    {
        var bricks = GameObject.FindGameObjectsWithTag("Brick");
        foreach (var brick in bricks)
        {
            if (brick.GetComponent<Block_Script>().CurrentType != Block_Script.TypeBrick.block)
                brick.GetComponent<BoxCollider2D>().isTrigger = flag;
        }
    }

    /// <summary>
    /// Losing a ball either ends the level, when none are left, or re-points ball to a survivor.
    /// Any other object reaching the floor is destroyed.
    /// </summary>
    public void FloorCollider(GameObject col)
    {
        switch (col.tag)
        {
            case "Ball":
                CountBalls--;
                Destroy(col);
                if (CountBalls <= 0)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlayLoseSound();
                    }
                    // Records the failure that Start's HelpToWeakPlayers reads on the next attempt
                    // at levels 1–5.
                    CurrentGameState = GameState.Lose;
                    PlayerPrefs.SetInt("CountFailed", PlayerPrefs.GetInt("CountFailed") + 1);
                    if (CP_Manager.Instance)
                        CP_Manager.Instance.PostLevelFailed();

                    // Restores the count to one, the same value CreateBall sets.
                    CountBalls = 1;
                }
                else if (CountBalls >= 1)
                {
                    // The ball just destroyed stays in the scene until the frame ends, so it is
                    // passed over.
                    ball = Array.Find(GameObject.FindGameObjectsWithTag("Ball"), b => b != col);
                }
                break;
            case "Star":

                Destroy(col);
                break;
            default:
                Destroy(col);
                break;
        }

    }

    /// <summary>
    /// Levels 1–10 use the easy table and 11–30 the normal one. Above 30, a cascade runs where each
    /// roll happens only if the one before missed, and an int RandomRange(0, n) returns 0 with
    /// chance 1/n. Example: star 1/15, super star (14/15)·(1/28) = 1/30.
    /// </summary>
    private void ChanceToBonus(Vector3 pos)
    {
        if (LevelsManager.Instance.LevelNumber <= 10)
        {
            MakeEasyChanceForStart(pos);
        } else if (LevelsManager.Instance.LevelNumber <= 30)
        {
            MakeNormalChanceForStart(pos);
        }
        else {
            
            var bonusStar = UnityEngine.Random.RandomRange(0, 15);

            if (bonusStar == 0)
            {
                Instantiate(BStar, pos, Quaternion.identity);
            }
            else 
            {
                var bonusSuperStar = UnityEngine.Random.RandomRange(0, 28);
                if (bonusSuperStar == 0) {
                    Instantiate(BSuperStar, pos, Quaternion.identity);
                }
                else
                {
                    var bonusBall = UnityEngine.Random.RandomRange(0, 11);
                    if (bonusBall == 0)
                    {
                        // The extra ball clones the current ball at the brick, then
                        // MoveFireBehindBall and StartBall are called on the copy. Ball-to-ball
                        // collisions are turned off so balls pass through each other. If no ball
                        // is cached, this roll only looks one up and spawns nothing.
                        if (ball != null)
                        {
                            CountBalls++;
                            var newBonusBall = Instantiate(ball, pos, Quaternion.identity);
                            newBonusBall.GetComponent<BallScript>().MoveFireBehindBall();
                            newBonusBall.GetComponent<BallScript>().StartBall();
                            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Ball"), LayerMask.NameToLayer("Ball"));
                        }
                        else
                        {
                            ball = GameObject.FindGameObjectWithTag("Ball");
                        }
                    }
                    else
                    {
                        var bonusScale = UnityEngine.Random.RandomRange(0, 38);
                        if (bonusScale == 0)
                        {
                            Instantiate(BScale, pos, Quaternion.identity);
                        }
                        else
                        {
                            var bonusFireball = UnityEngine.Random.RandomRange(0, 125);
                            if (bonusFireball == 0)
                            {
                                if (ball == null)
                                {
                                    ball = GameObject.FindGameObjectWithTag("Ball");
                                }

                                // The fireball pickup spawns only when the current ball is not
                                // already a fire ball.
                                if (ball != null)
                                {
                                    if (!ball.GetComponent<BallScript>().isFireBall)
                                    {
                                        Instantiate(BFireball, pos, Quaternion.identity);
                                    }
                                }
                            }
                            else
                            {
                                var bonusLive = UnityEngine.Random.RandomRange(0, 80);
                                if (bonusLive == 0)
                                {
                                    Instantiate(BLive, pos, Quaternion.identity);
                                }
                            }

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rolls in order: fireball, scale, life, star, super star, extra ball. With helperBonus 2 the
    /// integer ranges become 20, 12, 50, 20, 28, 7. Paddle and fire pickups grow likelier, stars
    /// rarer and the life and ball odds stay the same.
    /// </summary>
    private void MakeEasyChanceForStart(Vector3 pos)
    {
        var bonusFireball = UnityEngine.Random.RandomRange(0, 40 / helperBonus);
        if (bonusFireball == 0)
        {
            if (ball == null)
            {
                ball = GameObject.FindGameObjectWithTag("Ball");
            }

            if(ball != null)
            {
                if(!ball.GetComponent<BallScript>().isFireBall)
                {
                    Instantiate(BFireball, pos, Quaternion.identity);
                }
            }
        } else {
            var bonusScale = UnityEngine.Random.RandomRange(0, 24 / helperBonus);
            if (bonusScale == 0) {
                Instantiate(BScale, pos, Quaternion.identity);
            } else {
                var bonusLive = UnityEngine.Random.RandomRange(0, 50);
                if (bonusLive == 0)
                {
                    Instantiate(BLive, pos, Quaternion.identity);
                } else {
                    var bonusStar = UnityEngine.Random.RandomRange(0, 10 * helperBonus);
                    if (bonusStar == 0)
                    {
                        Instantiate(BStar, pos, Quaternion.identity);                        
                    }
                    else
                    {
                        var bonusSuperStar = UnityEngine.Random.RandomRange(0, 14 * helperBonus);
                        if (bonusSuperStar == 0) {
                            Instantiate(BSuperStar, pos, Quaternion.identity);
                        } else {
                            var bonusBall = UnityEngine.Random.RandomRange(0, 7);
                            if (bonusBall == 0)
                            {
                                if (ball != null)
                                {
                                    CountBalls++;
                                    var newBonusBall = Instantiate(ball, pos, Quaternion.identity);
                                    newBonusBall.GetComponent<BallScript>().MoveFireBehindBall();
                                    newBonusBall.GetComponent<BallScript>().StartBall();
                                    Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Ball"), LayerMask.NameToLayer("Ball"));
                                }
                                else
                                {
                                    ball = GameObject.FindGameObjectWithTag("Ball");
                                }
                            }
                        }
                    }
                }
            }
        }

        

    }

    /// <summary>
    /// Same roll order as the easy table, with fixed ranges that helperBonus does not change.
    /// </summary>
    private void MakeNormalChanceForStart(Vector3 pos)
    {
        var bonusFireball = UnityEngine.Random.RandomRange(0, 75);
        if (bonusFireball == 0)
        {
            if (ball == null)
            {
                ball = GameObject.FindGameObjectWithTag("Ball");
            }

            if (ball != null)
            {
                if (!ball.GetComponent<BallScript>().isFireBall)
                {
                    Instantiate(BFireball, pos, Quaternion.identity);
                }
            }
        }
        else
        {
            var bonusScale = UnityEngine.Random.RandomRange(0, 30);
            if (bonusScale == 0)
            {
                Instantiate(BScale, pos, Quaternion.identity);
            }
            else
            {
                var bonusLive = UnityEngine.Random.RandomRange(0, 60);
                if (bonusLive == 0)
                {
                    Instantiate(BLive, pos, Quaternion.identity);
                }
                else
                {
                    var bonusStar = UnityEngine.Random.RandomRange(0, 12);
                    if (bonusStar == 0)
                    {
                        Instantiate(BStar, pos, Quaternion.identity);
                    }
                    else
                    {
                        var bonusSuperStar = UnityEngine.Random.RandomRange(0, 18);
                        if (bonusSuperStar == 0)
                        {
                            Instantiate(BSuperStar, pos, Quaternion.identity);
                        }
                        else
                        {
                            var bonusBall = UnityEngine.Random.RandomRange(0, 9);
                            if (bonusBall == 0)
                            {
                                if (ball != null)
                                {
                                    CountBalls++;
                                    var newBonusBall = Instantiate(ball, pos, Quaternion.identity);
                                    newBonusBall.GetComponent<BallScript>().MoveFireBehindBall();
                                    newBonusBall.GetComponent<BallScript>().StartBall();
                                    Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Ball"), LayerMask.NameToLayer("Ball"));
                                }
                                else
                                {
                                    ball = GameObject.FindGameObjectWithTag("Ball");
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Start calls this only on levels 1–5, which use the easy bonus table, so helperBonus always
    /// applies. One failure only raises bonus odds. More failures also widen the paddle, unless it
    /// is already large, and set the ball's minimum speed. paddleIsLarge stays false, so a
    /// LargePaddle pickup still schedules its 25-second revert.
    /// </summary>
    private void HelpToWeakPlayers(int countFailed = 1)
    {
        if (countFailed == 1)
        {
            helperBonus = 2;
        }
        else
        {
            if (!paddleIsLarge)
            {
                paddle.GetComponent<PaddleScript>().PaddleLarge(0);
            }
            ball.GetComponent<BallScript>().SetMinSpeed();
            helperBonus = 2;
        }
    }

    /// <summary>
    /// The saved id lets each new furthest level cancel the previous reminder before scheduling one
    /// 47 hours ahead, so at most one of these stays pending.
    /// </summary>
    private void SendNotificationLevel(int level)
    {
        //Notification
        var notifyId = PlayerPrefs.GetInt("notify_level_id");
        if (notifyId > 0)
            NotificationManager.Cancel(notifyId);

        notifyId = NotificationManager.SendWithAppIcon(TimeSpan.FromHours(47), Application.productName, "Level " + level + " waiting for you!",
        Color.white, NotificationIcon.Bell);

        PlayerPrefs.SetInt("notify_level_id", notifyId);
    }
}
