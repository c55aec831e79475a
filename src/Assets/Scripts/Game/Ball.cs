/*
 * Gives a ball its colour and value and, on contact, asks GameManager to merge it with a matching
 * ball. Balls with value 5 are handed to GameManager once they come to rest. The inMerge flag
 * marks both balls of a pair, so the mirrored collision on the other ball does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ball : MonoBehaviour
{
    public Material _material;
    public Rigidbody _rigid;
    public BallColor _ballColor;
    public int _value;

    public bool inMerge;

    private void Awake()
    {
        _material = GetComponent<MeshRenderer>().material;
        _rigid = GetComponent<Rigidbody>();
    }

    public void SetColor(BallColor color, int value)
    {
        // Clears the flag so a recoloured ball can merge again.
        inMerge = false;
        _ballColor = color;
        _value = value;
        _material.color = _ballColor.color;
        if (value == 5)
        {
            StartCoroutine(Destroy5());
        }

    }

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "balls")
        {
            var ball = other.gameObject.GetComponent<Ball>();
            if (ball.inMerge == true)
                return;
            // A colorIndex of 6 on this ball matches any colour except 5, and colour 5 never
            // merges. For example, a 6 hitting a 3 merges through the 6's own callback.
            if ((_ballColor.colorIndex == 6 || ball._ballColor.colorIndex == _ballColor.colorIndex)
                && _ballColor.colorIndex != 5 && ball._ballColor.colorIndex != 5)
            {
                ball.inMerge = true;
                inMerge = true;
                GameManager.instance.MergeBall(this, ball);
            }
        }
    }

    public IEnumerator Destroy5()
    {
        // Checks every 0.1 seconds, at most 25 times (about 2.5 seconds). The ball is handed over
        // as soon as its speed drops below 0.2, or after the last check if it never settles.
        for (int i = 0; i < 25; i++)
        {
            yield return new WaitForSeconds(0.1f);
            if(_rigid.velocity.magnitude < 0.2f)
            {
                GameManager.instance.GiveFiveBallFromMerge(this);
                yield break;
            }
        }
        GameManager.instance.GiveFiveBallFromMerge(this);
    }
}
