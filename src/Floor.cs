/*
 * Runs a 4x4 merge puzzle in which blops of equal level join into one of the next level. Board
 * state lives in two parallel 16-slot arrays: cells_status holds a level or -1 for empty, and
 * blops holds the matching Blop or null, with slot index = row * 4 + column. A swipe recorded by
 * the touch listeners goes to checkAction, which rewrites both arrays at once and starts the blop
 * moves. UpdateGame then waits for every move to finish and calls nextTurn, which spawns a new
 * blop and runs checkDoubles to update score, win and loss. LoadGame must run first, because it
 * sets the static instance and the mainGame reference that almost every other method uses.
 */
#region

using System.Collections;
using System.Collections.Generic;
using Syletix.Controllers;
using UnityEngine;

#endregion

public class Floor : MonoBehaviour
{
    /// <summary>
    /// Board size in cells; checkDoubles and checkAction use these to split a flat slot index into
    /// row and column.
    /// </summary>
    public const int game_width = 4;
    public const int game_height = 4;

    [HideInInspector]
    public Blop blop_pref;

    [HideInInspector]
    public Material blop_material1;

    [HideInInspector]
    public Material eye_material1;

    [HideInInspector]
    public Material sub_eye_material1;

    public Blop blopIndicator;
    /// <summary>
    /// Colour and number per level; setBlopID indexes it by level, wrapping for levels past its
    /// end.
    /// </summary>
    public BlopState[] blopColors;
    public AudioClip[] blopInitSounds; 
    public AudioClip[] blopMoveSounds; 
    public AudioClip[] blopDoubleSounds; 
    public enum BlopAnimationsType
    {
        Spawn = 0,
        Stay = 1,
        Friend = 2,
        Move = 3
    }

#region Animation params

    [System.Serializable]
    public class BlopAnimation
    {
        public string name;

        /// <summary>
        /// Stored alongside name as a precomputed int key, presumably used for animator lookups.
        /// </summary>
        public int hash;
        public BlopAnimationsType type;
        public AudioClip sound; 
    }

    [System.Serializable]
    public class BlopState
    {
        public Color color = Color.white;
        public int number = 2;
    }


    [HideInInspector]
    public BlopAnimation SpawnAnimation = new BlopAnimation();

    [HideInInspector]
    public BlopAnimation[] StayAnimations = new BlopAnimation[0];

    [HideInInspector]
    public BlopAnimation FriendLeftAnimation = new BlopAnimation();

    [HideInInspector]
    public BlopAnimation FriendUpAnimation = new BlopAnimation();

    [HideInInspector]
    public BlopAnimation FriendRightAnimation = new BlopAnimation();

    [HideInInspector]
    public BlopAnimation FriendDownAnimation = new BlopAnimation();
#endregion

#region Cells Data

    // cells data: transform
    [HideInInspector]
    public List<Transform> cells = new List<Transform>();

    [HideInInspector]
    public float cell_width = 1.0f;

    [HideInInspector]
    public float cell_height = 1.0f;
#endregion

#region Blop data

    // ball and transforms datas
    [HideInInspector]
    public Vector3 blopDefPos = new Vector3(0, -0.2f, -1);

    /// <summary>
    /// Local position for the indicator blop that shows the highest level reached.
    /// </summary>
    public Vector3 blopIndicatorfPos = new Vector3(4.45f, -9.45f, -3.9f);

    public Vector3 blopMinSize = new Vector3(0.5f, 0.5f, 0.5f);

    public Vector3 blopMaxSize = new Vector3(1.5f, 1.5f, 1.5f);

    /// <summary>
    /// setBlopID divides by blopSizeMaxID - 1, so at 16 a level of 15 gets blopMaxSize.
    /// </summary>
    public int blopSizeMaxID = 16;
    private bool soundOn = true;
    private bool musicOn = true;
    /// <summary>
    /// Setting this also toggles the sound-off marker, which is shown while sound is off.
    /// </summary>
    public bool SoundOn
    {
        get { return soundOn; }
        set
        {
            soundOn = value;
            mainGame.soundOff.SetActive(!soundOn);
        }
    }
    /// <summary>
    /// Setting this starts or stops the music only when its playing state differs, then toggles the
    /// music-off marker.
    /// </summary>
    public bool MusicOn
    {
        get { return musicOn; }
        set
        {
            musicOn = value;
            if(musicOn)
            {
                if(!mainGame.musicSound.isPlaying)
                    mainGame.musicSound.Play();
            }
            else
            {
                if(mainGame.musicSound.isPlaying)
                    mainGame.musicSound.Stop();
            }
            mainGame.musicOff.SetActive(!musicOn);
        }
    }
#endregion

#region Blop State

