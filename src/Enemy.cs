/*
 * Enemy that drifts left while the shared GameController.Scroll flag is on, takes its sprite, tint
 * and weakness from an EnemyType through BecomeType, and plays out a fight result through
 * VsResultCallback. When isWinner is false, the callback's coroutine drops loot, flashes, plays
 * the hit sound, starts the death animation, shakes and asks EnemyManager for the next enemy.
 * StopScroll and StartScroll flip the same static flag, so they stop or resume every scrolling
 * object at once.
 */
using UnityEngine;
using System.Collections;

public class Enemy : MonoHelper {

	public AudioClip EnemyHit;
	public AudioSource EnemyAudioSource;
	public GameController Controllel;
	public string debilidad;
	SpriteRenderer spriteRender;
	Animator animator;
    public EnemyType myType;
    /// <summary>
    /// Never reset, so every scrolling frame adds 1.5 units/s to the speed; after 10 scrolling
    /// frames the enemy moves left at 15 units per second.
    /// </summary>
    float x = 0;


	// Use this for initialization
	void Start () {

		getSpriteRender ();
		animator = GetComponent<Animator>();

	}
	void Update()
	{
        if (GameController.Scroll)
        {
            x += 1.5f;
            transform.position -= new Vector3(x, 0, 0) * Time.deltaTime;
        }
	}

	public void Anim()
	{
		animator.SetBool ("Attack",true);
	}
    
	public void VsResultCallback(bool isWinner) {
		StartCoroutine (_VsResultCallback (isWinner));
	}

	IEnumerator _VsResultCallback(bool isWinner) {
		Anim ();

        yield return new WaitForSeconds(0.21f);
		if (!isWinner) {

              Item item = lootManager.GetItem(SwypeTagManager.lastSwypeSpeed);
            if (item != null)
            {
                Instantiate(item.gameObject, new Vector3(1.2f, 1, 0), Quaternion.identity);
            
        }

            spriteRender.material.SetFloat("_ShineWidth", 1);
   			if (EnemyAudioSource) {
   				EnemyAudioSource.PlayOneShot(EnemyHit);
   			}


			animator.SetBool ("Death",true);
		
			shaker.shakeit (0.1f, 0.05f);
			FindObjectOfType<EnemyManager> ().InstantiateEnemy ();
		}


	}
	
	public void BecomeType(EnemyType type) {
		// myType must be assigned before setColor runs, because setColor reads the tint from
		// myType.fxColor rather than from its color argument.
		myType = type;
		setColor (type.fxColor,type.sprite);
		setDebilidad (type.debilidad);
        spriteRender.sprite = type.sprite;
	}
	void setDebilidad(string d){

		debilidad = d;
	}

   void setColor(Color color, Sprite sprite)
    {
        // BecomeType can run before Start, so the renderer is fetched here on demand.
        getSpriteRender();
        spriteRender.sprite = sprite;
        // sharedMaterial is the material asset itself, so the tint applies to every renderer that
        // shares it, not only this enemy's first child.
        this.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.SetColor("_TintColor", myType.fxColor);
    }

	void getSpriteRender()
	{
		if (spriteRender == null) {
			spriteRender = GetComponent<SpriteRenderer> ();

		}
	}
    
	public void StopScroll()
	{

		GameController.Scroll = false;
	}

	public void StartScroll()
	{

		GameController.Scroll = true;
	}

    public void SelfDestroy()
    {
        Instantiate(myType.DeathPrefab,transform.position, transform.rotation);
        Destroy(gameObject);
    }

}
