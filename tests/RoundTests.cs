/*
 * Plays the round scene, scene 2, through Host's typed lines and checks driving, scoring, the
 * multiplier, the specials, crowd and chaos items, the battery and game over by the printed
 * screen, fields and saved prefs. Each test opens the scene with its own prefs through Game.Open,
 * which also runs one frame. The helpers look objects up by name on every use, so they reach the
 * scene that is loaded at that moment.
 */
using UnityEngine;
using Xunit;

public class RoundTests : Game
{
    static PibbotPhysics Pibbot => GameObject.Find("Pibbot").GetComponent<PibbotPhysics>();
    static SystemController System => GameObject.Find("System").GetComponent<SystemController>();
    static Vector3 At(string item) => GameObject.Find(item).transform.position;

    [Fact]
    public void UpDrivesUpToTheSpeedCapDownBrakesAndLeftTurns()
    {
        Open(2, "speedLevel=1 powerLevel=2");
        // Power level 2 gives a mass of 3; after 1.2 s of up the z speed must lie between 15 and
        // 15.8.
        Assert.Equal(3, Pibbot.rigidBody.mass);
        Host.Play("up 60");
        Assert.InRange(Pibbot.rigidBody.velocity.z, 15, 15.8f);
        Assert.True(At("Pibbot").z > 10);
        Host.Play("down 20");
        Assert.InRange(Pibbot.rigidBody.velocity.z, 5, 6);
        Host.Play("left 90");
        // 90 frames of left turn Pibbot a quarter turn, so forward points along -x.
        Assert.Equal(-1, Pibbot.transform.forward.x, 2);
    }

    [Fact]
    public void OffTheGroundUpDoesNothing()
    {
        Open(2);
        // The stub physics has no gravity, so Pibbot stays at y 5 and is never grounded.
        Pibbot.transform.position = new Vector3(0, 5, 0);
        Host.Play("wait");
        Host.Play("up 10");
        Assert.False(Pibbot.grounded);
        Assert.Equal(0, Pibbot.rigidBody.velocity.magnitude);
    }

    [Fact]
    public void BumpingItemsScoresEachOnceAndTheMultiplierDoublesThenFalls()
    {
        Open(2);
        string screen = Host.Play("up 60");
        // Driving ahead hits the items at z 3, 5 and 7; ahead7 is left in place, grey and scored.
        Assert.Contains("item ahead7 at (0.00, 0.50, 7.00) size 1 grey SCORED\n", screen);
        Assert.Equal("0Point", GameObject.Find("ahead7").tag);
        Assert.Contains("multiplier: x2\n", screen);
        // 200 frames later the score reads 150, three items at 50, with the multiplier still x2.
        Assert.Contains("score: 150\nmultiplier: x2\n", Host.Play("wait 200"));
        GameObject.Find("ahead7").GetComponent<WorldItem>().ScoreItem();
        Assert.Equal(150, System.score);
        Assert.Contains("multiplier: x1\n", Host.Play("wait 250"));
    }

    [Fact]
    public void SkinnedItemTakesTheInactiveMaterial()
    {
        Open(2);
        GameObject.Find("skinned").GetComponent<WorldItem>().ScoreItem();
        Assert.Contains("item skinned at (0.00, 0.50, -3.00) size 1 grey SCORED\n", Host.Screen());
    }

    [Fact]
    public void MultiplierDoublesAtEachStepMultipliesThePointsAndHalvesWhenPointsStop()
    {
        Open(2);
        System.Score(100);
        Assert.Contains("multiplier: x1\n", Host.Play("wait 2"));
        System.Score(1);
        Assert.Contains("multiplier: x2\n", Host.Play("wait 2"));
        // These 401 points arrive while x2 is in force and count double, giving 100 + 1 + 802, and
        // raise the multiplier to x4.
        System.Score(401);
        Assert.Contains("multiplier: x4\n", Host.Play("wait 2"));
        Assert.Contains("multiplier: x4\n", Host.Play("wait 250"));
        // x4 holds through 250 frames without points, then halves within 5 more.
        Assert.Contains("multiplier: x2\n", Host.Play("wait 5"));
        Assert.Equal(100 + 1 + 401 * 2, System.score);
    }

