using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes its own transform by up to amount for duration seconds, then puts it back.
/// </summary>
public class CameraShake : MonoBehaviour
{
    Vector3 restPosition;
    bool shaking;

    public void shakeit(float amount, float duration)
    {
        if (!shaking)
        {
            restPosition = transform.position;
        }
        StopAllCoroutines();
        StartCoroutine(Shake(amount, duration));
    }

    IEnumerator Shake(float amount, float duration)
    {
        shaking = true;
        for (float elapsed = 0; elapsed < duration; elapsed += Time.deltaTime)
        {
            transform.position = restPosition + new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0f);
            yield return null;
        }
        transform.position = restPosition;
        shaking = false;
    }
}
