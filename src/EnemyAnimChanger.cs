/*
 * Copies isAttack and AnimNumber into the Animator's Attack and Color parameters once at Start;
 * later changes to these fields are not applied.
 */
using UnityEngine;

public class EnemyAnimChanger : MonoBehaviour {

    public int AnimNumber;
    public bool isAttack;
	// Use this for initialization
	void Start () {

        GetComponent<Animator>().SetBool("Attack",isAttack);
        GetComponent<Animator>().SetInteger("Color", AnimNumber);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
