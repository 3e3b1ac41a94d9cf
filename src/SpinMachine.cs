/*
 * Runs a coin-priced slot machine whose prizes are coin payouts or medals toward skins, where
 * three medals unlock a skin. Spin acts in two steps keyed on whether buttonText[0] is active: the
 * first press charges the price, draws a random reward from the filtered list and starts the
 * animation; the next press, after UnSpin re-enables the button, plays the payout effects, drops
 * completed skins and resets the buttons. Medal counts live in player prefs per skin index and
 * drive the price.
 */
using UnityEngine;
using System.Collections.Generic;


using UnityEngine.UI;
using UnityEngine.Analytics;

public class SpinMachine : MonoBehaviour {

	[System.Serializable]
	public class RewardItem{
		public string name;
		public Sprite rewardIcon;
		public GameObject RewardOBJ;
		public int GivenCoins;
		public int  characterIndex = -1;
	}

	public Transform SkinParent;
	public Button SpinButton , BackButton;
	public Animator MachineAnim;
	public Image CoinRewardOBJ;
	public int CurrentReward;
	public RewardItem[] Rewards = new RewardItem[5];

	public List<RewardItem> _RewardItems = new List<RewardItem>();

	public ParticleSystem _partielces; 
	public AudioSource CoinSound , SpinSound, MachineWin;
	public GameObject[] buttonText = new GameObject[2];

	public float CurrentPrice;
	public float MinimunPrice = 100;

	public float TotalItemsCount = 9;
	public float OwnItemsCoun = 3;

	bool CanOpenCharaSelect;
	public int SkinIndex;
	public Sprite[] RewardSprites = new Sprite[4];

	void Start(){
		RecalculatePrices();
		if(Bank.bank.coins < CurrentPrice)
		{
			SpinButton.interactable = false;
		}

		UpdateRewardList();

	}

	public void UpdateRewardList(){
		_RewardItems.Clear();
		for (int i = 0; i < Rewards.Length; i++) {
			// A characterIndex of -1 marks a non-skin reward, which is always listed; a skin
			// reward is listed only while it has fewer than three medals.
			if(Rewards[i].characterIndex > -1){
				Debug.Log("reward: " + i+" Rname: "+ Rewards[i].name + " medals:"+ PlayerPrefs.GetInt("Skin_coins_" + Rewards[i].characterIndex  ,0));
				if(PlayerPrefs.GetInt("Skin_coins_" + Rewards[i].characterIndex  ,0) < 3){
					_RewardItems.Add(Rewards[i]);
				}
			}else{
				_RewardItems.Add(Rewards[i]);
			}

		}

		RecalculatePrices();


	}

	public void RecalculatePrices(){

		// totalcount of all skins
		int Mytotalcoins = 0;
		// Counts medals for children 1 through childCount-2, skipping the first and last child,
		// and allows three medals for each.
		for (int i = 1; i < SkinParent.childCount -1; i++) {
			Mytotalcoins += PlayerPrefs.GetInt("Skin_coins_" + i, 0);

		}
		TotalItemsCount =3 * (SkinParent.childCount-2);
		OwnItemsCoun = Mytotalcoins;

		float owned =OwnItemsCoun / TotalItemsCount;

		float MyTotalMinimumPrice = OwnItemsCoun * MinimunPrice;

		// The price grows quadratically with the medals owned: with 9 possible medals and 3 owned,
		// owned is 1/3, so 300 × 1/3 + 100 gives 200.
		CurrentPrice = MyTotalMinimumPrice * owned + MinimunPrice;

		CurrentPrice = Mathf.RoundToInt(CurrentPrice);


		buttonText[0].GetComponent<Text>().text = CurrentPrice.ToString("n0");

		buttonText[2].GetComponent<Text>().text = CurrentPrice.ToString("n0");

	}

	void Update(){
		// Re-enables spinning once coins reach the price while the insufficient-funds label,
		// buttonText[2], is showing.
		if(Bank.bank.coins >= CurrentPrice && buttonText[2].activeSelf)
		{
			buttonText[0].SetActive(true);
			buttonText[2].SetActive(false);
			SpinButton.interactable= true;
		}
	}


