using System.Collections.Generic;
using System.Linq;
using Xunit;

// The scripts keep their singletons in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BallPatternManagerTests
{
    /// <summary>
    /// The pattern methods read no scene state, so a bare instance serves.
    /// </summary>
    readonly BallPatternManager patterns = new BallPatternManager();

    static Ball NewBall(int colorIndex, int value)
    {
        return new Ball { _ballColor = new BallColor { colorIndex = colorIndex }, _value = value };
    }

    [Fact]
    public void StartPatternIsFiveBallsFromOneOfTheFourPools()
    {
        string[] pools = { "4-1", "3-1-1", "2-2-1", "2-1-1-1" };
        for (int run = 0; run < 40; run++)
        {
            List<int> colors = patterns.getBallsOnMapForStart();
            Assert.Equal(5, colors.Count);
            Assert.All(colors, c => Assert.InRange(c, 0, 4));
            // Counts per colour, largest first, match a pool with its zeros dropped: "3-1-1-0-0"
            // gives "3-1-1".
            Assert.Contains(string.Join("-", colors.GroupBy(c => c).Select(g => g.Count()).OrderByDescending(n => n)), pools);
        }
    }

    [Fact]
    public void FirstPacketIsTwelveColoursWithTheGreyEighth()
    {
        // One red ball on the board: red is topped up to five; five reds already: no red at all.
        List<int> packet = patterns.getBallsInPacketForFirstStart(new List<Ball> { NewBall(0, 1) });
        // 11 colours plus the grey ball inserted at index 7.
        Assert.Equal(12, packet.Count);
        Assert.Equal(5, packet[7]);
        // One red on the board adds five reds, and the fill never adds red.
        Assert.Equal(5, packet.Count(c => c == 0));
        Assert.All(packet.Where((c, i) => i != 7), c => Assert.InRange(c, 0, 4));

        // Five reds already: nothing is added, and the fill still skips red.
        packet = patterns.getBallsInPacketForFirstStart(Enumerable.Range(0, 5).Select(i => NewBall(0, 1)).ToList());
        Assert.Equal(12, packet.Count);
        Assert.Equal(5, packet[7]);
        Assert.DoesNotContain(0, packet);
    }

    [Fact]
    public void ExplosionPacketsTopUpTheBigBallAndFollowTheSixStepCycle()
    {
        // Resets explosionCount so the next call is step 1.
        patterns.getBallsOnMapForStart();
        List<Ball> board = new List<Ball> { NewBall(1, 1), NewBall(2, 3) };
        // Specials for steps 1 to 6, in order.
        int[][] specials = { new[] { 5 }, new[] { 5 }, new[] { 6 }, new[] { 5 }, new[] { 5 }, new[] { 0, 6 } };
        foreach (int[] special in specials)
        {
            List<int> rest = patterns.getBallsForExplosion(board);
            foreach (int ball in special)
                Assert.True(rest.Remove(ball));
            // The value-3 ball's colour (2) topped up to 5, the rest of other colours.
            Assert.Equal(special.Contains(6) ? 4 : 5, rest.Count);
            // The value-3 ball gets two copies of colour 2, and the fill never adds colour 2.
            Assert.Equal(2, rest.Count(c => c == 2));
            Assert.All(rest, c => Assert.InRange(c, 0, 4));
        }

        // No ball of value 3 or more: five colours and, first in the new cycle, the grey ball.
        List<int> packet = patterns.getBallsForExplosion(new List<Ball> { NewBall(2, 2) });
        Assert.Equal(6, packet.Count);
        Assert.Single(packet, 5);
    }

    [Fact]
    public void ExtraPacketTopsUpTheBigBallToFive()
    {
        // Value 4 adds one copy of colour 3, and the fill skips colour 3.
        List<int> packet = patterns.getBallsForExtra(new List<Ball> { NewBall(1, 1), NewBall(3, 4) });
        Assert.Equal(5, packet.Count);
        Assert.Single(packet, 3);
        Assert.All(packet, c => Assert.InRange(c, 0, 4));

        // Value 2 adds nothing, so all five are random.
        packet = patterns.getBallsForExtra(new List<Ball> { NewBall(3, 2) });
        Assert.Equal(5, packet.Count);
        Assert.All(packet, c => Assert.InRange(c, 0, 4));
    }
}
