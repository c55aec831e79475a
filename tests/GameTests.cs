/*
 * Drives whole rounds through a Game built on a new temporary data folder, with console output
 * captured so the ad lines can be counted. Each test sends the example's commands through Do,
 * moves game time on with Frame and Wait, and reads results back from the game, ui, touch and ads
 * members or from the text of Screen. The helpers build the common setups: a started board with
 * its balls spread apart, a queue cut to one grey ball, and a finished round left on the
 * extra-balls screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// What a player does, through the scene and the commands of the example.
public class GameTests : IDisposable
{
    /// <summary>
    /// A new folder for each test instance, so a best score that one test saves is not read by the
    /// next.
    /// </summary>
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "ballmerge-" + Guid.NewGuid());
    readonly StringWriter output = new StringWriter();
    readonly Game game;

    public GameTests()
    {
        // Redirected before the Game exists, so the banner line printed during start-up is
        // captured too.
        Console.SetOut(output);
        game = new Game(dataPath);
        // One frame runs the scene's start-up: the menu is up and the banner printed before any
        // test code runs.
        game.Frame();
    }

    public void Dispose()
    {
        // Checked first, since Directory.Delete throws on a missing folder.
        if (Directory.Exists(dataPath))
            Directory.Delete(dataPath, true);
    }

    // Starts a game and, before any frame, moves the start balls apart and out of the line of fire.
    List<Ball> StartApart()
    {
        game.Do("start");
        List<Ball> balls = game.game.activeBalls.ToList();
        // The five start balls end at x = -4, -2, 0, 2 and 4 on z = 5, two units apart.
        for (int i = 0; i < balls.Count; i++)
            balls[i].transform.position = new Vector3(2f * i - 4f, 0.15f, 5f);
        return balls;
    }

    // The queue down to one grey ball, which merges with nothing, and that ball thrown.
    void ThrowTheLastBall()
    {
        game.game.myMovesColors.Clear();
        // Grey is colour index 5, the eighth ball of the first queue.
        game.game.myMovesColors.Add(5);
        // The other tests also wait 0.3 s before a first throw, by which time the fire point is
        // ready.
        game.Wait(0.3f);
        // 55 pixels straight from 200,100 is a full-power throw; with the queue then empty the
        // round ends.
        game.Do("drag 200 100 200 45");
    }

    void EndGame()
    {
        StartApart();
        ThrowTheLastBall();
        // By 3.5 s after the throw the extra-balls screen is up; at 3.2 s it is not yet.
        game.Wait(3.5f);
    }

    int Interstitials()
    {
        // Counts whole lines of captured output, so each interstitial shown adds one.
        return output.ToString().Split('\n').Count(line => line == "[ad] interstitial");
    }

    static void Touch(Ball a, Ball b)
    {
        // 0.2 apart at the same height: near enough for the next Frame to merge them if their
        // colours allow.
        a.transform.position = new Vector3(0f, 0.15f, 0f);
        b.transform.position = new Vector3(0.2f, 0.15f, 0f);
    }

    [Fact]
    public void LaunchShowsTheMenuWithoutABestScore()
    {
        Assert.Same(game.game, GameManager.instance);
        Assert.Same(game.ads, adController.current);
        Assert.False(game.scripts == null);
        Assert.False(Engine.quitting);
        Assert.Equal(GameState.mainMenu, TouchManager.gameState);
        Assert.StartsWith("[menu]", game.Screen());
        // A new data folder has no best score, so it is hidden.
        Assert.Contains("(hidden)", game.Screen());
    }

    [Fact]
    public void StartPutsFiveBallsOnTheBoardAndFillsTheQueue()
    {
        string screen = game.Do("start");
        Assert.Equal(5, game.game.activeBalls.Count(ball => ball._value == 1));
        Assert.Equal(12, game.game.myMovesColors.Count);
        // The first packet: twelve queued colours with grey eighth.
        Assert.Equal(5, game.game.myMovesColors[7]);
        Assert.Contains("+8", screen);
        Assert.StartsWith("[game] score 0 ", screen);
        Assert.All(game.ui.uiBalls, image => Assert.True(image.enabled));
        Assert.True(game.touch.canMakeNewThrow);
        game.Wait(0.3f);
        // After 0.3 s the fire point shows the colour of the next queued ball.
        Assert.Equal(game.game.BallColors[game.game.myMovesColors[0]].color, game.game.firePointMaterial.color);
    }

    [Fact]
    public void ADragAimsAndThrowsTheNextBall()
    {
        // Before a game starts, a drag throws nothing.
        game.Do("drag 200 100 200 45");
        Assert.Empty(game.game.activeBalls);

        StartApart();
        game.Wait(0.3f);
        int queued = game.game.myMovesColors.Count;
        // Half power (27.5 pixels of the 55 a full throw takes), pulled back and to the left.
        game.Do("drag 200 100 183.5 78");
        Ball thrown = game.game.activeBalls.Last();
        Assert.Equal(6, game.game.activeBalls.Count);
        // The drag moved -16.5, -22 pixels: length 27.5 of 55 gives scale 0.5, and atan(16.5 / 22)
        // gives 36.87 degrees.
        Assert.Equal(0.5f, game.touch.scaler.localScale.z, 0.01f);
        Assert.Equal(36.87f, game.touch.fireTransform.eulerAngles.y, 0.1f);
        Assert.Equal(new Vector3(0f, 0.15f, -0.5f), thrown.transform.position);
        // Half power gives speed 5, split 3 on x and 4 on z by that same angle.
        Assert.Equal(3f, thrown._rigid.velocity.x, 0.01f);
        Assert.Equal(4f, thrown._rigid.velocity.z, 0.01f);
        Assert.Equal(queued - 1, game.game.myMovesColors.Count);
        Assert.True(game.ui.uiBalls[0].transform.position.x < 340f);

        // A drag straight after a throw does not throw; 0.05 s later, with the UI ball back at
        // 340, one does.
        game.Do("drag 200 100 200 45");
        Assert.Equal(queued - 1, game.game.myMovesColors.Count);
        game.Wait(0.05f);
        Assert.Equal(340f, game.ui.uiBalls[0].transform.position.x);
        game.Do("drag 200 100 200 45");
        Assert.Equal(queued - 2, game.game.myMovesColors.Count);
    }

    [Fact]
    public void AThrownBallMergesWithOneOfItsColour()
    {
        Ball target = StartApart()[0];
        target.transform.position = new Vector3(0f, 0.15f, 1f);
        // The next throw gets the target's colour, so the two can merge.
        game.game.myMovesColors[0] = target._ballColor.colorIndex;
        game.Wait(0.3f);
        game.Do("drag 200 100 200 45");
        game.Wait(0.3f);

        Ball merged = game.game.activeBalls.Single(ball => ball._value == 2);
        // Unity's == reports a destroyed object as null, yet its fields can still be read.
        Assert.True(target == null);
        Assert.Equal(target._ballColor, merged._ballColor);
        Assert.Equal(0.4f, merged.transform.localScale.x);
        // The merged ball has carried on forward past the target's z = 1.
        Assert.True(merged.transform.position.z > 1.5f);
        Assert.Equal(2, game.ui.score);
        Vector3 particle = game.game.mergeParticles[0].transform.position;
        Assert.True(Vector3.Distance(particle, merged.transform.position) < 1f);
        game.Wait(2f);
        // Two seconds on, the particle effect is parked at x = -100.
        Assert.Equal(-100f, game.game.mergeParticles[0].transform.position.x);
    }

    [Fact]
    public void MergeRulesJokerGreyAndMultiplier()
    {
        List<Ball> balls = StartApart();
        List<BallColor> colors = game.game.BallColors;
        balls[0].SetColor(colors[0], 1);
        balls[1].SetColor(colors[1], 1);
        Touch(balls[0], balls[1]);
        game.Frame();
        balls[2].SetColor(colors[5], 1);
        balls[3].SetColor(colors[5], 1);
        Touch(balls[2], balls[3]);
        game.Frame();
        // Two different colours touching, and two greys touching, make no merge: all five balls
        // remain.
        Assert.Equal(5, game.game.activeBalls.Count);

        // Colour 6 merges with the red ball, and the result takes red.
        balls[4].SetColor(colors[6], 1);
        Touch(balls[4], balls[0]);
        game.Frame();
        Ball red = game.game.activeBalls.Single(ball => ball._value == 2);
        Assert.Equal(colors[0], red._ballColor);
        Assert.Equal(2, game.ui.score);

        // Within 1.3 s of the last merge: x2, and 4 + 4 makes at most a 5.
        red.SetColor(colors[0], 4);
        balls[1].SetColor(colors[0], 4);
        Touch(red, balls[1]);
        game.Frame();
        Ball five = game.game.activeBalls.Single(ball => ball._value == 5);
        Assert.Equal(0.7f, five.transform.localScale.x);
        Assert.Equal(2 + 4 * 5, game.ui.score);
        Assert.Contains("score 22 x2", game.Screen());
    }

    [Fact]
    public void AFiveBallBurstsIntoBonusBalls()
    {
        List<Ball> balls = StartApart();
        int queued = game.game.myMovesColors.Count;
        // A value-5 ball at rest bursts within 0.15 s and adds six balls to the queue.
        balls[0].SetColor(balls[0]._ballColor, 5);
        game.Wait(0.15f);
        Assert.True(balls[0] == null);
        Assert.DoesNotContain(balls[0], game.game.activeBalls);
        Assert.Equal(queued + 6, game.game.myMovesColors.Count);
        Assert.True(game.ui.bonuses[0].gameObject.activeSelf);
        Assert.True(game.ui.audioSource.isPlaying);
        // By 1.5 s the burst has scored 10 and its bonus is hidden.
        game.Wait(1.5f);
        Assert.Equal(10, game.ui.score);
        Assert.False(game.ui.bonuses[0].gameObject.activeSelf);

        // Still moving: it bursts after 2.5 s.
        balls[1]._rigid.drag = 0f;
        // With its drag zeroed above, the ball keeps moving, so only the 2.5 s limit bursts it.
        balls[1]._rigid.velocity = new Vector3(0f, 0f, 1f);
        balls[1].SetColor(balls[1]._ballColor, 5);
        game.Wait(2.4f);
        Assert.Contains(balls[1], game.game.activeBalls);
        game.Wait(0.2f);
        Assert.DoesNotContain(balls[1], game.game.activeBalls);
    }

    [Fact]
    public void AnEmptyQueueEndsTheGameWithASecondChance()
    {
        StartApart();
        ThrowTheLastBall();
        game.Wait(3.2f);
        Assert.StartsWith("[game]", game.Screen());
        game.Wait(0.3f);
        Assert.StartsWith("[extra balls]", game.Screen());
        // On the extra-balls screen every ball has been stopped.
        Assert.All(game.game.activeBalls, ball => Assert.Equal(Vector3.zero, ball._rigid.velocity));
    }

    [Fact]
    public void TheRewardedAdGivesASecondChanceOnce()
    {
        EndGame();
        // Watching returns to play with at least five new balls, and a new rewarded ad is fetched.
        Assert.StartsWith("[game]", game.Do("watch"));
        Assert.True(game.game.myMovesColors.Count >= 5);
        Assert.True(game.touch.canMakeNewThrow);
        Assert.True(Heyzap.HZIncentivizedAd.IsAvailable());
        ThrowTheLastBall();
        game.Wait(3.5f);
        // A second empty queue goes straight to the menu: one second chance a game.
        Assert.StartsWith("[menu]", game.Screen());
    }

    [Fact]
    public void SkipOrTheTimerGoesBackToTheMenuAndSavesTheBestScore()
    {
        StartApart();
        game.ui.score = 25;
        ThrowTheLastBall();
        game.Wait(3.5f);
        // Skip goes to the menu at once and saves 25 as the best.
        Assert.StartsWith("[menu] score 25 | best 25 (shown)", game.Do("skip"));

        StartApart();
        game.ui.score = 12;
        ThrowTheLastBall();
        game.Wait(3.5f);
        // The extra-balls screen stays up 3.7 s more and closes within the next 0.3 s; 12 does not
        // replace 25.
        game.Wait(3.7f);
        Assert.StartsWith("[extra balls]", game.Screen());
        game.Wait(0.3f);
        Assert.StartsWith("[menu] score 12 | best 25 (shown)", game.Screen());
    }

    [Fact]
    public void TheBestScoreIsKeptAcrossARestart()
    {
        game.ui.bestScore = 40;
        // The best score was saved under dataPath, so a second Game on that folder reads 40, with
        // no score yet.
        Game restarted = new Game(dataPath);
        restarted.Frame();
        Assert.StartsWith("[menu] score  | best 40 (shown)", restarted.Screen());
    }

    [Fact]
    public void AdsShowAtTheirTimes()
    {
        Assert.Contains("[ad] banner at the bottom", output.ToString());
        // Games ended and skipped after these waits (each game takes about 4 s): the interstitials by then.
        foreach ((float wait, int shown) in new[] { (0f, 0), (30f, 1), (35f, 1), (10f, 2) })
        {
            // Each wait adds to the time since the last interstitial; the counts show which round
            // ends came late enough for one.
            game.Wait(wait);
            EndGame();
            game.Do("skip");
            Assert.Equal(shown, Interstitials());
        }

        // After a rewarded ad, 90 s.
        EndGame();
        // After the rewarded ad, no interstitial at about 54 s, one at about 98 s.
        game.Do("watch");
        game.Wait(50f);
        ThrowTheLastBall();
        game.Wait(3.5f);
        Assert.Equal(2, Interstitials());
        game.Wait(40f);
        EndGame();
        game.Do("skip");
        Assert.Equal(3, Interstitials());

        // adtest opens the ad mediation test suite.
        game.Do("adtest");
        Assert.Contains("[ad] mediation test suite", output.ToString());
    }

    [Fact]
    public void AnotherIdentifierDestroysTheScriptsAndQuits()
    {
        Game copied = new Game(dataPath);
        // Changed before the copy's first frame, so its start-up sees the new identifier.
        Application.identifier = "com.example.copy";
        copied.Frame();
        Assert.True(copied.scripts == null);
        // That start-up destroyed the scripts and asked the application to quit.
        Assert.True(Engine.quitting);
    }
}
