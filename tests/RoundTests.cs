/*
 * Runs whole game rounds through the Harness and checks what the player sees and what the game
 * holds, from movement, eating, ghost mode, boost, bombs and portals to the scoreboard, death
 * screen, pause, connection loss and the frame label. Each test starts from Round, which starts
 * the harness, seeds Unity's random generator with 5, sets the mode, starts a round and hands over
 * to Play to clear the board. Tests then bring back only what they need with Ai and Put. They
 * advance time with Harness.Run scripts such as "wait", "drag", "click" and "show", and read state
 * from the shared GameManager and FarmManager instances.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests
{
    /// <summary>
    /// Both shortcuts are read afresh on each access rather than cached, so a test that calls Round
    /// twice always reaches the current instances.
    /// </summary>
    static GameManager Game => GameManager.instance;

    static FarmManager Farm => FarmManager.instance;

    /// <summary>
    /// A seeded round from the start in the mode, then Play.
    /// </summary>
    static PlayerController Round(GameManager.GameMode mode = GameManager.GameMode.FFA, string wait = "wait 1.5")
    {
        Harness.Start();
        // Seeding before the round starts makes everything the round draws from UnityEngine.Random
        // repeat from run to run, which the fixed distance and mass ranges below rely on.
        UnityEngine.Random.InitState(5);
        Game.currentGameMode = mode;
        Harness.StartRound();
        return Play(wait);
    }

    /// <summary>
    /// Isolates the running round: the AIs are switched off (they would eat the player or change the
    /// board; tests switch on the ones they need), so are the portals, ghost bonuses and mega foods,
    /// and the player stands at the centre. The default wait outlasts the spawn shield.
    /// </summary>
    static PlayerController Play(string wait = "wait 1.5")
    {
        // Skip(1) treats index 0 as the player, matching Harness.Player, and every later entry as
        // an AI.
        foreach (PlayerController ai in Game.playerList.Skip(1))
        {
            // Respawned as the game does, so that none is dead or a ghost.
            ai.gameObject.SendMessage("AiSpawnAgain", null);
            // Cancelling the pending respawn keeps a scheduled AiSpawnAgain from switching the AI
            // back on after the next line turns it off.
            ai.CancelInvoke("AiSpawnAgain");
            ai.gameObject.SetActive(false);
        }
        // Plain foods stay on, so the player can still pick up a pellet during a wait, which is
        // why several mass checks below allow one extra.
        Farm.portals.Concat(Farm.ghostBonuses).Concat(Farm.megaFoods).ToList().ForEach(thing => thing.SetActive(false));
        Harness.Player.transform.position = Vector3.zero;
        Harness.Run(wait);
        return Harness.Player;
    }

    /// <summary>
    /// Brings an AI back with a chosen mass at a chosen spot and zeroes its velocity, so it stays
    /// where put until the next wait. It returns the same controller, so a test can call it again
    /// on an AI that is already out to change its mass in place.
    /// </summary>
    static PlayerController Ai(PlayerController ai, int mass, Vector3 at)
    {
        ai.gameObject.SetActive(true);
        ai.currentMass = mass;
        ai.transform.position = at;
        ai.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        return ai;
    }

    /// <summary>
    /// Moves a food, bonus or portal onto the player and turns it on, so the next wait lets the two
    /// touch.
    /// </summary>
    static void Put(GameObject thing, PlayerController p)
    {
        thing.transform.position = p.transform.position;
        thing.SetActive(true);
    }

    /// <summary>
    /// Rows that Harness.Find does not find are dropped, so the array is only as long as the rows
    /// shown: two in Teams and four in Tag, as the asserts below expect.
    /// </summary>
    static string[] Board() => Enumerable.Range(1, 5).Select(i => Harness.Find("scoreBoardRow" + i)).Where(row => row != null)
            .Select(row => row.GetComponent<UnityEngine.UI.Text>().text).ToArray();

    [Fact]
    public void DragMovesAndTurnsThePlayerReleaseStopsAndTheCameraFollowsAndZooms()
    {
        PlayerController p = Round();
        // A drag of (0, 100) reads as straight up: after a second the player is over 10 units up
        // and faces about 90 degrees, and (-100, 0) then turns it to about 180.
        Harness.Run("drag 0 100", "wait 1");
        Assert.True(p.transform.position.y > 10f);
        Assert.InRange(p.characterTransform.localEulerAngles.z, 85f, 95f);
        float x = p.transform.position.x;
        Harness.Run("drag -100 0", "wait 1");
        Assert.True(p.transform.position.x < x - 10f);
        Assert.InRange(p.characterTransform.localEulerAngles.z, 175f, 185f);
        // Two seconds after release the player has come to rest, so one more second moves it under
        // 1 unit.
        Harness.Run("release", "wait 2");
        Vector3 stopped = p.transform.position;
        Harness.Run("wait 1");
        Assert.True(Vector2.Distance(stopped, p.transform.position) < 1f);
        Assert.True(Vector2.Distance(Game.mainCamera.transform.position, p.transform.position) < 1f);
        float size = Game.mainCamera.orthographicSize;
        // A sudden gain of 990 makes the camera widen by more than 2 in orthographic size within 3
        // s.
        p.EatFood(990);
        Harness.Run("wait 3");
        Assert.True(Game.mainCamera.orthographicSize > size + 2f);
    }

    [Fact]
    public void FoodMegaFoodAndGhostBonusesAreEatenAndComeBack()
    {
        PlayerController p = Round();
        // The first active food is taken, since an eaten food can still be switched off.
        GameObject food = Farm.foods.First(f => f.activeSelf), mega = Farm.megaFoods[0], bonus = Farm.ghostBonuses[0];
        int mass = p.currentMass;
        Put(food, p);
        Harness.Run("wait 0.1");
        Assert.Equal(mass + 1, p.currentMass);
        Assert.False(food.activeSelf);
        Harness.Run("wait 4");
        Assert.True(food.activeSelf);
        // The food returns more than 1 unit from where it was eaten, so it is placed anew rather
        // than just switched back on where the player stands.
        Assert.True(Vector2.Distance(food.transform.position, p.transform.position) > 1f);
        mass = p.currentMass;
        Put(mega, p);
        Harness.Run("wait 0.1");
        // 250, and a pellet or two as the player grows.
        Assert.InRange(p.currentMass - mass, 250, 252);
        Put(bonus, p);
        Harness.Run("wait 0.1");
        Assert.False(mega.activeSelf || bonus.activeSelf);
        // Mega foods come back on a 20-39 s timer, ghost bonuses on a 10-19 s one.
        Harness.Run("wait 40");
        Assert.True(mega.activeSelf && bonus.activeSelf);
        Assert.True(Vector2.Distance(bonus.transform.position, p.transform.position) > 20f);
    }

    [Fact]
    public void GhostBonusMakesAGhostThatBlinksAndEndsAndOnlyAnEnemyBombSlowsIt()
    {
        PlayerController p = Round();
        // The player's own bomb is dropped here before it moves 20 units away, so taking the bonus
        // does not touch the bomb.
        Harness.Run("click bombButton");
        Vector3 ownBomb = p.transform.position;
        p.transform.position += new Vector3(20f, 0f);
        Put(Farm.ghostBonuses[0], p);
        Harness.Run("wait 0.1");
        Assert.Equal(PlayerController.CharacterType.Ghost, p.currentCharacterType);
        p.transform.position = ownBomb;
        Harness.Run("wait 0.1");
        Assert.False(p.isSlowMove);
        PlayerController enemy = Ai(Game.playerList[1], 100, new Vector3(0f, 50f));
        // The enemy throws at (0, 50); the ghost is then put on that spot and the enemy 50 units
        // further off, so only the bomb can slow the player.
        enemy.ThrowBomb();
        p.transform.position = enemy.transform.position;
        enemy.transform.position = new Vector3(0f, 100f);
        Harness.Run("wait 0.1");
        Assert.True(p.isSlowMove);
        Harness.Run("wait 3.5");
        Assert.False(p.isSlowMove);
        // Below minGhostTime, the last 3 s of ghostTime 10, the body blinks.
        Harness.Run("wait 4");
        Color[] colours = Enumerable.Range(0, 5).Select(_ => { Harness.Run("wait 0.06"); return p.playerBodyRenderer.color; }).ToArray();
        Assert.True(colours.Distinct().Count() > 1);
        Assert.Equal(PlayerController.CharacterType.Ghost, p.currentCharacterType);
        // Counting every wait since the bonus, 0.1 + 0.1 + 0.1 + 3.5 + 4 + 5 × 0.06 + 2.5 comes to
        // 10.6 s, past ghostTime 10, while the check above ran at 8.1 s.
        Harness.Run("wait 2.5");
        Assert.Equal(PlayerController.CharacterType.Circle, p.currentCharacterType);
    }

    [Fact]
    public void BoostPushesCostsAndWaitsAndTheBombIsThrownWhileCounted()
    {
        PlayerController p = Round();
        // Boost costs mass / 20 in integer division, so a mass of 210 would cost 10.
        p.EatFood(190);
        int mass = p.currentMass;
        Rigidbody2D rb = p.GetComponent<Rigidbody2D>();
        // The second click comes at once and is not charged, since the mass drops only by one
        // boost cost.
        Harness.Run("drag 100 0", "click boostButton", "release", "click boostButton");
        Assert.InRange(rb.velocity.x, 100f, 110f);
        Assert.Equal(mass - mass / 20, p.currentMass);
        // After 2.6 s the boost is ready again and charges again.
        Harness.Run("wait 2.6");
        mass = p.currentMass;
        Harness.Run("click boostButton");
        Assert.Equal(mass - mass / 20, p.currentMass);
        Vector3 at = p.transform.position;
        Harness.Run("click bombButton", "click bombButton");
        Assert.Equal("1", Harness.Text("bombCountText"));
        // Only the player's own bomb is picked out; one second later it still lies at the throw
        // point while the player has moved on.
        Bomb bomb = Game.bombsParent.GetComponentsInChildren<Bomb>().Single(b => b.player == p);
        Harness.Run("wait 1");
        Assert.True(bomb.transform.position == at && p.transform.position != at);
        Harness.Run("wait 2.5");
        Assert.False(bomb.gameObject.activeSelf);
        // Once it has gone off, the bomb is switched off and sits under the player's transform
        // again.
        Assert.Same(p.transform, bomb.transform.parent);
        // Both the label and the bombCount field are checked, so the display must follow the count
        // down to zero.
        Harness.Run("wait 1.6", "click bombButton", "wait 5.1", "click bombButton");
        Assert.Equal("0", Harness.Text("bombCountText"));
        Assert.Equal(0, p.bombCount);
    }

    [Fact]
    public void PortalShrinksTheBlobAndPushesItOutAtTwiceTheBoostForce()
    {
        PlayerController p = Round();
        float scale = p.characterTransform.localScale.x;
        Put(Farm.portals[0], p);
        Harness.Run("wait 0.15");
        // 0.15 s after touching the portal, the body renderer has shrunk below 0.7 of its scale of
        // 1.
        Assert.True(p.playerBodyRenderer.transform.localScale.x < 0.7f);
        // Twice boostSpeed 100, less the drag of up to three physics steps.
        Harness.Run("wait 0.1");
        Assert.InRange(p.GetComponent<Rigidbody2D>().velocity.magnitude, 175f, 201f);
        Harness.Run("wait 1");
        // A second later the body is back to scale 1 and the character to its scale from before
        // the portal.
        Assert.Equal(1f, p.playerBodyRenderer.transform.localScale.x, 0.01f);
        Assert.Equal(scale, p.characterTransform.localScale.x, 0.01f);
    }

    [Fact]
    public void BiggerBlobEatsTheSmallerByToleranceUnlessShieldedAndAGhostDrains()
    {
        // Only 0.1 s is waited, so the spawn shield is still on and the AI of 1000 set on the
        // player half a second later cannot eat it.
        PlayerController p = Round(wait: "wait 0.1");
        PlayerController[] ais = Game.playerList.Skip(1).ToArray();
        p.currentMass = 100;
        Ai(ais[0], 1000, Vector3.zero);
        // Far from the player, so that their sizes settle and they clear the food around them.
        PlayerController big = Ai(ais[1], 200, new Vector3(120f, 0f)), small = Ai(ais[2], 100, new Vector3(120f, 120f));
        PlayerController prey = Ai(ais[3], 1000, new Vector3(-120f, 0f));
        Harness.Run("wait 0.5");
        Assert.True(p.gameObject.activeSelf && ais[0].gameObject.activeSelf);
        // The big AI is moved off before the shield ends.
        ais[0].transform.position = new Vector3(0f, 150f);
        Harness.Run("wait 1");
        // 85 against the player's 100 is too close in mass to be eaten, while 75 is eaten, so the
        // tolerance lies between these ratios.
        PlayerController ai = Ai(ais[4], 85, Vector3.zero);
        Harness.Run("wait 0.1");
        Assert.True(p.gameObject.activeSelf && ai.gameObject.activeSelf);
        int mass = p.currentMass;
        Ai(ai, 75, Vector3.zero);
        string notification = Harness.Run("wait 0.1", "show notificationText");
        Assert.False(ai.gameObject.activeSelf);
        Assert.Contains("You ate " + ai.name, notification);
        // 55 % of 75, or of 76 after a pellet.
        Assert.InRange(p.currentMass - mass, 41, 42);
        Assert.Equal(3, p.bombCount);
        Assert.Equal(1, p.totalKill);
        mass = big.currentMass;
        int bombCount = big.bombCount;
        // Small at 100 meets big at 200 and is eaten; the gain of 65 or 66 leaves room for a
        // pellet big may take in the same wait.
        Ai(small, 100, big.transform.position);
        Harness.Run("wait 0.1");
        Assert.False(small.gameObject.activeSelf);
        Assert.InRange(big.currentMass - mass, 65, 66);
        Assert.Equal(bombCount + 1, big.bombCount);
        // As a ghost the player drains the AI of 1000 it touches instead of being eaten: 18 % of
        // 1000 is 180, so the AI should read 820 or 821.
        Put(Farm.ghostBonuses[0], p);
        Harness.Run("wait 0.1");
        mass = prey.currentMass;
        p.transform.position = prey.transform.position;
        Harness.Run("wait 0.05");
        // 18 % of the prey, which may eat a pellet at once.
        Assert.InRange(prey.currentMass, mass - (int)(mass * 0.18f), mass - (int)(mass * 0.18f) + 1);
        Assert.True(p.gameObject.activeSelf);
    }

    [Fact]
    public void TeammatesDoNotEatEachOtherAndInTagTheVictimRespawnsInTheKillersColour()
    {
        // In Teams mode a teammate and a foe of mass 10 are both put on the player of 100; only
        // the foe is eaten.
        PlayerController p = Round(GameManager.GameMode.Teams);
        p.currentMass = 100;
        PlayerController mate = Ai(Game.playerList.Last(ai => ai.currentTeamModeColor == p.currentTeamModeColor), 10, Vector3.zero);
        PlayerController foe = Ai(Game.playerList.Last(ai => ai.currentTeamModeColor != p.currentTeamModeColor), 10, Vector3.zero);
        Harness.Run("wait 0.1");
        Assert.True(mate.gameObject.activeSelf);
        Assert.False(foe.gameObject.activeSelf);
        // Round restarts the harness in Tag mode, and p now refers to the new player.
        p = Round(GameManager.GameMode.Tag);
        p.currentMass = 100;
        PlayerController victim = Ai(Game.playerList.Last(ai => ai.currentTagModeColor != p.currentTagModeColor), 10, Vector3.zero);
        Harness.Run("wait 0.1");
        Assert.False(victim.gameObject.activeSelf);
        // Within 8 s the victim is back, wearing the killer's tag colour and body colour.
        Harness.Run("wait 8");
        Assert.True(victim.gameObject.activeSelf);
        Assert.Equal(p.currentTagModeColor, victim.currentTagModeColor);
        Assert.Equal(p.playerBodyRenderer.color, victim.playerBodyRenderer.color);
    }

    [Fact]
    public void ScoreboardFitsTheModeTheLeaderWearsTheCrownAndScoreTextFollowsMass()
    {
        PlayerController p = Round();
        p.EatFood(3000);
        Harness.Run("wait 1.1");
        Assert.Equal(p.currentMass.ToString(), Harness.Text("scoreText"));
        // Each FFA row reads rank, a dot, name and mass in falling order of mass, up to five rows.
        Assert.Equal(Game.playerList.OrderByDescending(x => x.currentMass).Take(5).Select((x, i) => $"{i + 1}. {x.name} {x.currentMass}"), Board());
        Assert.Equal(new[] { p }, Game.playerList.Where(x => x.crownRenderer.gameObject.activeInHierarchy));
        Round(GameManager.GameMode.Teams);
        // Teams lists Blue then Red with each team's summed mass; Tag lists four colours with a
        // count of players in each.
        Assert.Equal(new[] { "Blue", "Red" }.Select(c => c + " : " + Game.playerList.Where(x => x.currentTeamModeColor.ToString() == c).Sum(x => x.currentMass)), Board());
        Round(GameManager.GameMode.Tag);
        Assert.Equal(new[] { "Blue", "Red", "Green", "Purple" }.Select(c => c + " : " + Game.playerList.Count(x => x.currentTagModeColor.ToString() == c)), Board());
    }

    /// <summary>
    /// A round of the length given ends with an AI eating the player; a long round is set by the
    /// player's clock rather than waited for.
    /// </summary>
    static string Die(PlayerController p, float timeAlive)
    {
        // Setting the clock fixes the time shown, so 20 s appears as "0:20".
        p.timeAlive = timeAlive;
        // An AI of 5000 on the player eats it, and the 2 s wait lets the death screen come up;
        // Run's output is returned for the ad checks.
        Ai(Game.playerList[1], 5000, p.transform.position);
        return Harness.Run("wait 2");
    }

    [Fact]
    public void DeathShowsTheStatisticCoinsHighScoreAdsVideoAndHome()
    {
        // Ads on, an interstitial every 2 rounds over 15 s.
        using FileServer server = new FileServer().Add("http://adconfig.example/gameadproperties.txt", "1,2");
        PlayerController p = Round();
        p.EatFood(490);
        // The AI of 100 is eaten by the player, which now has 490 more mass, giving the one kill
        // that the Kills statistic shows.
        Ai(Game.playerList[2], 100, p.transform.position);
        Harness.Run("wait 0.1");
        // Coins earned are a fifth of maxScore plus 50, so a score of 510 would earn 152.
        int coins = ZPlayerPrefs.GetInt("Coin"), score = p.maxScore, earned = score / 5 + 50;
        Assert.DoesNotContain("ad:", Die(p, 20f));
        Assert.Equal(new[] { score, 1, earned }.Select(n => n.ToString()), new[] { "Score", "Kills", "Coin" }.Select(t => Harness.Text("statistic" + t + "Text")));
        Assert.Equal("0:20", Harness.Text("statisticTimeAliveText"));
        Assert.Equal(coins + earned, ZPlayerPrefs.GetInt("Coin"));
        Assert.Equal(score, PlayerPrefs.GetInt("FFAGameModeHighScore"));
        // The video doubles the earned coins in the stored total and on the panel, then its button
        // is gone.
        Harness.Run("click videoButton");
        Assert.Equal(coins + 2 * earned, ZPlayerPrefs.GetInt("Coin"));
        Assert.Equal((2 * earned).ToString(), Harness.Text("statisticCoinText"));
        Assert.Null(Harness.Find("videoButton"));
        Harness.Run("click homeButton");
        Assert.Equal(GameManager.GameState.Menu, Game.currentGameState);
        Assert.True(Harness.Find("playButton") != null && Harness.Find("rateUsPanel") == null);
        Harness.Run("click playButton", "wait 1.5");
        // Play isolates each new round the same way; the second and third deaths both show an
        // interstitial, and the leaderboard then reports the first round's FFA score.
        Assert.Contains("ad: interstitial shown", Die(Play(), 20f));
        Harness.Run("click homeButton", "click playButton", "wait 1.5");
        Assert.Contains("ad: interstitial shown", Die(Play(), 260f));
        Assert.Contains("leaderboard: FFA " + score, Harness.Run("click homeButton", "click leaderboardButton"));
        Assert.NotNull(Harness.Find("rateUsPanel"));
    }

    [Fact]
    public void PauseStopsTheRoundAndResumeRestartsIt()
    {
        PlayerController p = Round();
        Harness.Run("drag 100 0", "wait 0.5", "click pauseButton");
        Vector3 at = p.transform.position;
        float alive = p.timeAlive;
        Assert.Contains("resumeButton", Harness.Run("wait 1", "show"));
        // Across one second of pause, neither the position nor timeAlive changes.
        Assert.True(at == p.transform.position && alive == p.timeAlive);
        Harness.Run("click resumeButton", "wait 0.5");
        Assert.DoesNotContain("pausePanel", Harness.Run("show"));
        // After resume the earlier drag still holds, so the player keeps moving right and its
        // clock runs again.
        Assert.True(p.transform.position.x > at.x + 1f && p.timeAlive > alive);
    }

    [Fact]
    public void LosingTheConnectionOrLeavingTheGameTooLongEndsThePlayer()
    {
        // The round is 2 s old; the game checks the connection every 5 s and ends the player 7 s
        // after a failed check if it is still lost.
        PlayerController p = Round();
        // By the timing above, the check at 5 s fails and the net is back at 6 s, before the end
        // at 12 s, so the player stays.
        Harness.Run("net off", "wait 4", "net on", "wait 8");
        // Seven seconds out of focus are not enough, while 8.5 s end the player.
        Harness.Run("send GameManager OnApplicationFocus false", "wait 7", "send GameManager OnApplicationFocus true");
        Assert.True(p.gameObject.activeSelf);
        Harness.Run("send GameManager OnApplicationFocus false", "wait 8.5", "send GameManager OnApplicationFocus true");
        Assert.False(p.gameObject.activeSelf);
        Harness.Run("wait 2", "click homeButton", "click playButton", "wait 1.5");
        p = Play();
        // With the net lost, the player is still in after 9 s, and 3.5 s more end it and bring up
        // the statistic panel.
        Harness.Run("net off", "wait 9");
        Assert.True(p.gameObject.activeSelf);
        Assert.Contains("playerStatisticPanel", Harness.Run("wait 3.5", "show"));
        Assert.False(p.gameObject.activeSelf);
    }

    [Fact]
    public void FpsLabelShows()
    {
        Round();
        // 16.7 ms is one frame at 60 fps, 1000 / 60.
        Assert.Contains("label: 16.7 ms (60 fps)", Harness.Run("show"));
    }
}