    /// <summary>
    /// Cleared by the swipe handler just before checkAction; nextTurn does nothing while it is
    /// false.
    /// </summary>
    [HideInInspector]
    public bool turnWasCorrect = true;

    /// <summary>
    /// True while no blop is moving or merging; UpdateGame recomputes it every call, and new swipes
    /// are taken only when it is true.
    /// </summary>
    [HideInInspector]
    public bool turnOver = true;

    /// <summary>
    /// Level per slot, -1 for empty. LoadGame and ResetGame fill it with -1, because a new int
    /// array starts at 0, which reads as a level-0 blop.
    /// </summary>
    [HideInInspector]
    public int[] cells_status = new int[16];

    /// <summary>
    /// Blop per slot, null where cells_status is -1; checkAction keeps both arrays in step.
    /// </summary>
    [HideInInspector]
    public Blop[] blops = new Blop[16];
#endregion

    /// <summary>
    /// Set by LoadGame; checkAction writes merged levels through it.
    /// </summary>
    public static Floor instance;
    private MainGame mainGame;
    private int ratedCount;
    public int rated = 0;
    public GameObject rateWin;
    public GameObject replayWin;
    public TextMesh gameMode;
    public GameObject StartWin;
    public GameObject EndWin;
    public UnityObjectHelper.SmoothPath winPath;
    [HideInInspector]
    public int exitCount;

    /// <summary>
    /// Winning level; gameMode shows 2^(winID+1), so the default 10 shows 2048.
    /// </summary>
    public int winID = 10;
    /// <summary>
    /// Also set after a loss, so the touch listeners ignore input once the game has ended either
    /// way.
    /// </summary>
    public bool gameIsWin;
    public bool gameIsLoss;

    public TextMesh textEffect;

    private int gameScores;
    private int gameRecord;

    [HideInInspector]
    public int turnScores;

    [HideInInspector]
    public int turnBonus;

    [HideInInspector]
    public Vector2 lastMoveVector;
    private Vector2 touchPos;

#region Events

    /// <summary>
    /// Id of the touch being followed for a swipe, or -1 when none.
    /// </summary>
    private int touchId = -1;
#endregion

    /// <summary>
    /// Saves when the app is paused, loses focus or quits, so the board survives being killed in
    /// the background.
    /// </summary>
    void OnApplicationPause(bool status)
    {
        if (status)
        {
            SaveGame();
        }
    }

    void OnApplicationFocus(bool status)
    {
        if (!status)
        {
            SaveGame();
        }
    }

    void OnApplicationQuit()
    {
        SaveGame();
    }


    /// <summary>
    /// Writes the board as comma-separated levels, e.g. "0,-1,3,...", one entry per slot. Sound and
    /// music are stored inverted (0 = on), so a missing key, read back as 0, means on.
    /// </summary>
    public void SaveGame()
    {
        string scells = string.Empty;
        for (int i = 0; i < cells_status.Length; i++)
        {
            if (i < cells_status.Length - 1)
                scells += cells_status[i] + ",";
            else
                scells += cells_status[i];
        }
        PlayerPrefs.SetString("game", scells);
        PlayerPrefs.SetInt("sound", soundOn ? 0 : 1);
        PlayerPrefs.SetInt("music", musicOn ? 0 : 1);
        PlayerPrefs.SetInt("score", gameScores);
        PlayerPrefs.SetInt("record", gameRecord);
        PlayerPrefs.SetInt("winID", winID);
        PlayerPrefs.SetInt("rated", rated);
        PlayerPrefs.SetInt("ratedCount", ratedCount);
    }
    
