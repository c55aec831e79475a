/*
 * Builds lists of color indices that GameManager places on the board or appends to the shot queue.
 * The start pattern sets how the five opening balls split across colors 0–4. The first packet tops
 * up one board color and fills the rest at random. Explosion and extra packets top up the color of
 * a ball of value 3 or more. The start pattern resets explosionCount and each explosion packet
 * advances it, so the step in its six-step cycle decides which of the special indices 5 and 6 are
 * appended.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class BallPatternManager : MonoBehaviour
{
    public static BallPatternManager instance;
    /// <summary>
    /// Counts explosion packets drawn since the last start pattern; its value mod 6 picks the
    /// packet size and the special entries.
    /// </summary>
    int explosionCount = 0;
    private void Awake()
    {
        instance = this;
    }
    public List<int> getBallsOnMapForStart()
    {
        explosionCount = 0;
        List<int> returnList = new List<int>();
        // Number of balls per color, indexed by color.
        List<int> exampleNosLeft = new List<int>();

        // Each entry holds five per-color counts that sum to five, one for each opening board
        // ball.
        List<string> exampleNosLeftPool = new List<string>()
        {
            "4-1-0-0-0",
            "3-1-1-0-0",
            "2-2-1-0-0",
            "2-1-1-1-0",

        };
        string chosenPool = exampleNosLeftPool[UnityEngine.Random.Range(0, exampleNosLeftPool.Count)];

        string[] colorValues = chosenPool.Split('-');
        foreach (string str in colorValues)
        {
            exampleNosLeft.Add(int.Parse(str));
        }


        // Shuffling changes which color gets which count; e.g. 3-1-1-0-0 shuffled to 0-1-3-0-1
        // expands to 1,2,2,2,4, so the expanded list stays grouped by color.
        exampleNosLeft = exampleNosLeft.OrderBy(a => System.Guid.NewGuid()).ToList();
        for (int i = 0; i < exampleNosLeft.Count; i++)
        {
            int val = exampleNosLeft[i];
            if (val != 0)
                for (int ind = 0; ind < val; ind++)
                {
                    returnList.Add(i);
                }
        }

        return returnList;

    }
    public List<int> getBallsInPacketForFirstStart(List<Ball> activeBalls)
    {
        List<int> returnList = new List<int>();

        // activeBalls must be non-empty. foundInstanceNo counts the board balls that share the
        // chosen ball's color, the chosen ball included.
        Ball chosenBall = activeBalls[UnityEngine.Random.Range(0, activeBalls.Count)];
        int foundInstanceNo = 1;
        foreach (Ball val in activeBalls)
        {
            if (val != chosenBall)
                if (val._ballColor.colorIndex == chosenBall._ballColor.colorIndex)
                {
                    foundInstanceNo++;
                }
        }
        // Adds six minus that count copies of the color; e.g. two on the board gives i = 2..5,
        // four queued copies.
        if (foundInstanceNo < 5)
        {
            for (int i = foundInstanceNo; i < 6; i++)
                returnList.Add(chosenBall._ballColor.colorIndex);
        }

        // Fills with random colors 0–4 other than the chosen one until there are eleven entries,
        // drawing again after each rejected value.
        while (returnList.Count < 11)
        {
            int val = UnityEngine.Random.Range(0, 5);
            if (val != chosenBall._ballColor.colorIndex)
                returnList.Add(val);
        }

        returnList = returnList.OrderBy(a => System.Guid.NewGuid()).ToList();
        // After the shuffle, index 5 is placed at position 7, giving twelve entries.
        returnList.Insert(7, 5);

        return returnList;
    }
    public List<int> getBallsForExplosion(List<Ball> activeBalls)
    { explosionCount++;
        List<int> returnList = new List<int>();
        // Despite its name, this ends up as the last ball in list order with value 3 or more, not
        // the largest.
        Ball maxValBall = null;
        foreach (Ball val in activeBalls)
        {
            if (val._value >= 3)
                maxValBall = val;
        }
     
        // Adds five minus its value copies of its color: value 3 adds two, value 4 adds one, value
        // 5 adds none.
        if (maxValBall != null)
            for (int i = maxValBall._value; i < 5; i++)
                returnList.Add(maxValBall._ballColor.colorIndex);
        
        // The random fill target follows a six-explosion cycle: four entries at steps 3 and 0,
        // five at the other steps. Draws equal to the found ball's color are repeated.
        while ((explosionCount % 6 == 1 && returnList.Count < 5) ||
             (explosionCount % 6 == 2 && returnList.Count < 5) ||
             (explosionCount % 6 == 3 && returnList.Count < 4) ||
              (explosionCount % 6 == 4 && returnList.Count < 5)||
             (explosionCount % 6 == 5 && returnList.Count < 5) ||
               (explosionCount % 6 == 0 && returnList.Count < 4)
            )
        {
            int val = UnityEngine.Random.Range(0, 5);
            if (maxValBall == null || val != maxValBall._ballColor.colorIndex)
                returnList.Add(val);
        }
        // Special entries by step are index 5 at steps 1, 2, 4 and 5, index 6 at step 3, and 0
        // plus 6 at step 0, so packet sizes run 6, 6, 5, 6, 6, 6.
        if(explosionCount % 6 == 1 || explosionCount %6==2 || explosionCount%6==4 || explosionCount%6==5)
            returnList.Add(5);
        else if(explosionCount%6==3)
            returnList.Add(6);
        else if (explosionCount % 6 == 0)
        {
            returnList.Add(0);
            returnList.Add(6);
        }
        

            returnList = returnList.OrderBy(a => System.Guid.NewGuid()).ToList();
       
        return returnList;
    }

    /// <summary>
    /// Uses the same top-up as the explosion packet but always returns five entries, with no
    /// special indices and no effect on explosionCount.
    /// </summary>
    public List<int> getBallsForExtra(List<Ball> activeBalls)
    {
        List<int> returnList = new List<int>();
        Ball maxValBall = null;
        foreach (Ball val in activeBalls)
        {
            if (val._value >= 3)
                maxValBall = val;
        }

        if (maxValBall != null)
            for (int i = maxValBall._value; i < 5; i++)
                returnList.Add(maxValBall._ballColor.colorIndex);

        while (returnList.Count < 5)
        {
            int val = UnityEngine.Random.Range(0, 5);
            if (maxValBall == null || val != maxValBall._ballColor.colorIndex)
                returnList.Add(val);
        }

        returnList = returnList.OrderBy(a => System.Guid.NewGuid()).ToList();
        return returnList;
    }
}
