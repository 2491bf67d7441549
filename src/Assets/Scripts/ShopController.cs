/*
 * Runs the upgrade shop between rounds. It loads every upgrade level and the spendable total from
 * PlayerPrefs, spends and saves them when a purchase method is called, and starts the game scene.
 * Each frame it copies the levels into the ShopButton objects so their tooltips price the next
 * level, animates the points counter toward the real total, and sets which buttons can be pressed.
 * Three base upgrades cost 1000 * (level + 1)^2 and go to level 3. Six others cost 4000 * (level +
 * 1)^2, go to level 2, and unlock once their base upgrade reaches level 1.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShopController : MonoBehaviour
{
    public TMP_Text points;
    public TMP_Text toolTipTitle;
    public TMP_Text toolTipText;

    /// <summary>
    /// Spendable points, shared under the PlayerPrefs key TotalIncome with SystemController, which
    /// adds each round's score; a fresh save starts with 1000.
    /// </summary>
    public int TotalIncome;
    /// <summary>
    /// Displayed value that falls toward TotalIncome after a purchase instead of jumping.
    /// </summary>
    public float showIncome;

    public int powerLevel;
    public int speedLevel;
    public int crowdLevel;
    public int dashLevel;
    public int shockwaveLevel;
    public int inhaleLevel;
    public int chaosLevel;
    public int multiplierLevel;
    public int timeLevel;

    public ShopButton speedButton;
    public ShopButton powerButton;
    public ShopButton crowdButton;
    public ShopButton dashButton;
    public ShopButton shockwaveButton;
    public ShopButton inhaleButton;

    public ShopButton multiplierButton;
    public ShopButton chaosButton;
    public ShopButton timeButton;


    // Start is called before the first frame update
    void Start()
    {
        powerLevel = PlayerPrefs.GetInt("powerLevel", 0);
        speedLevel = PlayerPrefs.GetInt("speedLevel", 0);
        crowdLevel = PlayerPrefs.GetInt("crowdLevel", 0);
        dashLevel = PlayerPrefs.GetInt("dashLevel", 0);
        shockwaveLevel = PlayerPrefs.GetInt("shockwaveLevel", 0);
        inhaleLevel = PlayerPrefs.GetInt("inhaleLevel", 0);
        chaosLevel = PlayerPrefs.GetInt("chaosLevel", 0);
        multiplierLevel = PlayerPrefs.GetInt("multiplierLevel", 0);
        timeLevel = PlayerPrefs.GetInt("timeLevel", 0);

        TotalIncome = PlayerPrefs.GetInt("TotalIncome", 1000);
        showIncome = TotalIncome;

        // Each button needs this back-reference before its MouseOver can report to the tooltip.
        speedButton.system = this;
        powerButton.system = this;
        crowdButton.system = this;
        dashButton.system = this;
        shockwaveButton.system = this;
        inhaleButton.system = this;
        multiplierButton.system = this;
        chaosButton.system = this;
        timeButton.system = this;

        speedButton.level = speedLevel;
        powerButton.level = powerLevel;
        crowdButton.level = crowdLevel;
        dashButton.level = dashLevel;
        shockwaveButton.level = shockwaveLevel;
        inhaleButton.level = inhaleLevel;
        multiplierButton.level = multiplierLevel;
        chaosButton.level = chaosLevel;
        timeButton.level = timeLevel;
    }

    // Update is called once per frame
    void Update()
    {
        // Copied every frame so that a button's price text follows any purchase made since Start.
        speedButton.level = speedLevel;
        powerButton.level = powerLevel;
        crowdButton.level = crowdLevel;
        dashButton.level = dashLevel;
        shockwaveButton.level = shockwaveLevel;
        inhaleButton.level = inhaleLevel;
        multiplierButton.level = multiplierLevel;
        chaosButton.level = chaosLevel;
        timeButton.level = timeLevel;

        points.text = ((int)showIncome).ToString();
        if (showIncome > TotalIncome)
        {
            // The rate is the larger of 1000 and the remaining gap per second. Large gaps
            // therefore shrink in proportion to their size, and the last 1000 go at a steady 1000
            // per second. The else branch snaps the value onto the total after any overshoot or
            // rise.
            showIncome -= (Time.deltaTime * Mathf.Max(1000.0f, showIncome - TotalIncome));
        }
        else
        {
            showIncome = TotalIncome;
        }

        if (speedLevel >= 3)
        {
            // Base upgrades stop at level 3.
            speedButton.button.interactable = false;
        }

        if (powerLevel >= 3)
        {
            powerButton.button.interactable = false;
        }

        if (crowdLevel >= 3)
        {
            crowdButton.button.interactable = false;
        }

        // Second-tier upgrades stop at level 2 and need their base upgrade at level 1 or higher.
        // Shockwave and chaos need power, inhale and multiplier need crowd, and dash and time need
        // speed.
        if (shockwaveLevel >= 2 || powerLevel < 1)
        {
            shockwaveButton.button.interactable = false;
        }
        else
        {
            shockwaveButton.button.interactable = true;
        }

        if (inhaleLevel >= 2 || crowdLevel < 1)
        {
            inhaleButton.button.interactable = false;
        }
        else
        {
            inhaleButton.button.interactable = true;
        }

        if (dashLevel >= 2 || speedLevel < 1)
        {
            dashButton.button.interactable = false;
        }
        else
        {
            dashButton.button.interactable = true;
        }

        if (chaosLevel >= 2 || powerLevel < 1)
        {
            chaosButton.button.interactable = false;
        }
        else
        {
            chaosButton.button.interactable = true;
        }


        if (multiplierLevel >= 2 || crowdLevel < 1)
        {
            multiplierButton.button.interactable = false;
        }
        else
        {
            multiplierButton.button.interactable = true;
        }

        if (timeLevel >= 2 || speedLevel < 1)
        {
            timeButton.button.interactable = false;
        }
        else
        {
            timeButton.button.interactable = true;
        }

        // Adds to green and blue each frame, so the red set by lackFunds on a failed purchase
        // fades back toward white over about one second.
        points.color += new Color(0.0f, Time.deltaTime, Time.deltaTime);
    }

    public void updateMouseover(string title, string text)
    {
        toolTipTitle.text = title;
        toolTipText.text = text;
    }

    public void lackFunds()
    {
        points.color = new Color(1.0f, 0.0f, 0.0f);
    }

    public void StartGame()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(2);
    }

    /// <summary>
    /// All nine purchase methods follow this pattern. The check prices the next level as the base
    /// times (level + 1)^2, and the deduction after incrementing uses the new level squared, which
    /// is the same amount; for example, speed 1 to 2 needs and costs 4000. Level and total are
    /// saved at once, and a shortfall spends nothing.
    /// </summary>
    public void levelSpeed()
    {
        // Level caps are enforced only through button interactivity in Update, not in these
        // methods.
        if(TotalIncome < 1000.0f * Mathf.Pow(speedLevel + 1, 2))
        {
            lackFunds();
            return;
        }

        speedLevel += 1;
        TotalIncome -= 1000 * (int)Mathf.Pow(speedLevel, 2);

        PlayerPrefs.SetInt("speedLevel", speedLevel);
        PlayerPrefs.SetInt("TotalIncome", TotalIncome); //Update total
    }

    public void levelPower()
    {
        if (TotalIncome < 1000.0f * Mathf.Pow(powerLevel + 1, 2))
        {
            lackFunds();
            return;
        }

        powerLevel += 1;
        TotalIncome -= 1000 * (int)Mathf.Pow(powerLevel, 2);

        PlayerPrefs.SetInt("powerLevel", powerLevel);
        PlayerPrefs.SetInt("TotalIncome", TotalIncome); //Update total
    }

    public void levelCrowd()
    {
        if (TotalIncome < 1000.0f * Mathf.Pow(crowdLevel + 1, 2))
        {
            lackFunds();
            return;
        }

        crowdLevel += 1;
        TotalIncome -= 1000 * (int)Mathf.Pow(crowdLevel, 2);

        PlayerPrefs.SetInt("crowdLevel", crowdLevel);
        PlayerPrefs.SetInt("TotalIncome", TotalIncome); //Update total
    }

    public void levelDash()
    {
        // The second tier uses a base of 4000, so dash 0 to 1 costs 4000 and 1 to 2 costs 16000.
        if (TotalIncome < 4000.0f * Mathf.Pow(dashLevel + 1, 2))
        {
            lackFunds();
            return;
        }

        dashLevel += 1;
        TotalIncome -= 4000 * (int)Mathf.Pow(dashLevel, 2);

        PlayerPrefs.SetInt("dashLevel", dashLevel);
        PlayerPrefs.SetInt("TotalIncome", TotalIncome); //Update total
    }

    public void levelShockwave()
    {
        if (TotalIncome < 4000.0f * Mathf.Pow(shockwaveLevel + 1, 2))
        {
            lackFunds();
            return;
        }

        shockwaveLevel += 1;
        TotalIncome -= 4000 * (int)Mathf.Pow(shockwaveLevel, 2);

        PlayerPrefs.SetInt("shockwaveLevel", shockwaveLevel);
        PlayerPrefs.SetInt("TotalIncome", TotalIncome); //Update total
    }

    public void levelInhale()
    {
        if (TotalIncome < 4000.0f * Mathf.Pow(inhaleLevel + 1, 2))
        {
            lackFunds();
            return;
        }

        inhaleLevel += 1;
        TotalIncome -= 4000 * (int)Mathf.Pow(inhaleLevel, 2);

        PlayerPrefs.SetInt("inhaleLevel", inhaleLevel);
        PlayerPrefs.SetInt("TotalIncome", TotalIncome); //Update total
    }

    public void levelChaos()
    {
        if (TotalIncome < 4000.0f * Mathf.Pow(chaosLevel + 1, 2))
        {
            lackFunds();
            return;
        }

        chaosLevel += 1;
        TotalIncome -= 4000 * (int)Mathf.Pow(chaosLevel, 2);

        PlayerPrefs.SetInt("chaosLevel", chaosLevel);
        PlayerPrefs.SetInt("TotalIncome", TotalIncome); //Update total
    }

    public void levelMultiplier()
    {
        if (TotalIncome < 4000.0f * Mathf.Pow(multiplierLevel + 1, 2))
        {
            lackFunds();
            return;
        }

        multiplierLevel += 1;
        TotalIncome -= 4000 * (int)Mathf.Pow(multiplierLevel, 2);

        PlayerPrefs.SetInt("multiplierLevel", multiplierLevel);
        PlayerPrefs.SetInt("TotalIncome", TotalIncome); //Update total
    }

    public void levelTime()
    {
        if (TotalIncome < 4000.0f * Mathf.Pow(timeLevel + 1, 2))
        {
            lackFunds();
            return;
        }

        timeLevel += 1;
        TotalIncome -= 4000 * (int)Mathf.Pow(timeLevel, 2);

        PlayerPrefs.SetInt("timeLevel", timeLevel);
        PlayerPrefs.SetInt("TotalIncome", TotalIncome); //Update total
    }
}