    /// <summary>
    /// Must run before anything else; it sets instance and mainGame. A stored winID under 10
    /// (including the 0 returned for a missing key) is raised to 10.
    /// </summary>
    public void LoadGame(MainGame main)
    {
        instance = this;
        mainGame = main;

        // load
        string scells = PlayerPrefs.GetString("game");
        soundOn = PlayerPrefs.GetInt("sound") > 0 ? false : true;
        musicOn = PlayerPrefs.GetInt("music") > 0 ? false : true;
        
        gameScores = PlayerPrefs.GetInt("score");
        gameRecord = PlayerPrefs.GetInt("record");
        winID = PlayerPrefs.GetInt("winID");
        rated = PlayerPrefs.GetInt("rated");
        ratedCount = PlayerPrefs.GetInt("ratedCount");
        if (winID < 10)
            winID = 10;
        gameMode.text = string.Empty + Mathf.Pow(2, (winID + 1));
        mainGame.recordText.text = gameRecord + string.Empty;
        mainGame.soundOff.SetActive(!soundOn);
        mainGame.musicOff.SetActive(!musicOn);
        int maxLevel = -1;
        // A saved board rebuilds each blop by level. maxLevel also takes -1 entries, so it stays
        // -1 only if every saved slot was empty.
        if(scells.Length > 0)
        {
            cells_status = new int[cells.Count];
            blops = new Blop[cells_status.Length];
            string[] arr = scells.Split(',');
            for(int i = 0; i < arr.Length; i++)
            {
                int num = int.Parse(arr[i]);
                // Slots still hold 0 from the new array, so this one is marked empty before
                // SpawnBlop, which takes slots at -1 as free and returns early if none are.
                cells_status[i] = -1;
                if(num >= 0)
                {
                    // Given i as the slot and num as the level, SpawnBlop places a blop of that
                    // level exactly here instead of choosing at random.
                    SpawnBlop(i, num);
                }
                if(maxLevel < num)
                {
                    maxLevel = num;
                }
            }
        }
        else
        {
            cells_status = new int[cells.Count];
            blops = new Blop[cells_status.Length];
            for(int i = 0; i < cells_status.Length; i++)
            {
                cells_status[i] = -1;
            }
        }
        // init indicator
        blopIndicator.blopInternalPos = blopIndicator.blopTransform.localPosition;
        blopIndicator.transform.localPosition = blopIndicatorfPos;
        blopIndicator.transform.parent = transform;
        blopIndicator.gameObject.SetActive(true);
        blopIndicator.InitBlop();
        blopIndicator.initSkin(blop_material1,eye_material1,sub_eye_material1);

        setBlopID(blopIndicator, 0);

        turnWasCorrect = true;
        turnOver = true;
        Blop.moved = 0;

        turnScores = 0;
        turnBonus = 0;

        gameIsWin = false;
        gameIsLoss = false;
        // A loaded board is only checked (no spawn). An empty or missing board starts a new game
        // with two spawned blops and zero score.
        if(maxLevel >= 0)
        {
            nextTurn(true);
        }
        else
        {
            gameScores = 0;
            nextTurn();
            turnWasCorrect = true;
            nextTurn();
        }
    }
    
    /// <summary>
    /// Runs as a coroutine but finishes in one step. Every branch resets the game; ratedCount goes
    /// up only when the rate window or an interstitial is shown.
    /// </summary>
    public IEnumerator showInterstitial()
    {
        // The rate window appears while rated is 0 and ratedCount is a multiple of 5 (0, 5, 10,
        // ...).
        if(rated == 0 && ratedCount%5 == 0)
        {
            rateWin.SetActive(true);
            ResetGame();
            ratedCount++;
        }
        else
        {
            if(mainGame.adMob.gameObject.activeInHierarchy)
            {
                if(mainGame.timeForInterstitial)
                {
                    mainGame.adMob.CreateInterstitial();
                    mainGame.adMob.LaunchInterstitial();
                    ResetGame();
                    ratedCount++;
                }
                else
                {
                    ResetGame();
                }
            }
            else
            {
                ResetGame();
            }
        }
        yield break;
    }
   
