/*
 * Stores drop chances per swipe speed and exposes a scene singleton that applies pickup effects:
 * coins go to the bank and the current run, stamina goes to the player, and key parts go to a
 * saved count capped at three.
 */
using UnityEngine;

[System.Serializable]
public class ItemChance{
	public SwypeSpeed swypeType;
	public float chance;

	public ItemChance(SwypeSpeed swypeS,float chance){
		this.swypeType = swypeS;
		this.chance = chance;

	}
	/// <summary>
	/// Returns the first entry for the speed, or a new zero-chance entry, so callers never get
	/// null.
	/// </summary>
	public static ItemChance getChance(SwypeSpeed swypeSpeed,  ItemChance[] chances){
		for (int i=0; i<chances.Length; i++) {
			if(chances[i].swypeType == swypeSpeed){
				return chances[i];
			}
		}
		return new ItemChance(swypeSpeed,0);
	}
}

public class ItemJob : MonoHelper {

	public static ItemJob job{
		get;private set;
	}


	void Awake(){
	job = GetComponent<ItemJob>();
	}



	public void AddCoins(int coins){
		Bank.bank.CreditCoin(coins);
		GameController.instance.CurrentCoins += coins;
	}

	public void AddStamina(int stamina){
		Debug.Log("added stamina to the player");
		player.stamina += stamina;
	}



	public void AddKeyPart(){
		if(PlayerPrefs.GetInt("Keys", 0)<3){
			PlayerPrefs.SetInt("Keys", PlayerPrefs.GetInt("Keys", 0)+1);
		}
		

	}


	 

}
