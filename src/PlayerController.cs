/*
 * Controls the player character. Each frame while the game is playing, it clamps and drains
 * stamina, reporting exhaustion to the game controller, and turns the first touch's swipe into an
 * attack animation index: 1 right, 2 up, 3 down. Game start, restart and enemy-defeat handlers are
 * subscribed in OnEnable and removed in OnDisable. The public SendAttack methods forward a
 * direction string to the game controller, and the scroll methods toggle the shared
 * GameController.Scroll flag.
 */
using UnityEngine;

public class PlayerController : MonoHelper {
	public Sprite[] Sprites = new Sprite[4];

	[Header("Player Stamina Configuration")]
	public float stamina  ;
	public float maxStamina ;
	public float staminaDecreaseRate ;


	public bool CanSwype = true;

	private SpriteRenderer SpriteRender;
	public Animator _animator;

	public Sprite deadSprite;

	public Vector2 TouchDelta;

	public GameObject[] SwypesSwypes = new GameObject[3];
	public RuntimeAnimatorController[] Controllers = new RuntimeAnimatorController[2];

	public AudioClip SwordSound, DeathSound;
	AudioSource audioSource;
	public EnemyManager EnManager;

	/// <summary>
	/// Ratio of stamina to maximum, normally 0 to 1; a non-positive maximum logs an error and
	/// yields 0.
	/// </summary>
	public float staminaPercent{
		get{
			if(maxStamina>0)
				return stamina  / maxStamina;
			else{
				Debug.LogError("Invalid MaxStamina value. Value Must be greather than 0");
				return 0;
			}
		}
	}


	


	void OnEnable(){
		
		EventManager.OnGameStart += OnGameStart;
		EventManager.OnEnemyDefeaten += OnEnemyDefeaten;
		EventManager.OnGameRestart += GameRestart;
	}

	/// <summary>
	/// Unlike GameRestartfromGO, this blocks swiping and clears StartGame, so input waits for
	/// OnGameStart.
	/// </summary>
	void GameRestart(){
		CanSwype = false;
		_animator.SetBool("Death",false);
		_animator.SetBool("StartGame",false);
		_animator.SetTrigger("Restart");


	}

	public void GameRestartfromGO()
	{
		CanSwype = true;
		_animator.SetBool("Death",false);
		_animator.SetTrigger("Restart");

	}
	
	void OnDisable(){
		
		EventManager.OnGameStart -= OnGameStart;
		EventManager.OnEnemyDefeaten -= OnEnemyDefeaten;
		EventManager.OnGameRestart -= GameRestart;
	}

	void OnGameStart(){
		_animator.SetBool("Death",false);
		_animator.SetBool("StartGame",true);
		CanSwype = true;

	}
	void OnEnemyDefeaten(EnemyType enemy){
		// Restores 0.8 seconds' worth of drain: with a rate of 10 per second, each defeat adds 8.
		stamina+= 0.8f*staminaDecreaseRate;
	}

	void Start () {
		_animator = GetComponent<Animator>();
		audioSource = GetComponent<AudioSource>();
		// The saved skin index must be a valid index into Controllers.
		_animator.runtimeAnimatorController =Controllers[PlayerPrefs.GetInt("Skin",0)];
	}
	
	// Update is called once per frame
	void Update () {

		if(gameController.playing ){
			StaminaControl();
			SwypeControl();

		}



	}
	void StaminaControl(){
		// Clamping first trims refills above the maximum before this frame's drain.
		if(stamina > maxStamina ){
			stamina = maxStamina;
		}

		// Stamina does not drain during the tutorial; once it is 0 or less, OutOfStamina is called
		// on every frame while playing stays true.
		if(stamina > 0 ){
			if(!EnManager.Tutorial){
				stamina -= staminaDecreaseRate * Time.deltaTime;
			}

		}else{
			gameController.OutOfStamina();
		}


	}

