/*
 * Chest screen that shows the player's coins and keys, and opens the chest only when exactly three
 * keys are held. The key count and reward flags live in PlayerPrefs and coins live in Bank.bank;
 * UpdateChest reloads both and recolours the key icons. Opening with three keys registers the
 * chest with GameController, clears the reward flags and resets RewardManager's FirstDate so the
 * daily timer restarts. OpenAnim then credits coins and counts the display up to the new total.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class OpenChest : MonoBehaviour {
    public Animator _Animator;
    public Animator _KeyAnim;
    public GameObject ShineWinChest;
    public int numberOfKeys;
    public Color Color_black;
    public ParticleSystem _partielces;
    public ParticleSystem _partielces_BGCoins;
    public int Coins;
    public Text CoinTextUI;
    public Button _backBT;
    public bool ChesisOpen;

    public Image[] keyImages = new Image[3];
    public Image[] keyImages_start = new Image[3];
	// Use this for initialization
	void Start () {
	    // One-time grant: on the first free run, keys are set to 0 and 50 coins are credited and
	    // saved. Setting FirstNoKey to 1 stops this from repeating.
	    if(PlayerPrefs.GetInt("FirstFree",1) == 1 && PlayerPrefs.GetInt("FirstNoKey",0) == 0)
	    {
            PlayerPrefs.SetInt("Keys",0);
            Bank.bank.CreditCoin(50);
            Bank.bank.SaveState();
            PlayerPrefs.SetInt("FirstNoKey",1);
	    }

        Coins = Bank.bank.coins;
        numberOfKeys = PlayerPrefs.GetInt("Keys", 0);
	}
    void Update()
    {
        // Shows Coins, the value CountTo animates, not the live bank total; "n0" adds group
        // separators for the current culture.
        CoinTextUI.text = Coins.ToString("n0");
        if (numberOfKeys == 3)
        {
            ShineWinChest.SetActive(true);
        }
        else if (ShineWinChest.activeSelf)
            ShineWinChest.SetActive(false);
    }

    public void _OpenChest()
    {
        ChesisOpen = true;
        // Any count other than 3 takes the closed path, including values above 3.
        if (numberOfKeys == 3)
        {
            GameController.instance.RegisterOpenChest();
            GameController.instance.hasReward = false;
            PlayerPrefs.SetInt("isReward", 0);
            PlayerPrefs.SetInt("FirstFree", 0);
            FindObjectOfType<RewardManager>().FirstDate = 0;
            _Animator.SetBool("CanOpen", true);
            PlayerPrefs.SetInt("Keys", 0);
            _KeyAnim.SetTrigger("Trigger");
        }
        else
        {
            _Animator.SetBool("CanOpen", false);
            _Animator.SetTrigger("Trigger");
        }
    }



    IEnumerator OpenAnim()
    {
        _Animator.SetTrigger("Trigger");
        // Clearing this makes RewardManager's next request cache a fresh reference date.
        PlayerPrefs.SetInt("FirstDate", 0);
        yield return new WaitForSeconds(0.2f);
        UpdateChest();
        yield return new WaitForSeconds(0.3f);
        // The integer Random.Range excludes its upper bound, so 25 to 74 coins are credited.
        Bank.bank.CreditCoin(Random.Range(25, 75));
        PlayParticles();
        StartCoroutine(CountTo(Bank.bank.coins));
        // The back button comes back after 2 s, the same length as CountTo's count.
        Invoke("enableBack",2);
    }
    void enableBack()
    {
        _backBT.interactable = true;
    }
    

    public void CloseChest()
    {
        ChesisOpen = false;
        _Animator.SetBool("CanOpen", false);
        _Animator.SetTrigger("Trigger");

    }

    public void UpdateChest()
    {
        numberOfKeys = PlayerPrefs.GetInt("Keys", 0);
        Coins = Bank.bank.coins;
        UpdateStartChes();
        for (int i = 0; i < keyImages.Length; i++ )
        {

            // Icons at index numberOfKeys and above turn dark; with 2 keys, indices 0 and 1 are
            // white and index 2 is dark.
            if (i > numberOfKeys - 1)
            {
                keyImages[i].color = Color_black;
            }
            else
            {
                keyImages[i].color = Color.white;
            }
        }
    }
    public void UpdateStartChes()
    {
        numberOfKeys = PlayerPrefs.GetInt("Keys", 0);

        // Bounded by keyImages.Length, so keyImages_start needs at least as many entries.
        for (int i = 0; i < keyImages.Length; i++)
        {

            if (i > numberOfKeys - 1)
            {
                keyImages_start[i].color = Color_black;
            }
            else
            {
                keyImages_start[i].color = Color.white;
            }
        }
    }
    public void PlayParticles()
    {
        _partielces.Play();
        _partielces_BGCoins.Play();
    }
    public void PlayParticlesBG()
    {
        _partielces_BGCoins.Play();
    }
    private IEnumerator CountTo(int target)
    {
        int start = Coins;
        for (float timer = 0; timer < 2f; timer += Time.deltaTime)
        {
            float progress = timer / 2f;
            Coins = (int)Mathf.Lerp(start, target, progress);
            yield return null;
        }
        // The loop exits before progress reaches 1, so this sets the exact target; counting from
        // 100 to 150 shows 125 at the 1 s mark.
        Coins = target;


    }
}
