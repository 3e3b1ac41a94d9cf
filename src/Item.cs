/*
 * An item spawned into the scene applies its effect once, in Start, by sending message with value
 * to ItemJob.job, then drifts upward with growing speed and destroys itself after 1.5 seconds.
 * chances holds a weight per swipe speed that getChance looks up, and the equality operators
 * compare items by content.
 */
using UnityEngine;

public class Item : MonoBehaviour
{

    public string name;
    public string message;
    public int value;

    public bool useEmergencyChance;
    public float emergencyChance;

    public ItemChance[] chances = new ItemChance[]{
                                    new ItemChance(SwypeSpeed.Slow, 0f),
                                    new ItemChance(SwypeSpeed.Normal, 0f),
                                    new ItemChance(SwypeSpeed.Fast, 0f)
                                };


    private float time = 0f;
    // Use this for initialization
    void Start () {
        ApplyEffects();
    }
	
	// Update is called once per frame
	void Update () {
        time += 1f * Time.deltaTime;
        // Speed equals elapsed time, so the item rises about 1.1 units over its 1.5 s life.
        transform.position += Vector3.up * (1f * time * Time.deltaTime);
        if (time >= 1.5f)
        {
            DestroyImmediate(gameObject);
        }
        
    }

    void ApplyEffects()
    {
        Debug.Log("Using " + name);
        ItemJob.job.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
    }

    public ItemChance getChance(SwypeSpeed swypeSpeed)
    {

        for(int i = 0; i < chances.Length; i++)
        {
                
            if(chances[i].swypeType == swypeSpeed)
            {

                return chances[i];
            }
        }

        // A speed missing from chances yields a zero chance instead of null.
        return new ItemChance(swypeSpeed, 0);
    }

    public static bool operator ==(Item i1, Item i2)
    {
        if (System.Object.ReferenceEquals(i1, i2))
        {
            return true;
        }

        if (((object) i1 == null) || ((object) i2 == null))
        {
            return false;
        }

        // chances is compared by reference, so equal items must share the same array.
        return i1.name == i2.name && i1.value == i2.value && i1.message == i2.message && i1.chances == i2.chances;
    }

    public static bool operator !=(Item i1, Item i2)
    {
        return !(i1 == i2);
    }
}