    /// <summary>
    /// Clears the score and board, destroying every blop, then spawns two fresh blops. The stored
    /// record and winID stay as they are.
    /// </summary>
    public void ResetGame()
    {
        
        turnScores = 0;
        turnBonus = 0;

        gameIsWin = false;
        gameIsLoss = false;

        gameScores = 0;
        mainGame.door.SetActive(true);
        for(int i = 0; i < cells_status.Length; i++)
        {
            cells_status[i] = -1;
            if(blops[i] != null)
            {
                Destroy(blops[i].gameObject);
                blops[i] = null;
            }
        }
        turnWasCorrect = true;
        turnOver = true;
        Blop.moved = 0;
        gameMode.text = string.Empty + Mathf.Pow(2, (winID + 1));
        nextTurn();
        turnWasCorrect = true;
        nextTurn();
    }


    /// <summary>
    /// Updates every blop and the indicator, then works out whether the turn is over: no blop has a
    /// move target or merge target and Blop.moved is 0.
    /// </summary>
    public void UpdateGame()
    {
        bool nextTurnBefore = turnOver;
        turnOver = true;
        for (int i = 0; i < blops.Length; i++)
        {
            Blop blop = blops[i];
            if (blop != null)
            {
                blop.BlopUpdate();

                if (blop.moveCell != null || blop.moveBlop != null)
                {
                    turnOver = false;
                }
            }
        }
        if (Blop.moved > 0)
        {
            turnOver = false;
        }
        blopIndicator.BlopUpdate();
        // nextTurn runs only on the change from moving to settled, so a long idle period does not
        // spawn more blops.
        if (!nextTurnBefore && turnOver)
        {
            nextTurn();
        }
    }

    /// <summary>
    /// Does nothing unless the last swipe set turnWasCorrect. With loaded true it only re-runs
    /// checkDoubles on a restored board, without spawning.
    /// </summary>
    public void nextTurn(bool loaded = false)
    {
        if(turnWasCorrect)
        {
            if(!loaded)
                SpawnBlop();
            checkDoubles();
            // On a win every slot is cleared, and each blop leaves along winPath, started 0.6 s
            // after the one before, from the highest slot index down.
            if (gameIsWin)
            {
                mainGame.door.SetActive(false);
                int k = 0;
                exitCount = 0;
                for (int i = blops.Length - 1; i >= 0; i--)
                {
                    cells_status[i] = -1;
                    Blop blop = blops[i];
                    if(blop != null)
                    {
                        StartCoroutine(BlopExitStart(blop, k * 0.6f));
                        k++;
                    }
                }
            }
            else if (gameIsLoss)
            {
                // gameIsWin is set here too so the touch listeners stop taking swipes; the blops
                // stay in the scene while EndWin shows the score.
                gameIsWin = true;
                for (int i = blops.Length - 1; i >= 0; i--)
                {
                    cells_status[i] = -1;
                }
                TextMesh text = EndWin.transform.Find("winText").GetComponent<TextMesh>();
                if (gameScores > gameRecord)
                {
                    gameRecord = gameScores;
                    mainGame.recordText.text = gameRecord + string.Empty;
                    text.text = "New record: " + gameRecord;
                }
                else
                    text.text = "Score: " + gameScores;
                EndWin.SetActive(true);
            }
        }
    }

    /// <summary>
    /// exitCount goes up before the first yield. Since StartCoroutine runs each one to that point
    /// at once, the count already equals the number of exiting blops when nextTurn's loop ends.
    /// </summary>
    IEnumerator BlopExitStart(Blop blop, float wait)
    {
        exitCount++;
        yield return new WaitForSeconds(wait);
        // winPath is shared, so each blop rewrites its first control point with its own position
        // and recalculates the path right before playing it.
        winPath.ControlPoints[0] = blop.transform.position;
        winPath.CalculatePath();
        AnimationObject.IAnimation a = AnimationObject.AnimMoveToPath.PlayMoveToPath(blop.transform, winPath.Positions,2);
        a.EndAnimationExt = BlopExitEnd;
    }

    /// <summary>
    /// Called when a blop's path animation ends; the last blop to finish opens EndWin.
    /// </summary>
    void BlopExitEnd(AnimationObject.IAnimation a)
    {
        Blop blop = a.Target.GetComponent<Blop>();
        Destroy(blop.gameObject);
        exitCount--;
        if(exitCount == 0)
            EndWin.SetActive(true);
    }

