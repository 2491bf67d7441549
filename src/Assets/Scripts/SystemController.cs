/*
 * Tracks one round: the score and its multiplier, the battery countdown that ends the round, and
 * the game-over tally that adds the round's score to the saved total. WorldItem calls Score when
 * an item is hit, and PibbotPhysics stops taking input once GameOverState is set. The time level
 * extends the battery, while the crowd and chaos levels read at Start are used by WorldItem.
 */
using UnityEngine;
using UnityEngine.Serialization;
using TMPro;

public class SystemController : MonoBehaviour
{

    public TMP_Text scoreText;
    [FormerlySerializedAs("mulltiplier")] public TMP_Text multiplierText;

    public GameObject GameOverWindow;

    public TMP_Text finalScoreText;
    public TMP_Text totalScoreText;

    public GameObject multiplierBar;
    public GameObject batteryBar;

    public int currentMultiplier = 1;
    public int score;
    public float displayScore;
    public float levelTime;

    public int batteryLife = 45;
    [FormerlySerializedAs("currentBatterLife")] public float currentBatteryLife = 45.0f;

    [FormerlySerializedAs("multiplierAcumm")] public float multiplierAccum;

    public int CrowdLevel;
    public int ChaosLevel;
    public int TimeLevel;

    public int TotalScore;

    //Game Over
    public float gameOverTotalScore;
    public float gameOverCurrentScore;

    public int MultiplierLevel;

    public bool GameOverState;
    public bool gameOverWindowDelay;

    protected float windowDelayTimer;

    private void Start()
    {

        TimeLevel = PlayerPrefs.GetInt("timeLevel", 0);

        // Round length in seconds is 45 plus 15 per time upgrade, so level 2 gives 75.
        batteryLife += 15 * TimeLevel;
        currentBatteryLife = batteryLife;

        CrowdLevel = PlayerPrefs.GetInt("crowdLevel", 0);
        ChaosLevel = PlayerPrefs.GetInt("chaosLevel", 0);
        MultiplierLevel = PlayerPrefs.GetInt("multiplierLevel", 0);

        TotalScore = PlayerPrefs.GetInt("TotalIncome", 1000);
        gameOverTotalScore = TotalScore;
    }

    // Update is called once per frame
    void Update()
    {
        if (!GameOverState)
        {
            currentBatteryLife -= Time.deltaTime;
            batteryBar.transform.localScale = new Vector3(currentBatteryLife / batteryLife, 1.0f, 1.0f);

            if(displayScore < score)
            {
                displayScore += Time.deltaTime * 50.0f;
                if(displayScore > score)
                {
                    displayScore = score;
                }
            }

            // The multiplier pool drains 5 * currentMultiplier per second, so higher multipliers
            // need a faster stream of hits to hold.
            multiplierAccum -= Time.deltaTime * 5.0f * currentMultiplier;

            scoreText.text = Mathf.Round(displayScore).ToString();
            multiplierText.text = "x" + currentMultiplier.ToString();

            int minMultiplier = 0;
            if (currentMultiplier > 1)
            {
                // Integer math runs left to right as ((m / 2) * m) / 2, giving the pool floor for
                // the current multiplier: 100 at x2, 400 at x4 and 1600 at x8.
                minMultiplier = 100 * (currentMultiplier / 2 * currentMultiplier / 2);
            }
            multiplierBar.transform.localScale = new Vector3(1.0f, (multiplierAccum - minMultiplier) / ((100 * (currentMultiplier * currentMultiplier)) - minMultiplier), 1.0f);

            // Doubling needs the pool to exceed the floor by 100 * m^2, so x1 becomes x2 at 100
            // and x2 becomes x4 at 500. Falling below the floor halves the multiplier; for
            // example, x2 drops back to x1 under 100.
            if ((multiplierAccum - minMultiplier) >= 100 * (currentMultiplier * currentMultiplier))
            {
                currentMultiplier *= 2;
            }

            if (multiplierAccum < 0.0f)
            {
                multiplierAccum = 0.0f;
            }

            if ((multiplierAccum - minMultiplier) < 0.0f)
            {
                currentMultiplier /= 2;
            }

            if (currentBatteryLife <= 0.0f)
            {
                currentBatteryLife = 0.0f;
                GameOver();
            }

        }
        if(GameOverState)
        {
            if(gameOverWindowDelay == false)
            {
                // The tally waits one second after game over before it starts.
                windowDelayTimer += Time.deltaTime;
                if(windowDelayTimer >= 1.0f)
                {
                    gameOverWindowDelay = true;
                }
            }
            else
            {
                if(gameOverTotalScore < TotalScore)
                {
                    // Moves the round score into the total at max(gap, 100) per second, so the
                    // count slows as it closes and then snaps. Any key skips straight to the end.
                    float speed = Time.deltaTime * Mathf.Max(TotalScore - gameOverTotalScore, 100);
                    gameOverTotalScore += speed;
                    gameOverCurrentScore -= speed;
                }
                else
                {
                    gameOverTotalScore = TotalScore;
                    gameOverCurrentScore = 0.0f;
                }

                if(Input.anyKey)
                {
                    gameOverWindowDelay = true;
                    gameOverTotalScore = TotalScore;
                    gameOverCurrentScore = 0.0f;
                }
            }

            finalScoreText.text = ((int)gameOverCurrentScore).ToString();
            totalScoreText.text = ((int)gameOverTotalScore).ToString();
        }
    }

    public void Score(int amount)
    {
        // Score uses the multiplier, but the pool counts raw item value; for example, a 5-point
        // item at x4 adds 20 to score and 5 to the pool.
        score += amount * currentMultiplier;
        multiplierAccum += amount;
    }

    public void GameOver()
    {
        //update total score & store.
        TotalScore += score;
        PlayerPrefs.SetInt("TotalIncome", TotalScore);

        GameOverState = true;

        finalScoreText.text = gameOverCurrentScore.ToString();
        totalScoreText.text = ((int)gameOverTotalScore).ToString();
        GameOverWindow.SetActive(true);

        // The tally in Update counts down from this value while raising gameOverTotalScore from
        // the old total.
        gameOverCurrentScore = score;
    }

    public void ShopScreen()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }
}
