/*
 * Runs a 24-hour reward timer against server time rather than the device clock. Request fetches a
 * web page only to read its Date response header and caches the first date it sees in PlayerPrefs;
 * UpdateStatus then measures how much time has passed since that date. When 24 hours have passed,
 * or the first free chest is still pending, the reward is flagged on GameController and the button
 * enabled. Otherwise the remaining time is shown as hours and minutes. OpenChest clears the cached
 * date after a chest opens, and ManageStatus restarts the check.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Net;

public class RewardManager : MonoBehaviour
{
    public bool ResetPlayerPrefs;
    public Text _Text;
    public GameObject _keyparts;
    public Button rewardButton;
    public DateTime _Today_;
    public DateTime Yesterday;
    public string CacheDate;
    public int FirstDate;
    public bool CanOpenChest;
    public Text LogText;
    public GameObject NoInternetLabel;
    public double Hourses;
    IEnumerator Start()
    {
        ConnectionTesterStatus connectionTestResult = Network.TestConnection();
        // Yielding a value that is not a yield instruction only waits one frame.
        yield return connectionTestResult;
        LogText.text += "\n " + connectionTestResult.ToString();
        _Text.text = "--:--";
        StartCoroutine("Request");
    }

    public void ManageStatus()
    {
        // Stops any running Request before starting a new one, so two checks on this component
        // never update its fields at the same time.
        StopAllCoroutines();
        StartCoroutine("Request");
    }
    IEnumerator Request()
    {
        NetworkReachability IsOnline = Application.internetReachability;
        LogText.text += "\n " + IsOnline;

        // Only the label is cleared here. The request is still sent, and the missing Date header
        // ends the coroutine further down.
        if (IsOnline == NetworkReachability.NotReachable)
        {
            _Text.text = "--:--";
        }
        WWW request = new WWW("http://www.google.com");

        yield return request;

        if (FindObjectOfType<OpenChest>())
        {
            FindObjectOfType<OpenChest>().SendMessage("UpdateStartChes");
        }
        // Offline, or the request failed: there is no date to read, so the no-internet label shows
        // and the reward's status stays as it was.
        bool answered = request.responseHeaders.ContainsKey("date");
        NoInternetLabel.SetActive(!answered);
        if (!answered) yield break;
        string todaysDates = request.responseHeaders["date"];
        // FirstDate 0 means there is no reference date yet. The current server date becomes
        // CacheDate, the start of the next 24-hour wait.
        FirstDate = PlayerPrefs.GetInt("FirstDate", 0);
        if (FirstDate == 0)
        {
            PlayerPrefs.SetString("CacheDate", todaysDates);
            PlayerPrefs.SetInt("FirstDate", 1);
            FirstDate = 1;
        }
       
        todaysDates = request.responseHeaders["date"];
        DateTime newDate;

        // Parses the RFC 1123 form of the Date header; if parsing fails, newDate stays
        // DateTime.MinValue.
        DateTime.TryParseExact(todaysDates, "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
            System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat,
            System.Globalization.DateTimeStyles.AdjustToUniversal,
            out newDate);
        _Today_ = newDate;
        _Today_ = newDate.AddMinutes(1);
        UpdateStatus();
        LogText.text += "\n Today: " + _Today_;
    }

    public void UpdateStatus()
    {
            CacheDate = PlayerPrefs.GetString("CacheDate", _Today_.ToString());
            DateTime.TryParseExact((CacheDate), "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
            System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat,
            System.Globalization.DateTimeStyles.AdjustToUniversal,
            out Yesterday);
        
        // Example: a cached 10:00 and today 20:30 give 10.5 hours elapsed and 13.5 hours
        // remaining, shown as 13:30.
        TimeSpan Days = (_Today_ - Yesterday);
        TimeSpan remaining = TimeSpan.FromHours(24 - Days.TotalHours);

        // FirstFree 1 forces a full day, so the first chest is available at once; OpenChest sets
        // it to 0.
        if (PlayerPrefs.GetInt("FirstFree",1) == 1)
        {
            Hourses = 24;
        }
        else Hourses = Days.TotalHours;

        // Any elapsed time of 23.99 hours or more counts as a full day.
        if (Hourses > 23.99f)
        {
            GameController.instance.hasReward = true;
            PlayerPrefs.SetInt("isReward", 1);
            LogText.text += "\n its > 23.9f";
            CanOpenChest = true;
            _keyparts.SetActive(true);
            _Text.gameObject.SetActive(false);
            _Text.text = "New Reward!";
        }
        else
        {
            CanOpenChest = false;
            _keyparts.SetActive(false);
            _Text.gameObject.SetActive(true);
            _Text.text = (string.Format("{0:00}:{1:00}", remaining.Hours, remaining.Minutes));
            LogText.text += "\n Final String: " + _Text.text;
        }
    }

    void UpdateYesterday()
    {
       
    }



    void Update()
    {
        // Checked every frame, so the button follows CanOpenChest as soon as UpdateStatus changes
        // it.
        rewardButton.interactable = (CanOpenChest);
    }



    public DateTime GetNistTime()
    {
        // Returned unchanged if the request or the parse throws, so every failure yields
        // DateTime.MinValue.
        DateTime dateTime = DateTime.MinValue;
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://www.microsoft.com");
            // Synchronous: blocks the calling thread until the response arrives, then reads the
            // Date header the same way Request does.
            WebResponse response = request.GetResponse();
            string todaysDates =  response.Headers["date"];
            response.Close();


            dateTime = DateTime.ParseExact(todaysDates,
                                    "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
                                   System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat,
                                   System.Globalization.DateTimeStyles.AdjustToUniversal);

            return dateTime;
        }
        catch (Exception)
        {

            return dateTime;

        }
    }
}