    [Theory]
    [InlineData("speedLevel=1 dashLevel=1", 24)]
    [InlineData("speedLevel=1", 0)]
    public void DownAndSpaceChargesADashThatBurstsForwardAndScoresAhead(string prefs, float speed)
    {
        Open(2, prefs);
        // Space is pressed while down is held; the wait line lets go of down, which is when the
        // dash should fire.
        Host.Play("down+space");
        Host.Play("wait 10");
        Assert.Equal(speed, Pibbot.rigidBody.velocity.z, 2);
        Assert.Equal(speed == 0, GameObject.Find("ahead5").GetComponent<WorldItem>().scoreable);
    }

    [Fact]
    public void DashChargeIsCappedAndDecaysToItsFloor()
    {
        Open(2, "dashLevel=2");
        // The down lines between let go of space, so each down+space line is a new press; the
        // charge hits its cap of 100 and reads 99.9 one frame later, then falls to a floor of 20.
        Host.Play("down+space");
        Host.Play("down");
        Host.Play("down+space");
        Host.Play("down");
        Host.Play("down+space");
        Assert.Equal(100 - 0.1f, Pibbot.dashCharge, 3);
        Host.Play("down 1000");
        Assert.Equal(20, Pibbot.dashCharge);
    }

    [Theory]
    [InlineData("shockwaveLevel=1", 3.16f)]
    [InlineData("", 3)]
    public void TappingSpacePushesItemsAwayAndUp(string prefs, float x)
    {
        Open(2, prefs);
        Host.Play("space");
        Host.Play("wait 2");
        // beside starts at x 3; with shockwave level 1 it is pushed out to 3.16 and lifted, and
        // without it stays put.
        Assert.Equal(x, At("beside").x, 2);
        Assert.Equal(x > 3, At("beside").y > 0.5f);
    }

    [Theory]
    [InlineData("inhaleLevel=1", true)]
    [InlineData("shockwaveLevel=1", false)]
    public void HoldingSpacePullsItemsInAndHoldsPibbotThenLetsGoWithoutAShockwave(string prefs, bool pulls)
    {
        Open(2, prefs);
        Host.Play("up 5");
        Host.Play("space 60");
        Assert.Equal(pulls, At("beside").x < 3);
        Assert.Equal(pulls, Pibbot.rigidBody.velocity.z == 0);
        Host.Play("wait");
        Assert.Equal(3, At("beside").x, 0.2f);
    }

    [Fact]
    public void CrowdItemShowsAtCrowdLevelAndChaosGrowsItems()
    {
        Assert.DoesNotContain("item crowd", Open(2));
        Assert.Contains("item chaos at (-4.00, 0.50, 6.00) size 1 bright\n", Host.Screen());
        string screen = Open(2, "crowdLevel=1 chaosLevel=1");
        Assert.Contains("item crowd", screen);
        Assert.Contains("item chaos at (-4.00, 0.50, 6.00) size 2 bright slippery\n", screen);
        Collider[] colliders = GameObject.Find("chaos").GetComponents<Collider>();
        Assert.False(colliders[0].enabled);
        Assert.True(colliders[1].enabled);
    }

    [Fact]
    public void BatteryLastsFifteenSecondsMoreForEachTimeLevel()
    {
        Open(2, "timeLevel=1");
        // With Open's frame, 1500 frames (30 s) leave the battery bar at half, and the shop button
        // appears after frame 2999 but by 3001, so time level 1 gives 60 s.
        Assert.Contains("batteryBar (0.50, 1.00, 1.00)\n", Host.Play("wait 1499"));
        Assert.DoesNotContain("[shop]", Host.Play("wait 1499"));
        Assert.Contains("[shop]", Host.Play("wait 2"));
    }

    [Fact]
    public void GameOverStopsPibbotSavesTheTotalAndCountsItUpForTheShop()
    {
        Open(2);
        Host.Play("up 40");
        // 1 + 40 + 2210 frames run past the default battery; the round's 150 is saved onto the
        // starting 1000 at once, while the screen counts it up.
        string screen = Host.Play("wait 2210");
        Assert.Contains("roundScore: 150\ntotalScore: 1000\n[shop]\n", screen);
        Assert.Equal(1150, Saved("TotalIncome"));
        Host.Play("down 10");
        Assert.Equal(10.4f, Pibbot.rigidBody.velocity.z, 2);
        Assert.Contains("roundScore: 120\ntotalScore: 1029\n", Host.Play("wait 50"));
        // Space skips the count-up straight to 0 and 1150.
        Assert.Contains("roundScore: 0\ntotalScore: 1150\n", Host.Play("space"));
        Assert.Contains("== scene 1\npoints: 1150\n", Host.Play("shop"));
    }
}
