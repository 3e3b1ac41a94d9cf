/*
 * Chooses an item drop by weighted random roll. Awake builds, for every swipe speed, a list of all
 * item indexes sorted by ascending chance for that speed, and GetItem relies on that list. Below
 * 35 percent stamina, on a passed coin flip and a fast swipe, an emergency roll over flagged items
 * is tried first; if it picks nothing, the normal roll for the given speed runs. GetKeypart spawns
 * the key-part prefab only while a reward is pending and fewer than three keys are saved.
 */
using UnityEngine;
using System.Collections.Generic;

public class LootManager : MonoHelper {


	public Item[] itemList ;
	public Item Keypart;

	public Item GetItem(SwypeSpeed swypeSpeed= SwypeSpeed.Normal){
		float totalChance = 0;
		float RandomRoll = 0;
		List<Item> emergencyConsideration = new List<Item> ();


		if (player.stamina*100/ player.maxStamina < 35) {
				if(Random.value*100 <= 50){
				Debug.Log("Emergency HELP");
				if(swypeSpeed == SwypeSpeed.Fast){

					foreach(Item i in itemList ){
						if(i.useEmergencyChance){
							totalChance+=i.emergencyChance;
							emergencyConsideration.Add(i);
						}
					}

					emergencyConsideration.Sort(delegate (Item a, Item b){
						return a.emergencyChance.CompareTo(b.emergencyChance);
					});




					// Totals below 100 are raised to 100, and the remainder becomes a chance of no
					// emergency pick.
					totalChance = totalChance<100?100:totalChance;
					RandomRoll = Random.value*totalChance;

					for(int i = 0 ; i < emergencyConsideration.Count  ; i++){
						float iChance = emergencyConsideration[i].emergencyChance;
						if(RandomRoll<iChance){

							return emergencyConsideration[i];
						}
						RandomRoll -= iChance;
					}
				}
			}
		}



		// The normal roll has its own total, without the emergency chances.
		totalChance = 0;
		foreach(int x in _itemListIndexs[swypeSpeed]){
			totalChance += itemList[x].getChance(swypeSpeed).chance;
		}

		totalChance = totalChance<100?100:totalChance;
		RandomRoll = Random.value*totalChance;

		// obtaining the Item
		for(int  i = 0 ; i < _itemListIndexs[swypeSpeed].Count  ; i++){

			// The roll walks the ascending list, subtracting each chance in turn: with chances 20
			// and 30 in a range of 100, a roll of 35 becomes 15 and picks the second item, while a
			// roll of 70 passes both and returns null.
			float iChance = itemList[_itemListIndexs[swypeSpeed][i]].getChance (swypeSpeed).chance;
			if(RandomRoll<iChance){
				return itemList[_itemListIndexs[swypeSpeed][i]];
			}
			RandomRoll -= iChance;
		}
		return null;
	}

	public Dictionary<SwypeSpeed,List<int>> _itemListIndexs;
	void SetUp(){
		_itemListIndexs = new Dictionary<SwypeSpeed, List<int>>();
		// With an empty itemList no speed keys are added, so the dictionary lookup in GetItem
		// would throw.
		if(itemList.Length>0){
			// obttaining important Items indexes
			foreach(SwypeSpeed swypeSpeed in System.Enum.GetValues(typeof(SwypeSpeed))){

				List<int> indexs = new List<int>();
				foreach(Item i in itemList){
					int index = System.Array.FindIndex(itemList, x=>x==i);
					indexs.Add(index);
				}
				_itemListIndexs.Add(swypeSpeed,indexs);
			}

			//sorting the items Indexes 
			foreach(SwypeSpeed swypeSpeed in System.Enum.GetValues(typeof(SwypeSpeed)))
			_itemListIndexs[swypeSpeed].Sort(delegate(int x, int y) {
				return itemList[x].getChance(swypeSpeed).chance.CompareTo(itemList[y].getChance(swypeSpeed).chance);

			});
		}

	}
	void Awake(){
		SetUp();
	}

	public void GetKeypart()
	{
		if(GameController.instance.hasReward&& PlayerPrefs.GetInt("Keys", 0)<3)
		{
			Instantiate(Keypart,new Vector3(1.2f,1,0),Keypart.transform.rotation);
		}
	}
}
