/*
 * Runs a round. It spawns the opening board balls, keeps the queue of upcoming shot colors in
 * myMovesColors, fires the head of that queue, merges pairs of balls into larger ones and scores
 * the merges. BallPatternManager supplies the color lists, TouchManager calls Fire, and
 * CheckForNewMove reopens TouchManager's canMakeNewThrow. UImanager shows the queue and the score.
 * Every shot or refill schedules CheckForNewMove, which either arms the next throw or starts the
 * IsGameOver wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Indexed by ball value minus one, so a merge to value v uses ballPrefabs[v - 1]; Fire also
    /// uses index 5 for color 6, so at least six entries are needed.
    /// </summary>
    public List<GameObject> ballPrefabs;
    public GameObject nonMergedBallPrefabs;
    /// <summary>
    /// Spawn height for each value, read as ballPositionsY[value - 1] by GetPos.
    /// </summary>
    public List<float> ballPositionsY;
    public List<Ball> activeBalls;
    public List<BallColor> BallColors;
    /// <summary>
    /// Shot queue: entry 0 is the loaded shot and the later entries feed the preview row.
    /// </summary>
    public List<int> myMovesColors;
    public Material firePointMaterial;
    /// <summary>
    /// Combo counter for merges that come less than 1300 ms apart; it is squared in the score.
    /// </summary>
    int mergeMultiplier = 0;
    /// <summary>
    /// Starts at MaxValue so the first time difference is negative and cannot trigger the reset.
    /// </summary>
    System.DateTime lastMergedTime = System.DateTime.MaxValue;
    public List<MergeParticle> mergeParticles;

    public static GameManager instance;
    private void Awake()
    {
        instance = this;
    }
    void Start()
    {

    }
    /// <summary>
    /// The counter text shows entries beyond four, e.g. seven queued shows "+3". The preview is
    /// recolored only while six or fewer are queued.
    /// </summary>
    void AddMyMovesColors(int addItem)
    {
        myMovesColors.Add(addItem);
        UImanager.instance.myBallCOuntTxt.text = myMovesColors.Count - 4 > 0 ?
            ("+" + (myMovesColors.Count - 4).ToString()) :
            string.Empty;
        if (myMovesColors.Count <= 6)
            UImanager.instance.SetUIballsColors(myMovesColors);
    }
    /// <summary>
    /// Pops the loaded shot and slides the preview row by one slot.
    /// </summary>
    void Remove0MyMovesColors()
    {
        myMovesColors.RemoveAt(0);
        UImanager.instance.myBallCOuntTxt.text = myMovesColors.Count - 4 > 0 ?
            ("+" + (myMovesColors.Count - 4).ToString()) :
            string.Empty;
        UImanager.instance.MoveUIballs(myMovesColors);
    }
    public void StartNewGame()
    {
        mergeMultiplier = 0;

        for (int i = 0; i < activeBalls.Count; i++)
        {
            Destroy(activeBalls[i].gameObject);
        }
        activeBalls.Clear();
        List<int> colorsListForStarter = BallPatternManager.instance.getBallsOnMapForStart();
        // Each of the five opening balls takes the head of the start list, and anything left after
        // this loop goes to the shot queue.
        for (int i = 0; i < 5; i++)
        {
            GameObject go = Instantiate(ballPrefabs[0]);
            // Random spot with x in −0.9..0.9 and z in 0.725..2.725, at the value-1 height.
            go.transform.position = new Vector3(Random.Range(-0.9f, 0.9f),
                ballPositionsY[0], Random.Range(0.725f, 2.725f));
            Ball bl = go.GetComponent<Ball>();
            bl.SetColor(BallColors[colorsListForStarter[0]], 1);
            bl._rigid.isKinematic = false;
            activeBalls.Add(bl);
            colorsListForStarter.RemoveAt(0);
        }
        for (int i = 0; i < colorsListForStarter.Count; i++)
        {
            AddMyMovesColors(colorsListForStarter[i]);
        }
        List<int> firstPattern = BallPatternManager.instance.getBallsInPacketForFirstStart(activeBalls);
        for (int i = 0; i < firstPattern.Count; i++)
        {
            AddMyMovesColors(firstPattern[i]);
        }



        // The next throw is armed, or the game-over wait started, only after 0.25 s.
        Invoke("CheckForNewMove", 0.25f);
    }
    /// <summary>
    /// Second-chance refill: queues an extra packet, then checks again after 0.25 s.
    /// </summary>
    public void continueGame()
    {
        List<int> extraPattern = BallPatternManager.instance.getBallsForExtra(activeBalls);
        for (int i = 0; i < extraPattern.Count; i++)
        {
            AddMyMovesColors(extraPattern[i]);
        }
        Invoke("CheckForNewMove", 0.25f);
    }
    public List<int> GetFirstPattern()
    {
        List<int> tmpColorList = new List<int>();
        bool ignoreJoker = false;
        for (int i = 0; i < 17; i++)
        {
            int val = Random.Range(0, (i < 5 || ignoreJoker) ? (BallColors.Count - 1) : (BallColors.Count));
            if (val == 5)
                ignoreJoker = true;
            tmpColorList.Add(val);
        }
        return tmpColorList;
    }
    public void Fire(Vector3 _force)
    {
        // Color index 5 uses nonMergedBallPrefabs, 6 uses ballPrefabs[5] and any other the value-1
        // prefab. The queue must be non-empty here.
        GameObject go = Instantiate(myMovesColors[0] ==5?nonMergedBallPrefabs: (myMovesColors[0]==6)? ballPrefabs[5]:  ballPrefabs[0]);
        go.transform.position = GetPos(TouchManager.instance.fireTransform, 1);
        Ball bl = go.GetComponent<Ball>();
        activeBalls.Add(bl);
        // The color is read before Remove0MyMovesColors pops it from the queue.
        bl.SetColor(BallColors[myMovesColors[0]],1);
        Remove0MyMovesColors();
        // The body is made non-kinematic before AddForce, because a kinematic body ignores the
        // force.
        bl._rigid.isKinematic = false;
        bl._rigid.AddForce(_force);
        Invoke("CheckForNewMove", 0.25f);
    }
    public void MergeBall(Ball bl1, Ball bl2)
    {
        // The merged ball takes the summed velocity of both parts and sits at their xz midpoint.
        Vector3 forceSum = bl1._rigid.velocity + bl2._rigid.velocity;
        Vector3 position = new Vector3((bl1.transform.position.x + bl2.transform.position.x) / 2f, 0.0f, (bl1.transform.position.z + bl2.transform.position.z) / 2f);
        // Values add and clamp to 1..5, e.g. 2 + 2 gives 4 and 3 + 4 gives 5.
        int mergeVal = Mathf.Clamp(bl1._value + bl2._value, 1, 5);
        // Both parts are deactivated before the new ball spawns at the same spot, and are removed
        // and destroyed further down.
        bl1.gameObject.SetActive(false);
        bl2.gameObject.SetActive(false);
        GameObject go = Instantiate(ballPrefabs[mergeVal - 1]);
        go.transform.position = GetPos(position, mergeVal);
        Ball bl = go.GetComponent<Ball>();
        // If bl1 has color index 6 the result takes bl2's color, otherwise bl1's.
        bl.SetColor((bl1._ballColor.colorIndex==6)?bl2._ballColor:bl1._ballColor, mergeVal);
        bl._rigid.isKinematic = false;
        bl._rigid.velocity = forceSum;
        activeBalls.Add(bl);
        PlayMergeAnim(go.transform);
        RemoveBallFromActiveList(bl1);
        RemoveBallFromActiveList(bl2);
        // A gap of more than 1300 ms resets the multiplier to 1 before scoring. E.g. a third merge
        // in quick succession at value 4 gives multiplier 3 and adds 9 × 4 = 36.
        mergeMultiplier += 1;
        System.DateTime mergeTime = System.DateTime.Now;
        double timeDiff = (mergeTime - lastMergedTime).TotalMilliseconds;
        if (timeDiff > 1300d)
        {
            mergeMultiplier = 1;
        }
        UImanager.instance.score += mergeMultiplier * mergeMultiplier * mergeVal;
        if (mergeMultiplier > 1)
            UImanager.instance.StartCoroutine("showMultimergeText", mergeMultiplier);
        lastMergedTime = mergeTime;
    }
    /// <summary>
    /// Removes the given ball and appends an explosion packet to the queue. If throwing is off at
    /// that moment, CheckForNewMove runs at once, so a queue that was empty is armed straight away.
    /// </summary>
    public void GiveFiveBallFromMerge(Ball bl)
    {
        RemoveBallFromActiveList(bl);
        List<int> returnList = BallPatternManager.instance.getBallsForExplosion(activeBalls);
        foreach (int val in returnList)
            AddMyMovesColors(val);
        UImanager.instance.StartCoroutine("PlayBonusAnim");
        if (!TouchManager.instance.canMakeNewThrow)
            CheckForNewMove();
    }
    void MakeReasonable6Pattern()
    {
        List<int> colorValues = new List<int>();
        for (int i = 0; i < 5; i++)
            colorValues.Add(0);
        for (int i = 0; i < activeBalls.Count; i++)
        {
            Ball bl1 = activeBalls[i];
            int colorIndex = bl1._ballColor.colorIndex;
            // Sums ball values per color 0–4 and logs the five totals.
            if (colorIndex >= 0 && colorIndex < 5)
                colorValues[colorIndex] += bl1._value;
        }
        for (int i = 0; i < 5; i++)
            Debug.Log(colorValues[i]);
    }
    /// <summary>
    /// Removes and destroys only the first match; nothing happens if the ball is not in the list.
    /// </summary>
    void RemoveBallFromActiveList(Ball bl)
    {
        for (int i = 0; i < activeBalls.Count; i++)
        {
            if (activeBalls[i] == bl)
            {
                activeBalls.RemoveAt(i);
                Destroy(bl.gameObject);
                break;
            }
        }
    }
    /// <summary>
    /// With shots left, tints the fire point with the next color and arms the throw. Otherwise it
    /// restarts IsGameOver, so only one wait runs at a time.
    /// </summary>
    public void CheckForNewMove()
    {

        if (myMovesColors.Count > 0)
        {
            firePointMaterial.color = BallColors[myMovesColors[0]].color;
            TouchManager.instance.canMakeNewThrow = true;
        }
        else
        {
            StopCoroutine("IsGameOver");
            StartCoroutine("IsGameOver");

        }
    }
    /// <summary>
    /// ballValue must be in 1..ballPositionsY.Count.
    /// </summary>
    public Vector3 GetPos(Transform initPos, int ballValue)
    {
        return new Vector3(initPos.position.x, ballPositionsY[ballValue - 1], initPos.position.z);
    }
    public Vector3 GetPos(Vector3 initPos, int ballValue)
    {
        return new Vector3(initPos.x, ballPositionsY[ballValue - 1], initPos.z);
    }
    /// <summary>
    /// Waits up to 30 × 0.1 s = 3 s for the queue to refill, e.g. from an explosion among moving
    /// balls. It then stops all balls, waits 0.1 s and checks again before ending the game.
    /// </summary>
    IEnumerator IsGameOver()
    {
        for (int i = 0; i < 30; i++)
        {
            yield return new WaitForSeconds(0.1f);
            if (myMovesColors.Count > 0)
            {
                CheckForNewMove(); yield break;
            }
        }
        for (int i = 0; i < activeBalls.Count; i++)
        {
            activeBalls[i]._rigid.velocity = Vector3.zero;
            activeBalls[i]._rigid.angularVelocity = Vector3.zero;
        }
        yield return new WaitForSeconds(0.1f);
        if (myMovesColors.Count <= 0)
        {
            Debug.Log("GameOver");
            UImanager.instance.GameOver();
        }
        else
            CheckForNewMove();

    }
    int mergeAnimIndex;
    /// <summary>
    /// Particles are reused round-robin, so a new merge can take over one that is still following
    /// an earlier ball.
    /// </summary>
    void PlayMergeAnim(Transform ballTransform)
    {
        MergeParticle pt = mergeParticles[mergeAnimIndex % mergeParticles.Count];
        pt.PlayMergeParticle(ballTransform);
        mergeAnimIndex++;
    }


}