	void KeyBoardControl(){
		// commands Am to kayboard
		if(Input.GetKey(KeyCode.RightArrow))
		{
			if(!EnManager.Tutorial){
				_animator.SetInteger("IsAttacking",1);

			} else if (gameController.Score == 0 || gameController.Score <3){
				_animator.SetInteger("IsAttacking",1);
			}
		}
		if(Input.GetKey(KeyCode.UpArrow))
		{
			if(!EnManager.Tutorial){
				_animator.SetInteger("IsAttacking",2);

			} else if (gameController.Score >2 && gameController.Score < 6){
				_animator.SetInteger("IsAttacking",2);
			}
		}
		if(Input.GetKey(KeyCode.DownArrow))
		{
			if(!EnManager.Tutorial){
				_animator.SetInteger("IsAttacking",3);

			} else if (gameController.Score > 5 && gameController.Score <9){
				_animator.SetInteger("IsAttacking",3);
			}
		}

		CanSwype = false;
	}

	void SwypeControl(){

		// commands Am to touch screen
		if (Input.touchCount > 0 ) {
			TouchDelta = Input.GetTouch (0).deltaPosition;
			if(Input.GetTouch(0).phase == TouchPhase.Moved && CanSwype){
				// Moves with a squared length of 1 or less are ignored, and the larger axis
				// decides the direction; a perfectly diagonal move matches neither branch.
				if(TouchDelta.sqrMagnitude > 1)
				{
					if(Mathf.Abs(TouchDelta.x) > Mathf.Abs(TouchDelta.y))
					{
						if(TouchDelta.x>0){
							
							
							// In the tutorial each direction only works inside its score band:
							// right below 3, up from 3 to 5, down from 6 to 8.
							if(!EnManager.Tutorial){
								SetAnimation(1);
								
							} else if (gameController.Score == 0 || gameController.Score <3){
								SetAnimation(1);
							}
						}
						// A leftward swipe plays nothing but still uses up the swipe.
						CanSwype = false;
					}
					if(Mathf.Abs(TouchDelta.y) > Mathf.Abs(TouchDelta.x))
					{
						if(TouchDelta.y>0){
							
							
							if(!EnManager.Tutorial){
								SetAnimation(2);
								
							} else if (gameController.Score > 2 && gameController.Score <6){
								SetAnimation(2);
							}
						}else{
							
							
							if(!EnManager.Tutorial){
								SetAnimation(3);
								
							} else if (gameController.Score > 5 && gameController.Score <9){
								SetAnimation(3);
							}
						}
						
						CanSwype = false;
					}
				}
			}
		} else{
			// Swiping is re-armed only when no finger touches the screen, so each touch gives at
			// most one attack.
			CanSwype = true;
		}
	}

	/// <summary>
	/// Counts the attack on the game controller before passing the direction to VS.
	/// </summary>
	public void SendAttack(string direction){
		gameController.number_ ++;
		gameController.VS (direction);
	}
	public void SendAttack_Right(){
		SendAttack("Right");
	}
	
	public void SendAttack_Up(){
		SendAttack("Up");
	}
	
	public void SendAttack_Down(){
		SendAttack("Down");

	}

	public void RestoreSprite(){
		_animator.SetInteger("IsAttacking",0);
	}
	

	public void PlayerDeath(){
		StopScroll();
		_animator.SetInteger("IsAttacking",0);
		_animator.SetTrigger("DeathTrigger");
		_animator.SetBool("Death",true);
		audioSource.PlayOneShot(DeathSound);
		GameController.Scroll = false;
		
		
	}

	public void StopScroll(){
		GameController.Scroll = false;
	}

	public void StartScroll(){
		// Scrolling does not resume once the game is over.
		if(!gameController.GameOver){
			GameController.Scroll = true;
		}
	}

	public void PlaySword(){
		GetComponent<AudioSource>().PlayOneShot(SwordSound);
	}

	public void StopDeathANim(){	}


	void SetAnimation (int animationIndex) {
		_animator.SetInteger("IsAttacking",animationIndex);
	}

	public void SetSkin( int Index){
		// FindObjectOfType returns null when no SkinManager or UIManager is in the scene, so the
		// messages below need both to be present.
		_animator.runtimeAnimatorController = Controllers[Index]; 
		PlayerPrefs.SetInt("Skin",Index);
			FindObjectOfType<SkinManager>().SendMessage("UpdateSkins");
			FindObjectOfType<SkinManager>().SendMessage("UnprepareCoinnim",Index);
			FindObjectOfType<UIManager>().SendMessage("CloseSkins");


	}
}
