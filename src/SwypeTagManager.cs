using UnityEngine;

/// <summary>
/// Classes each kill by the seconds the killed enemy lived (GameController.SwypeTimer), keeps the
/// speed for the loot roll, counts it in GameController.mySwypes and shows its tag.
/// </summary>
public class SwypeTagManager : MonoHelper
{
    public static SwypeSpeed lastSwypeSpeed = SwypeSpeed.Normal;

    [Header("Seconds an enemy may live for a fast or a normal kill")]
    public float FastLimit = 0.8f;
    public float NormalLimit = 1.6f;

    // In the order of GameController.Swypes: Fast, normal, slow.
    public GameObject[] Tags = new GameObject[3];

    public void TagAppear()
    {
        float seconds = gameController.SwypeTimer;
        GameController.Swypes swype;
        if (seconds <= FastLimit)
        {
            lastSwypeSpeed = SwypeSpeed.Fast;
            swype = GameController.Swypes.Fast;
        }
        else if (seconds <= NormalLimit)
        {
            lastSwypeSpeed = SwypeSpeed.Normal;
            swype = GameController.Swypes.normal;
        }
        else
        {
            lastSwypeSpeed = SwypeSpeed.Slow;
            swype = GameController.Swypes.slow;
        }
        gameController.mySwypes[(int)swype]++;
        for (int i = 0; i < Tags.Length; i++)
        {
            Tags[i].SetActive(i == (int)swype);
        }
    }
}
