/*
 * Shows a merge effect scaled to five times the merged ball and follows that ball for two seconds,
 * then parks it offscreen at −100 on each axis. Calling it again restarts the timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MergeParticle : MonoBehaviour
{
    Transform follow;
    public void PlayMergeParticle(Transform ballTransform)
    {
        transform.localScale = ballTransform.localScale * 5f;
        StopCoroutine("AnimTime");
        follow = ballTransform;
        StartCoroutine("AnimTime");
    }
    IEnumerator AnimTime()
    {
        float time = 0;
        do
        {
            time += Time.deltaTime;
            // A destroyed ball ends the loop at once.
            if (follow != null)
                transform.position = follow.position + new Vector3(-0.0075f, follow.localScale.y / 2f - 0.01f, follow.localScale.z / (-2f));
            else
                time = 60;
            yield return new WaitForEndOfFrame();
        } while (time < 2f);
        transform.position = Vector3.one * (-100);
    }

}
