using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screens: start, game over and skins panels, the swipe hint, the slot machine's coins, the
/// prize mark and, while playing, the stamina bar.
/// </summary>
public class UIManager : MonoHelper
{
    public GameObject StartPanel;
    public GameObject GameOverPanel;
    public GameObject SkinsPanel;
    public Text SlotMachineCoins;
    public GameObject PrizeMark;

    // In the order of GameController.SwypeTextures.
    static readonly string[] Directions = { "Right", "Up", "Down" };

    void Update()
    {
        if (gameController.playing)
        {
            gameController.StaminaBar.fillAmount = player.staminaPercent;
        }
    }

    public void SetSwypeIndicatorDirection(string direction)
    {
        Image indicator = gameController.SwypeUIIndicator.GetComponent<Image>();
        indicator.sprite = gameController.SwypeTextures[System.Array.IndexOf(Directions, direction)];
    }

    public void GoToStarscreen()
    {
        StartPanel.SetActive(true);
        GameOverPanel.SetActive(false);
    }

    /// <summary>
    /// The continue button after a game over: a rewarded video, and the life back only when it
    /// was watched.
    /// </summary>
    public void ContinueWithVideo()
    {
        AdsManager.instance.ShowRewardedVideoGameOver(success => { if (success) gameController.RecoverLife(); });
    }

    public void OpenSkins()
    {
        SkinsPanel.SetActive(true);
    }

    public void CloseSkins()
    {
        SkinsPanel.SetActive(false);
    }

    public void CountSlotmachine(int coins)
    {
        SlotMachineCoins.text = coins.ToString("n0");
    }

    /// <summary>
    /// The prize mark shows while the bank can pay a spin.
    /// </summary>
    public void GameOverPrizeChecker()
    {
        PrizeMark.SetActive(Bank.bank.coins >= FindObjectOfType<SpinMachine>().CurrentPrice);
    }
}
