/*
 * Keeps best and last scores in PlayerPrefs, loaded in Start. SetScore always records the last
 * score, raises the best only for a strictly higher score, saves both and reports whether a record
 * was set; with best 40, a score of 40 is not a record.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    int _bestScore = 0;
    int _lastScore = 0;

    public int BestScore
    {
        get
        {
            return _bestScore;
        }

        private set
        {
            _bestScore = value;
        }
    }

    public int LastScore
    {
        get
        {
            return _lastScore;
        }

        private set
        {
            _lastScore = value;
        }
    }

    void Start()
    {
        _bestScore = PlayerPrefs.GetInt("BestScore", 0);
        _lastScore = PlayerPrefs.GetInt("LastScore", 0);
    }

    public bool SetScore(int score)
    {
        bool isNewRecord = false;

        if (score > _bestScore)
        {
            _bestScore = score;
            isNewRecord = true;
        }

        _lastScore = score;

        SaveState();

        return isNewRecord;
    }

    void SaveState()
    {
        PlayerPrefs.SetInt("BestScore", _bestScore);
        PlayerPrefs.SetInt("LastScore", _lastScore);
    }
}
