/*
 * While the left mouse button is held, a scene object named "TrailP" is found and then moved each
 * frame to a point grabDistance along the camera ray under the cursor, with the sparks object
 * shown. Releasing the button hides sparks and clears grabbed.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public partial class trailManager : MonoBehaviour
{
    public ParticleSystem sparks;
    public Transform grabbed;
    public float grabDistance;
    public Hashtable objtrl;
    public int pcount;
    public int maxtouches;
    public int pmaxtouches;
    public bool milktouch;
    public float lasttime;

    public trailManager() => grabDistance = 10f;

    // Use this for initialization
    public virtual void Start() {
        objtrl = new Hashtable();
        pcount = 0;
        sparks.gameObject.active = false;
        maxtouches = 1;
        milktouch = false;
        lasttime = Time.time;
        pmaxtouches = maxtouches;
    }

    // Update is called once per frame
    public virtual void Update() {

        UpdateHoldDrag();

        // maxtouches is rederived from milktouch every frame, so other writes to it last only
        // until the next Update.
        if (milktouch == false)
            maxtouches = 1;
        else
            maxtouches = 5;

        // The three seconds count from lasttime, which is set only in Start and here.
        if (milktouch == true && (Time.time - lasttime >= 3)) {
            print("stopped ...");
            maxtouches = 1;
            milktouch = false;
            lasttime = Time.time;
        }
    }

    public virtual void UpdateHoldDrag() {
        if (Input.GetMouseButton(0)) // if left button held
            if (grabbed) // If we are dragging something
                OldDrag(); // Drag it
            else
                Grab(); // Else lets grab something
        else {
            sparks.gameObject.active = false;
            grabbed = null;
        }
    }

    public virtual void Grab() => grabbed = GameObject.Find("TrailP").transform;

    public virtual void OldDrag() {
        sparks.gameObject.active = true;
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition); // Get the ray from the mouse (or w/e)

        // With ray origin (0,1,-10), direction (0,0,1) and distance 10, the object lands at
        // (0,1,0).
        grabbed.position = ray.origin + ray.direction * grabDistance;
    }

    public virtual void Main() { }
}
