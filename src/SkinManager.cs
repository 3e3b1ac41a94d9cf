/*
 * Builds the skins screen from PlayerPrefs. Start runs UpdateSkins, which shows each skin's
 * "Skin_coins_" piece count as count/3. It enables the skin's button for index 0 or for a count of
 * exactly 3. The other methods show or hide a skin's new-piece mark, or show the coin total with
 * group separators.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The skins screen: a skin's button is unlocked for skin 0 or once its 3 pieces
/// ("Skin_coins_N") are collected.
/// </summary>
public class SkinManager : MonoBehaviour
{
    public Button[] SkinButtons = new Button[4];
    public Text[] SkinPieces = new Text[4];
    public GameObject[] NewPieceMarks = new GameObject[4];
    public Text CoinsText;

    void Start()
    {
        UpdateSkins();
    }

    public void UpdateSkins()
    {
        // The loop runs over SkinButtons' length, so SkinPieces needs at least as many entries.
        for (int i = 0; i < SkinButtons.Length; i++)
        {
            int pieces = PlayerPrefs.GetInt("Skin_coins_" + i, 0);
            SkinButtons[i].interactable = i == 0 || pieces == 3;
            SkinPieces[i].text = pieces + "/3";
        }
    }

    public void PrepareCoinAnim(int index)
    {
        NewPieceMarks[index].SetActive(true);
    }

    public void UnprepareCoinnim(int index)
    {
        NewPieceMarks[index].SetActive(false);
    }

    public void UpdateCurrentcoins(int coins)
    {
        CoinsText.text = coins.ToString("n0");
    }
}