    /// <summary>
    /// Picks a random empty slot, or uses debugNum as the slot if it is 0 or more. Either way it
    /// returns early when no slot is empty.
    /// </summary>
    public void SpawnBlop(int debugNum = -1, int debugId = -1)
    {
        List<int> availableCells = new List<int>();
        for (int i = 0; i < cells_status.Length; i++)
        {
            if (cells_status[i] < 0)
            {
                availableCells.Add(i);
            }
        }
        if (availableCells.Count == 0) return;
        int num = Random.Range(0, availableCells.Count);
        if (debugNum >= 0)
            num = debugNum;
        else
            num = availableCells[num];
        Transform cell = cells[num];
        GameObject ball = Instantiate(blop_pref.gameObject) as GameObject;
        ball.transform.parent = transform;
        ball.transform.localPosition = (blopDefPos + cell.transform.localPosition);
        ball.transform.localScale = Vector3.one;
        Blop b = ball.GetComponent<Blop>();
        b.blopInternalPos = b.blopTransform.localPosition;
        b.InitBlop();
        b.initSkin(blop_material1,eye_material1,sub_eye_material1);
        // Random.Range over ints excludes 100, so 90 of 100 draws give level 0 and 10 give level
        // 1; debugId overrides this.
        int randId = (Random.Range(0, 100) < 90) ? 0 : 1;
        if (debugId >= 0)
            randId = debugId;
        setBlopID(b, randId);
        blops[num] = b;
        cells_status[num] = randId;
    }

    /// <summary>
    /// Scans the grid row by row, resets each blop's merge marker and pair list, and pairs adjacent
    /// blops of equal level to play friend animations. It then ends the game on a full board with
    /// no pairs, updates the score and indicator, and checks for a win.
    /// </summary>
    public void checkDoubles()
    {
        int newDoubles = 0;
        int emptyCells = 0;
        int maxLevel = 0;
        for (int j = 0; j < game_height; j++)
        {
            for (int i = 0; i < game_width; i++)
            {
                int index = j * game_width + i;
                if (cells_status[index] >= 0)
                {
                    Blop blop = blops[index];
                    blop.checkSt = 0;
                    blop.doubles.Clear();
                    if (maxLevel < cells_status[index])
                        maxLevel = cells_status[index];
                    if (i > 0)
                    {
                        int leftIndex = j * game_width + (i - 1);
                        if (cells_status[index] == cells_status[leftIndex])
                        {
                            Blop b = blops[leftIndex];
                            // A pair is formed only when neither blop has a partner yet, so each
                            // blop plays at most one friend animation per check.
                            if (blop.doubles.Count == 0 && b.doubles.Count == 0)
                            {
                                blop.StartFriendAnim(FriendLeftAnimation);
                                b.StartFriendAnim(FriendRightAnimation);
                                blop.doubles.Add(leftIndex);
                                b.doubles.Add(index);
                                newDoubles++;
                            }
                        }
                    }
                    if (i < (game_width - 1))
                    {
                        int rightIndex = j * game_width + (i + 1);
                        if (cells_status[index] == cells_status[rightIndex])
                        {
                            Blop b = blops[rightIndex];
                            if (blop.doubles.Count == 0 && b.doubles.Count == 0)
                            {
                                blop.StartFriendAnim(FriendRightAnimation);
                                b.StartFriendAnim(FriendLeftAnimation);
                                blop.doubles.Add(rightIndex);
                                b.doubles.Add(index);
                                newDoubles++;
                            }
                        }
                    }
                    if (j > 0)
                    {
                        int upIndex = (j - 1) * game_width + i;
                        if (cells_status[index] == cells_status[upIndex])
                        {
                            Blop b = blops[upIndex];
                            if (blop.doubles.Count == 0 && b.doubles.Count == 0)
                            {
                                blop.StartFriendAnim(FriendUpAnimation);
                                b.StartFriendAnim(FriendDownAnimation);
                                blop.doubles.Add(upIndex);
                                b.doubles.Add(index);
                                newDoubles++;
                            }
                        }
                    }
                    if (j < (game_height - 1))
                    {
                        int downIndex = (j + 1) * game_width + i;
                        if (cells_status[index] == cells_status[downIndex])
                        {
                            Blop b = blops[downIndex];
                            if (blop.doubles.Count == 0 && b.doubles.Count == 0)
                            {
                                blop.StartFriendAnim(FriendDownAnimation);
                                b.StartFriendAnim(FriendUpAnimation);
                                blop.doubles.Add(downIndex);
                                b.doubles.Add(index);
                                newDoubles++;
                            }
                        }
                    }
                }
                else
                {
                    emptyCells++;
                }
            }
        }
        // Full board with no equal neighbours in the pairs found means no swipe can merge, so this
        // counts as a loss.
        if (emptyCells == 0 && newDoubles == 0)
        {
            gameIsLoss = true;
        }
        // turnScores and turnBonus are reset in checkAction. A bonus above 1 multiplies the turn's
        // points, e.g. 12 points with bonus 3 adds 36.
        if(turnBonus > 1)
            gameScores += turnScores*turnBonus;
        else
            gameScores += turnScores;
        mainGame.scoreText.text = gameScores + string.Empty;
        setBlopID(blopIndicator, maxLevel);
        // With maxLevel 5 and winID 10 the cutoff is 0.5; reaching winID brings it to 0.
        mainGame.barRenderer.material.SetFloat("_Cutoff", 1.0f - (float) maxLevel/winID);

        // Win test on the highest level on the board; with winID 10 a level-10 blop wins.
        if (maxLevel >= winID)
        {
            gameIsWin = true;
            TextMesh text = EndWin.transform.Find("winText").GetComponent<TextMesh>();
            if (gameScores > gameRecord)
            {
                gameRecord = gameScores;
                mainGame.recordText.text = gameRecord + string.Empty;
                text.text = "New record: " + gameRecord;
            }
            else
                text.text = "Score: " + gameScores;
        }
    }

