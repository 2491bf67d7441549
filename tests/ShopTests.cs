/*
 * Game points PlayerPrefs at a file in the temp folder and deletes it; xUnit builds a new instance
 * for every test, so each test starts with no saved prefs. Open saves the given key=value pairs,
 * loads a scene and returns its first screen; Saved gives -1 for a missing key. Tests run one at a
 * time because Host, the object list, input and the prefs path are static.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through the example's scenes, typed lines and frames, on a prefs file of its own
public class Game
{
    public Game()
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "pibbot-test-prefs.txt");
        PlayerPrefs.DeleteAll();
    }

    protected static string Open(int scene, string prefs = "")
    {
        foreach (string pref in prefs.Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
        {
            PlayerPrefs.SetInt(pref.Split('=')[0], int.Parse(pref.Split('=')[1]));
        }
        Host.Load(scene);
        return Host.Screen();
    }

    protected static int Saved(string key) => PlayerPrefs.GetInt(key, -1);
}

public class ShopTests : Game
{
    [Fact]
    public void TitleClearWipesTheSaveAndStartOpensTheShop()
    {
        Open(0, "TotalIncome=5000 speedLevel=2");
        Host.Play("clear");
        Assert.Equal(-1, Saved("TotalIncome"));
        Assert.Equal(-1, Saved("speedLevel"));
        // With no saved total the shop opens with 1000 points.
        Assert.Contains("== scene 1\npoints: 1000\n", Host.Play("start"));
    }

    [Fact]
    public void ShopOpensWithTheSavedPoints()
    {
        Assert.Contains("points: 2500\n", Open(1, "TotalIncome=2500"));
    }

    /// <summary>
    /// With no levels only the first three are open; with those three at level 1 all are open; at
    /// the caps, 3 for the first three and 2 for the rest, all are locked. Lines follow the order
    /// in which Host.Shop makes the buttons.
    /// </summary>
    [Theory]
    [InlineData("", "[speed]\n[power]\n[crowd]\n[dash] locked\n[shockwave] locked\n[inhale] locked\n[multiplier] locked\n[chaos] locked\n[time] locked\n")]
    [InlineData("speedLevel=1 powerLevel=1 crowdLevel=1", "[speed]\n[power]\n[crowd]\n[dash]\n[shockwave]\n[inhale]\n[multiplier]\n[chaos]\n[time]\n")]
    [InlineData("speedLevel=3 powerLevel=3 crowdLevel=3 dashLevel=2 shockwaveLevel=2 inhaleLevel=2 multiplierLevel=2 chaosLevel=2 timeLevel=2",
        "[speed] locked\n[power] locked\n[crowd] locked\n[dash] locked\n[shockwave] locked\n[inhale] locked\n[multiplier] locked\n[chaos] locked\n[time] locked\n")]
    public void ButtonsLockAtTheirCapsAndWithoutTheirPrerequisite(string prefs, string buttons)
    {
        Assert.Contains(buttons, Open(1, prefs));
    }

    [Fact]
    public void HoverShowsTheItemItsLockAndTheNextPrice()
    {
        Open(1, "speedLevel=1");
        string screen = Host.Play("hover speed");
        Assert.Contains("toolTipTitle: Speed\ntoolTipText: Pibbot drives faster.", screen);
        // Speed at level 1 costs 1000 × 2² = 4000 next.
        Assert.Contains("<b>4000 points</b>", screen);
        Assert.Contains("toolTipTitle: Shockwave\ntoolTipText: <b><color=#9999ff>[LOCKED]</color></b>\n", Host.Play("hover shockwave"));
    }

    [Fact]
    public void BuyingSavesTheLevelUnlocksWhatNeedsItAndCountsThePointsDown()
    {
        Open(1);
        // The 1000 leaves the save at once, while the shown points count down, 500 after 25 more
        // frames and 0 after 50.
        Assert.Contains("[dash]\n", Host.Play("speed"));
        Assert.Equal(1, Saved("speedLevel"));
        Assert.Equal(0, Saved("TotalIncome"));
        Assert.Contains("points: 500\n", Host.Play("wait 25"));
        Assert.Contains("points: 0\n", Host.Play("wait 25"));
    }

    [Fact]
    public void WithoutEnoughPointsNothingIsBoughtAndThePointsTurnRedThenFade()
    {
        Open(1, "TotalIncome=999");
        // 999 is short of 1000; the points turn red, which Screen prints because green is below 1,
        // and are white again within 55 frames.
        Assert.Contains("points: 999 (colour 1.00 0.02 0.02)\n", Host.Play("power"));
        Assert.Equal(-1, Saved("powerLevel"));
        Assert.Equal(999, Saved("TotalIncome"));
        Assert.Contains("points: 999\n", Host.Play("wait 55"));
    }

    [Fact]
    public void PriceGrowsWithTheSquareOfTheLevelUpToTheCap()
    {
        // Prices run 1000, 4000, 9000: 15000 − 5000 = 10000, then 1000 left; the fourth click, at
        // the cap of 3, buys nothing.
        Open(1, "TotalIncome=15000");
        Host.Play("speed");
        Host.Play("speed");
        Assert.Equal(10000, Saved("TotalIncome"));
        Host.Play("speed");
        Assert.Equal(1000, Saved("TotalIncome"));
        Host.Play("speed");
        Assert.Equal(3, Saved("speedLevel"));
        Assert.Contains("[speed] locked\n", Host.Screen());
    }

    [Fact]
    public void PlayStartsTheRound()
    {
        Open(1);
        // score is the round's first printed line, as Round makes it right after System, which
        // prints none.
        Assert.Contains("== scene 2\nscore: 0\n", Host.Play("play"));
    }
}
