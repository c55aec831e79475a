// Small working replacement for iTween, which can't be had here: only MoveTo, which slides an object
// to a position over that many seconds of game time.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.StartCoroutine(tween.Move(position, time));
    }

    IEnumerator Move(Vector3 position, float time)
    {
        Vector3 start = transform.position;
        for (float elapsed = 0f; elapsed < time; )
        {
            yield return null;
            elapsed += Time.deltaTime;
            transform.position = start + (position - start) * Mathf.Clamp(elapsed / time, 0f, 1f);
        }
        Destroy(this);
    }
}