    /// <summary>
    /// Clones the textEffect template at pos, left-anchored, and floats it upward until it is
    /// destroyed.
    /// </summary>
    public void setTextEffect(Vector3 pos, string text)
    {
        GameObject obj = Instantiate(textEffect.gameObject) as GameObject;
        obj.SetActive(true);
        TextMesh tm = obj.GetComponent<TextMesh>();
        tm.anchor = TextAnchor.LowerLeft;
        tm.alignment = TextAlignment.Left;
        tm.text = text;
        Transform effect = tm.transform;
        effect.position = pos;
        StartCoroutine(doTextEffect(pos,effect));
    }
    
    /// <summary>
    /// Same floating text, with size growing with level: level 5 with winID 10 gives 0.07 + 0.5 *
    /// 0.1 = 0.12.
    /// </summary>
    public void setScoreEffect(Vector3 pos, int id, string text)
    {
        GameObject obj = Instantiate(textEffect.gameObject) as GameObject;
        obj.SetActive(true);
        TextMesh tm = obj.GetComponent<TextMesh>();
        tm.characterSize = (0.07f + ((float)id/winID)*0.1f);
        tm.text = text;
        Transform effect = tm.transform;
        effect.position = pos;
        StartCoroutine(doTextEffect(pos,effect));
    }

    /// <summary>
    /// Raises the text 0.5 units per second until it has climbed 1 unit, about two seconds, then
    /// destroys it. WaitForSeconds(0) resumes it on a following frame.
    /// </summary>
    IEnumerator doTextEffect(Vector3 pos, Transform effect)
    {
        Vector3 startPos = pos;
        while((pos.y-startPos.y) < 1f)
        {
            pos.y += (Time.deltaTime * 0.5f);
            effect.position = pos;
            yield return new WaitForSeconds(0);
        }
        Destroy(effect.gameObject);
    }
    
