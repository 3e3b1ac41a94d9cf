using UnityEngine;

/// <summary>
/// The coin wallet, reached through the static bank; SaveState keeps the coins in PlayerPrefs.
/// </summary>
public class Bank : MonoBehaviour
{
    public static Bank bank { get; private set; }

    public int coins;

    void Awake()
    {
        bank = GetComponent<Bank>();
        coins = PlayerPrefs.GetInt("Coins", 0);
    }

    public void CreditCoin(int amount)
    {
        coins += amount;
    }

    public void UseCoins(int amount)
    {
        coins -= amount;
    }

    public void SaveState()
    {
        PlayerPrefs.SetInt("Coins", coins);
    }
}