	public void Spin()
	{
		if(buttonText[0].activeSelf){
			if(Bank.bank.coins >= CurrentPrice)
			{
				SpinSound.Play();
				// Random.Range with ints excludes the upper bound, so any listed reward can be
				// drawn; an empty list yields index 0, which the indexing below would throw on.
				CurrentReward = Random.Range(0, _RewardItems.Count);
				Analytics.CustomEvent("Machine Spin");


				Bank.bank.UseCoins(Mathf.FloorToInt(CurrentPrice));
				Bank.bank.SaveState();

				FindObjectOfType<UIManager>().SendMessage("CountSlotmachine", Bank.bank.coins,SendMessageOptions.DontRequireReceiver);
				if(_RewardItems[CurrentReward].GivenCoins > 0){
					// Coin rewards pay by tier relative to the price: 50 gives back 70 to 90
					// percent, and 100 gives 110 to 130 percent, so at a price of 200 that is
					// 140–180 or 220–260 coins. The SaveState and SkinManager update below run for
					// any positive GivenCoins.
					if(_RewardItems[CurrentReward].GivenCoins == 50)
					Bank.bank.CreditCoin((int)Random.Range(CurrentPrice * 0.7f, CurrentPrice * 0.9f));

					else if(_RewardItems[CurrentReward].GivenCoins == 100)
						Bank.bank.CreditCoin((int)Random.Range(CurrentPrice * 1.1f, CurrentPrice * 1.3f));
						Bank.bank.SaveState();
						FindObjectOfType<SkinManager>().SendMessage("UpdateCurrentcoins", Bank.bank.coins);
				}

				if(_RewardItems[CurrentReward].characterIndex > -1)
				{
					SkinIndex = _RewardItems[CurrentReward].characterIndex;
					// A medal is added only below three; reaching exactly three registers the skin
					// with GameController and marks the skin panel to open after the payout step.
					if(PlayerPrefs.GetInt("Skin_coins_" + SkinIndex,0) < 3){
						PlayerPrefs.SetInt("Skin_coins_" + SkinIndex, PlayerPrefs.GetInt("Skin_coins_" + SkinIndex,0)+1);
						FindObjectOfType<SkinManager>().SendMessage("PrepareCoinAnim", SkinIndex);
						Debug.Log("Index Send: " + SkinIndex);
						if(PlayerPrefs.GetInt("Skin_coins_" + SkinIndex,0) ==3)
						FindObjectOfType<GameController>().SendMessage("RegisterSkin", SkinIndex);
						CanOpenCharaSelect = true;

					}
					FindObjectOfType<SkinManager>().SendMessage("UpdateSkins");

				}



				MachineAnim.SetTrigger("Trigger");
				SpinButton.interactable = false;
				BackButton.interactable = false;
				buttonText[0].SetActive(false);
				buttonText[3].SetActive(true);
				// icon
				CoinRewardOBJ.sprite = _RewardItems[CurrentReward].rewardIcon;

			}
		}else {

			if(_RewardItems[CurrentReward].GivenCoins>0){
				GameController.instance.flash(false);
				_partielces.Play();
				}

			// if the reward is a character ...
			if(_RewardItems[CurrentReward].characterIndex > -1){
				// Repricing here makes the next spin reflect the new medal, and a completed skin
				// is removed so it cannot be drawn again.
				RecalculatePrices();
				Debug.Log(  _RewardItems[CurrentReward].name);
				if(PlayerPrefs.GetInt("Skin_coins_" + SkinIndex,0) ==3)
					_RewardItems.Remove(_RewardItems[CurrentReward]);
			}

			// retart the machine
			MachineAnim.SetTrigger("Trigger");
			buttonText[0].SetActive(true);
			buttonText[1].SetActive(false);
			// When the new price is unaffordable, the insufficient-funds label replaces the spin
			// label until Update sees enough coins.
			if(Bank.bank.coins <CurrentPrice)
			{
				SpinButton.interactable = false;
				buttonText[0].SetActive(false);
				buttonText[2].SetActive(true);
			}

			BackButton.interactable = true;
			if(CanOpenCharaSelect) {
				FindObjectOfType<UIManager>().SendMessage("OpenSkins",SendMessageOptions.DontRequireReceiver);
				CanOpenCharaSelect = false;
			}

			FindObjectOfType<UIManager>().SendMessage("CountSlotmachine", Bank.bank.coins, SendMessageOptions.DontRequireReceiver);
		}
		FindObjectOfType<UIManager>().SendMessage("GameOverPrizeChecker", SendMessageOptions.DontRequireReceiver);

	}

	public void PlaySoundCoin(){
		CoinSound.Play();
	}


	public void _SoundMachineWin(){
		MachineWin.Play();
	}

	public void UnSpin(){
		
		SpinButton.interactable = true;
		buttonText[1].SetActive(true);
		buttonText[3].SetActive(false);
	}
}