    /// <summary>
    /// Applies a swipe to the arrays at once and starts each blop's move or merge; the animations
    /// then run in UpdateGame. A mostly horizontal swipe (|x| &gt;= |y|) moves along rows,
    /// otherwise along columns.
    /// </summary>
    public void checkAction(Vector2 move)
    {
        turnScores = 0;
        turnBonus = 0;
        lastMoveVector = move;
        if (Mathf.Abs(move.x) >= Mathf.Abs(move.y))
        {
            if (move.x < 0)
            {
                // Left swipe: each row is scanned from column 1 and each blop is compared with its
                // left neighbour. After any move or merge the scan restarts at column 1, so blops
                // keep sliding until nothing changes.
                for (int j = 0; j < game_height; j++)
                {
                    for (int i = 1; i < game_width; i++)
                    {
                        int index = j * game_width + i;
                        int leftIndex = j * game_width + (i - 1);
                        int val = cells_status[index];
                        int val_l = cells_status[leftIndex];
                        Blop blop = blops[index];
                        Blop left_blop = blops[leftIndex];

                        if( val >= 0)
                        {
                            if (left_blop == null)
                            {
                                // A blop that already has a merge target gives up its slot without
                                // claiming the neighbour; otherwise it takes the empty slot in
                                // both arrays and gets it as its move target.
                                if(blop.moveBlop == null)
                                {
                                    blop.moveCell = cells[leftIndex];
                                    cells_status[leftIndex] = cells_status[index];
                                    blops[leftIndex] = blop;
                                }
                                blops[index] = null;
                                cells_status[index] = -1;
                                blop.StartMove();
                                // Set to 0 so the loop's i++ restarts the row at column 1.
                                i = 0;
                            }
                            else if (val_l == val && left_blop.checkSt == 0 && blop.checkSt == 0)
                            {
                                left_blop.checkSt++;
                                blop.checkSt++;
                                // The moving blop targets the neighbour blop instead of a cell. It
                                // leaves the arrays now, and the neighbour's slot gets the next
                                // level at once.
                                blop.moveCell = null;
                                blop.moveBlop = left_blop;
                                instance.cells_status[leftIndex] = val_l+1;
                                blops[index] = null;
                                cells_status[index] = -1;
                                blop.StartMove();
                                i = 0;
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                }
            }
            else
            {
                // Right swipe mirrors the left case, scanning each row from column width-2 down to
                // 0 against the right neighbour.
                for (int j = 0; j < game_height; j++)
                {
                    for (int i = (game_width - 2); i >= 0; i--)
                    {
                        int index = j * game_width + i;
                        int rightIndex = j * game_width + (i + 1);
                        int val = cells_status[index];
                        int val_r = cells_status[rightIndex];
                        Blop blop = blops[index];
                        Blop right_blop = blops[rightIndex];
                        if (val >= 0)
                        {
                            if (right_blop == null)
                            {
                                if(blop.moveBlop == null)
                                {
                                    blop.moveCell = cells[rightIndex];
                                    cells_status[rightIndex] = cells_status[index];
                                    blops[rightIndex] = blop;
                                }
                                blops[index] = null;
                                cells_status[index] = -1;
                                blop.StartMove();
                                // Set to width-1 so the loop's i-- restarts at column width-2.
                                i = (game_width - 1);
                            }
                            else if (val_r == val && right_blop.checkSt == 0 && blop.checkSt == 0)
                            {
                                right_blop.checkSt++;
                                blop.checkSt++;
                                blop.moveCell = null;
                                blop.moveBlop = right_blop;
                                instance.cells_status[rightIndex] = val_r+1;
                                blops[index] = null;
                                cells_status[index] = -1;
                                blop.StartMove();
                                i = (game_width - 1);
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Negative y moves toward higher row indices, the j + 1 neighbour. Each column is
            // scanned from row height-2 upward and restarted there after any change.
            if (move.y < 0)
            {
                for (int i = 0; i < game_width; i++)
                {
                    for (int j = (game_height - 2); j >= 0; j--)
                    {
                        int index = j * game_width + i;
                        int downIndex = (j + 1) * game_width + i;
                        int val = cells_status[index];
                        int val_d = cells_status[downIndex];
                        Blop blop = blops[index];
                        Blop down_blop = blops[downIndex];
                        if (val >= 0)
                        {
                            if (down_blop == null)
                            {
                                if(blop.moveBlop == null)
                                {
                                    blop.moveCell = cells[downIndex];
                                    cells_status[downIndex] = cells_status[index];
                                    blops[downIndex] = blop;
                                }
                                blops[index] = null;
                                cells_status[index] = -1;
                                blop.StartMove();
                                j = (game_height - 1);
                            }
                            else if (val_d == val && down_blop.checkSt == 0 && blop.checkSt == 0)
                            {
                                down_blop.checkSt++;
                                blop.checkSt++;
                                blop.moveCell = null;
                                blop.moveBlop = down_blop;
                                instance.cells_status[downIndex] = val_d+1;
                                blops[index] = null;
                                cells_status[index] = -1;
                                blop.StartMove();
                                j = (game_height - 1);
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                }
            }
            else
            {
                // Otherwise blops move toward row j - 1, scanning each column from row 1 and
                // restarting at row 1 after any change.
                for (int i = 0; i < game_width; i++)
                {
                    for (int j = 1; j < game_height; j++)
                    {
                        int index = j * game_width + i;
                        int upIndex = (j - 1) * game_width + i;
                        int val = cells_status[index];
                        int val_u = cells_status[upIndex];
                        Blop blop = blops[index];
                        Blop up_blop = blops[upIndex];
                        if (val >= 0)
                        {
                            if (up_blop == null)
                            {
                                if(blop.moveBlop == null)
                                {
                                    blop.moveCell = cells[upIndex];
                                    cells_status[upIndex] = cells_status[index];
                                    blops[upIndex] = blop;
                                }
                                blops[index] = null;
                                cells_status[index] = -1;
                                blop.StartMove();
                                j = 0;
                            }
                            else if (val_u == val && up_blop.checkSt == 0 && blop.checkSt == 0)
                            {
                                up_blop.checkSt++;
                                blop.checkSt++;
                                blop.moveCell = null;
                                blop.moveBlop = up_blop;
                                instance.cells_status[upIndex] = val_u+1;
                                blops[index] = null;
                                cells_status[index] = -1;
                                blop.StartMove();
                                j = 0;
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                }
            }
        }
        // The swipe handler clears turnWasCorrect just before this call, so the move sound plays
        // only if something set it back to true during the moves.
        if(turnWasCorrect)
        {
            // Random.value in [0,1] scaled by Length-1 and rounded gives an index from 0 to
            // Length-1.
            AudioClip sound = blopMoveSounds[Mathf.RoundToInt(Random.value * ((blopMoveSounds.Length - 1)))];
            if(SoundOn)
                SoundPlayer.playSound(sound, false, 0.3f, 1f);
        }
    }

    /// <summary>
    /// Size grows linearly with level from blopMinSize to blopMaxSize; with blopSizeMaxID 16, level
    /// 15 gets the full size. Levels past the colour table wrap, e.g. 12 colours and level 13 use
    /// colour 13 % 11 = 2.
    /// </summary>
    public void setBlopID(Blop blop, int id)
    {
        Vector3 size = Vector3.Lerp(blopMinSize, blopMaxSize, (float) id/(blopSizeMaxID-1));
        if(id < blopColors.Length)
        {
            blop.setBlopID(blopColors[id],size,id);
        }
        else
        {
            blop.setBlopID(blopColors[id%(blopColors.Length-1)],size,id);
        }
    }

#region Touch Listeners

    /// <summary>
    /// Starts tracking a swipe only for touch id 0 in its Began phase, and only while no
    /// game-ending state is set. It records the start point and registers this object for that
    /// touch's further events.
    /// </summary>
    private void xOnTouchBegan(TouchData touchData)
    {
        if (touchData.touchId > 0) return;

        if (touchData.phase != TouchPhase.Began) return;
        if (gameIsWin)
            return;
        touchId = touchData.touchId;
        touchPos = touchData.world_point;
        TouchController.current.add2DListener(gameObject, touchId);   
    }

    /// <summary>
    /// Once the drag passes half a cell width, tracking stops and, if the previous turn has
    /// settled, the swipe goes to checkAction with the raw drag vector.
    /// </summary>
    private void xOnTouchAnyEvent(TouchData touchData)
    {
        if (touchData.touchId != touchId) return;
        if(gameIsWin)
            return;
        var move = touchData.world_point - touchPos;
        if (move.magnitude > (cell_width/2f))
        {
            TouchController.current.remove2DListener(gameObject, touchId);
            touchId = -1;
            if (turnOver)
            {
                turnWasCorrect = false;
                turnOver = false;
                checkAction(move);
            }
        }
    }

    /// <summary>
    /// A touch that leaves before travelling far enough just ends tracking without a move.
    /// </summary>
    private void xOnTouchLeave(TouchData touchData)
    {
        if (touchData.touchId != touchId) return;
        TouchController.current.remove2DListener(gameObject, touchId);
        touchId = -1;
    }

#endregion
}
