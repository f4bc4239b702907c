/*
 * Checks how the computer players behave by driving the running game with Harness commands and
 * then reading their AI state, follow target, position and counters. Round starts a fresh game,
 * seeds the random numbers with 7, claims the first daily bonus, picks the mode by right-arrow
 * clicks and returns the active AI players. Pair builds on Round and hands back two circle AIs of
 * one side set 45 apart at rest, so each test waits only a fraction of a second before checking
 * who chases, flees or patrols.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AiTests
{
    [Fact]
    public void AisSpawnNamedDressedAndPatrolAboutTheArena()
    {
        // An FFA round; positions are taken now so that the two seconds of patrol below must move
        // every active AI.
        List<PlayerController> ais = Round(0);
        Dictionary<PlayerController, Vector2> start = ais.ToDictionary(p => p, Pos);
        Harness.Run("wait 2");

        Assert.Equal(GameManager.instance.playerCount - 1, GameManager.instance.playerList.Count(p => p.aiController != null));
        Assert.Contains(ais, p => p.aiController.currentState == p.aiController.patrolState);
        foreach (PlayerController p in ais.Where(p => p.gameObject.activeSelf))
        {
            Assert.False(string.IsNullOrEmpty(p.name));
            Assert.Equal(p.name, p.nickNameTextMesh.text);
            Assert.Contains(MenuUIManager.instance.skinItemDatas, s => s.skinSprite == p.eyeRenderer.sprite);
            Assert.Contains(MenuUIManager.instance.fontItemDatas, f => f.fontValue == p.nickNameTextMesh.font);
            Assert.NotEqual(start[p], Pos(p));
        }
    }

    [Fact]
    public void AiChasesSmallerFleesBiggerOrGhostAndSparesItsOwnSide()
    {
        // Circle A has mass 600 and B 150; with both on Hard and 45 apart, the hunt has begun
        // within 0.45 s.
        PlayerController[] pair = Pair(0, 600, 150);
        Harness.Run("wait 0.45");
        AssertChase(pair[0], pair[1]);

        pair = Pair(0, 600, 150);
        // Turning the lighter B into a ghost reverses the roles: the heavier A now flees and B
        // hunts it.
        pair[1].gameObject.SendMessage("ChangeCharacterType", PlayerController.CharacterType.Ghost);
        Harness.Run("wait 0.45");
        AssertChase(pair[1], pair[0]);

        // Mode 1 is Teams and 2 is Tag; Pair takes two AIs of one colour, so despite the mass gap
        // neither chases and both keep patrolling with no target.
        for (int mode = 1; mode <= 2; mode++)
        {
            pair = Pair(mode, 600, 150);
            Harness.Run("wait 0.45");
            Assert.All(pair, p => Assert.Equal(p.aiController.patrolState, p.aiController.currentState));
            Assert.All(pair, p => Assert.Null(p.aiController.followGO));
        }
    }

    [Fact]
    public void ChasingAndFleeingAisBoostAndOneFleeingAGhostThrowsItsBombIfItHasOne()
    {
        // The partner, Easy, boosts only 2 s into the chase, so it neither escapes nor is caught first.
        for (int i = 0; i < 2; i++)
        {
            PlayerController[] pair = Pair(0, 600, 150);
            pair[1 - i].aiController.skillLevel = AiController.SkillLevel.Easy;
            Harness.Run("wait 0.8");
            Assert.True(pair[i].boostTimer > 0f);
        }

        PlayerController[] ghostPair = Pair(0, 600, 150);
        int bombs = ghostPair[0].bombCount;
        ghostPair[1].gameObject.SendMessage("ChangeCharacterType", PlayerController.CharacterType.Ghost);
        Harness.Run("wait 0.8");
        // Fleeing a ghost, A throws exactly one bomb, and the bomb found under bombsParent is
        // credited to A.
        Assert.Equal(bombs - 1, ghostPair[0].bombCount);
        Assert.Contains(GameManager.instance.bombsParent.GetComponentsInChildren<Bomb>(), b => b.player == ghostPair[0]);

        ghostPair = Pair(0, 600, 150);
        // With no bombs left, the fleeing AI throws nothing and its count stays at zero.
        ghostPair[0].bombCount = 0;
        ghostPair[1].gameObject.SendMessage("ChangeCharacterType", PlayerController.CharacterType.Ghost);
        Harness.Run("wait 0.8");
        Assert.Equal(0, ghostPair[0].bombCount);
    }

    [Fact]
    public void DeadAiComesBackEightSecondsLaterAtAFreeSpotPatrolling()
    {
        Round(0);
        PlayerController ai = Harness.Find("AI").GetComponent<PlayerController>();
        // A hit deactivates the AI and clears its state at once, before any frame has run.
        Harness.Run("send AI TakingDamage");
        Assert.False(ai.gameObject.activeSelf);
        Assert.Null(ai.aiController.currentState);

        Harness.Run("wait 7.9");
        Assert.False(ai.gameObject.activeSelf);
        // Up to 12 frames of 0.016 s, about 0.19 s past 7.9 s, let the respawn land near the
        // eight-second mark; the loop stops as soon as the AI is back.
        for (int i = 0; i < 12 && !ai.gameObject.activeSelf; i++)
            Harness.Run("wait 0.016");
        Assert.True(ai.gameObject.activeSelf);
        Assert.Equal(ai.aiController.patrolState, ai.aiController.currentState);
        Assert.Null(ai.aiController.followGO);
        foreach (PlayerController p in GameManager.instance.playerList.Where(p => p != ai && p.gameObject.activeSelf))
            Assert.True(Vector2.Distance(Pos(p), Pos(ai)) > 40f);
    }

    [Fact]
    public void ThreatOutweighsPreyGoneTargetEndsChaseAndCornerTurnsToCentre()
    {
        PlayerController[] pair = Pair(0, 600, 150);
        PlayerController a = pair[0], b = pair[1], player = Harness.Player;
        // The human, mass 2000, stands at x -75, which is 52.5 from A at -22.5; that threat
        // outweighs the lighter B, so A flees the human instead of hunting.
        player.currentMass = 2000;
        player.transform.position = new Vector3(-75f, 0f);
        Harness.Run("wait 0.45");
        Assert.Equal(a.aiController.avoidingState, a.aiController.currentState);
        Assert.Equal(player.gameObject, a.aiController.followGO);

        // B is still fleeing A, so killing A must end B's avoiding and send it back to patrol
        // within one frame.
        Assert.Equal(a.gameObject, b.aiController.followGO);
        a.TakingDamage();
        Harness.Run("wait 0.016");
        Assert.Equal(b.aiController.patrolState, b.aiController.currentState);
        Assert.Null(b.aiController.followGO);

        b.transform.position = new Vector3(170f, 170f);
        b.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        b.aiController.ChangeCornerState();
        Harness.Run("wait 0.5");
        Assert.True(Pos(b).x < 169f && Pos(b).y < 169f);
    }

    // A round in the mode reached by that many clicks on the right arrow (0 FFA, 1 Teams, 2 Tag).
    static List<PlayerController> Round(int modeClicks)
    {
        Harness.Start();
        // Seeding after the start makes the bonus claim and the round setup that follow draw the
        // same random numbers on every run.
        Random.InitState(7);
        Harness.Run("click Day1", "wait 1.5");
        for (int i = 0; i < modeClicks; i++)
            Harness.Run("click gameModeRightButton");
        Harness.Run("type nameInputField Tester", "click playButton", "click tutorialPanelExit", "wait 1.5");
        return GameManager.instance.playerList.Where(p => p.playerType == PlayerController.PlayerType.AI && p.gameObject.activeSelf).ToList();
    }

    // Two AI circles on one side (FFA: any) with the given masses and Hard skill (a look every
    // 0.2 s), met 45 apart at rest. Isolated: the other AIs leave the round (no respawn), the
    // human waits far away, and the portals, ghost bonuses and mega food are cleared.
    static PlayerController[] Pair(int modeClicks, int massA, int massB)
    {
        List<PlayerController> ais = Round(modeClicks).Where(p => p.currentCharacterType == PlayerController.CharacterType.Circle).ToList();
        // The first AI that has another AI of its side; in FFA, Side is 0 for everyone, so any AI
        // qualifies.
        PlayerController a = ais.First(p => ais.Any(q => q != p && Side(q, modeClicks) == Side(p, modeClicks)));
        // The last AI of that side is never a itself: if a were last, its earlier partner would
        // have been picked as first instead.
        PlayerController[] pair = { a, ais.Last(q => Side(q, modeClicks) == Side(a, modeClicks)) };
        foreach (PlayerController p in GameManager.instance.playerList.Where(p => p.aiController != null && !pair.Contains(p)))
        {
            p.gameObject.SetActive(false);
            p.CancelInvoke("AiSpawnAgain");
        }
        foreach (GameObject g in FarmManager.instance.portals.Concat(FarmManager.instance.ghostBonuses).Concat(FarmManager.instance.megaFoods))
            g.SetActive(false);
        Harness.Player.transform.position = new Vector3(150f, 150f);
        pair[0].currentMass = massA;
        pair[1].currentMass = massB;
        // Far apart first, so sizes follow the masses and any old chase and boost ends.
        Put(pair, 240f);
        Harness.Run("wait 2.6");
        Put(pair, 45f);
        return pair;
    }

    static void Put(PlayerController[] pair, float apart)
    {
        for (int i = 0; i < 2; i++)
        {
            pair[i].aiController.skillLevel = AiController.SkillLevel.Hard;
            pair[i].CheckInfo();
            // x = i * apart - apart / 2 centres the pair on the origin; for 45 apart that gives
            // -22.5 and 22.5, both at y 0.
            pair[i].transform.position = new Vector3(i * apart - apart / 2f, 0f);
            pair[i].GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// Teams compares team colours, Tag compares tag colours, and FFA puts everyone on side 0.
    /// </summary>
    static int Side(PlayerController p, int mode) => mode == 1 ? (int)p.currentTeamModeColor : mode == 2 ? (int)p.currentTagModeColor : 0;

    // The hunter attacks and moves towards the prey, which avoids it and moves away.
    static void AssertChase(PlayerController hunter, PlayerController prey)
    {
        Assert.Equal(hunter.aiController.attackState, hunter.aiController.currentState);
        Assert.Equal(prey.gameObject, hunter.aiController.followGO);
        Assert.Equal(prey.aiController.avoidingState, prey.aiController.currentState);
        Assert.Equal(hunter.gameObject, prey.aiController.followGO);
        Vector2 hunterStart = Pos(hunter), preyStart = Pos(prey);
        Harness.Run("wait 0.5");
        // The line points from the hunter to the prey, and a positive dot product with each move
        // means that the hunter closed in and the prey moved on the same way. With -22.5 and 22.5,
        // the line is (45, 0), so both must gain x.
        Vector2 line = preyStart - hunterStart;
        Assert.True(Along(Pos(hunter) - hunterStart, line) > 0f);
        Assert.True(Along(Pos(prey) - preyStart, line) > 0f);
    }

    static float Along(Vector2 move, Vector2 line) => move.x * line.x + move.y * line.y;

    static Vector2 Pos(PlayerController p) => p.transform.position;
}
