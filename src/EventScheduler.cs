using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;
using UnityEngine;
using System;
using System.Linq;

/// <summary>An script to schedule events on particular times or when a score is reached</summary>
public class EventScheduler : MonoHelper 
{
    /// <summary>Holds the events type</summary>
    public enum EventType { Time, Score }
    /// <summary>Store the events that are going to triggered periodically</summary>
	public ScheduledEvent[] periodicEvents = new ScheduledEvent[0];
    /// <summary>Store the events that are going to triggered only once</summary>
	public ScheduledEvent[] uniqueEvents = new ScheduledEvent[0];
    [HideInInspector]
	public int _currentUniqueScored;
    [HideInInspector]
    public int _currentUniqueTimed;
    [HideInInspector]
    public List<int> _currentPeriodicScored;
    [HideInInspector]
    public int _currentPeriodicTimed;
    [HideInInspector]
    public List<int> uniqueTimedEvents = new List<int>();
    [HideInInspector]
    public List<int> uniqueScoreEvents = new List<int>();
    [HideInInspector]
    public List<int> periodicTimedEvents = new List<int>();
    [HideInInspector]
    public List<int> periodicScoreEvents = new List<int>();
    ///<summary>List that stores the cicles per event</summary>
    [HideInInspector]
    Dictionary<int, int> cycleCount = new Dictionary<int, int>();
    /// <summary>Used to access to the eventScheduler mono instance</summary>
    public static EventScheduler scheduler { get; private set; }
    /// <summary>Event scheduled to be deployed on particular times or when a score is reached</summary>
    [System.Serializable]
    public class ScheduledEvent
    {
        /// <summary>Just to name the Event</summary>
        [Header("Just to name the Event")]
        public string name;
        /// <summary>Score / Time type of event</summary>
        [Header("Score/Time")]
        public EventType type;
        /// <summary>If the type is time, the value is used to stablish the scheduled timing (in seconds) to deploy the event</summary>
        [Header("Time in Secods")]
        public int time;
        /// <summary>If the type is score, the value is used to stablish the scheduled points to deploy the event</summary>
        [Header("Score")]
        public int score;
        /// <summary>Columback to be executed</summary>
        [SerializeField] 
        public UnityEvent callbacks;
    }
    #region Raw methods
    void Start()
    {
        // Assigned in Start, which runs after OnEnable, so OnGameStart reads this static.
        scheduler = GetComponent<EventScheduler>();
        SetupEvents();
    }

    void OnEnable()
    {
        EventManager.OnGameStart += OnGameStart;
    }

    void OnDisable()
    {
        EventManager.OnGameStart -= OnGameStart;
        EventManager.OnEnemyDefeaten -= OnEnemyDefeaten;
    }

    void OnGameStart()
    {
        // The periodic multipliers start over each game, so score events begin again at their base
        // score.
        cycleCount.Clear();
        scheduler.TrackTimer();
        // Subscribed here instead of in OnEnable, and removed when no score events remain, so each
        // game re-adds it; the removal first keeps it to one handler when a game starts again.
        EventManager.OnEnemyDefeaten -= OnEnemyDefeaten;
        EventManager.OnEnemyDefeaten += OnEnemyDefeaten;
    }

    void OnEnemyDefeaten(EnemyType enemy)
    {
        // Dirty? maybe... But this is for a MVP.
        while (uniqueScoreEvents.Count > 0 && _currentUniqueScored >= 0 && gameController.hitCount == uniqueEvents[_currentUniqueScored].score)
        {
            // Event
            uniqueEvents[_currentUniqueScored].callbacks.Invoke();
            // The list is kept sorted by score, so the head is always the next unique score to
            // reach, and events that share a score fire on the same defeat. Once it is empty, the
            // Count check at the top stops further unique calls.
            uniqueScoreEvents.RemoveAt(0);
            if (uniqueScoreEvents.Count > 0)
            {
                _currentUniqueScored = uniqueScoreEvents[0];
            }
        }
        // Dirty? maybe... But this is for a MVP. (This is for the crude 'slice multiplication'.)
        if (periodicScoreEvents.Count > 0)
        {
            int scoreSeekingLimit = _currentPeriodicScored.Count;
            for (int i = 0; i < scoreSeekingLimit; i++)
            {
                int base_score = periodicEvents[_currentPeriodicScored[i]].score;
                // cycleCount is keyed by the position i in _currentPeriodicScored, not by event
                // index. An event with score 5 fires at 5 hits, then needs 10, 15 and so on.
                int scoreToSeek = base_score * (cycleCount.ContainsKey(i) ? cycleCount[i] : 1);
                // Since we are handling INT's it's safe to do this (yes, it's dumb).
                if (gameController.hitCount / scoreToSeek == 1)
                {
                    // Let's invoke it's call
                    periodicEvents[_currentPeriodicScored[i]].callbacks.Invoke();

                    // Replace the multiplier
                    if (!cycleCount.ContainsKey(i))
                        cycleCount.Add(i, 2);
                    else
                    {
                        cycleCount[i] = cycleCount[i] + 1;
                    }
                    // Only one periodic score event fires per defeat, even if several match at
                    // once.
                    break;
                }
            }
        }
        else if (uniqueScoreEvents.Count == 0)
        {
            // I don't want more updates on the score
            EventManager.OnEnemyDefeaten -= OnEnemyDefeaten;
        }
    }

    void TrackTimer()
    {
        StartCoroutine(_TrackTimer());
    }

    IEnumerator _TrackTimer()
    {
        // this handle's the second we are in the game. Initial default value
        float timeSinceGameStart = 0;
        // This is resetted on new clocks, so this way we can see the time difference between the last event and the actual time
        float cycleTime = 0;
        int periodicTimeIndex = 0;
        // The coroutine stops when the game ends or when no timed events remain; OnGameStart
        // starts a fresh one.
        while (gameController.playing && (uniqueTimedEvents.Count > 0 || periodicTimedEvents.Count > 0))
        {
            Debug.Log(_currentPeriodicTimed);
            // It is possible to get at this point that the _currentScheduled were not defined, so we want to avoid an invalid index
            if (_currentUniqueTimed >= 0 && Mathf.RoundToInt(timeSinceGameStart) >= uniqueEvents[_currentUniqueTimed].time && uniqueTimedEvents.Count > 0)
            {
                // Event
                uniqueEvents[_currentUniqueTimed].callbacks.Invoke();
                uniqueTimedEvents.RemoveAt(0);
                if (uniqueTimedEvents.Count > 0)
                {
                    _currentUniqueTimed = uniqueTimedEvents[0];
                }
            }
            // cycleTime counts seconds since the last periodic timed event, not since game start.
            // With times 3 then 5, the second fires 5 seconds after the first.
            if (_currentPeriodicTimed >= 0 && Mathf.RoundToInt(cycleTime) >= periodicEvents[_currentPeriodicTimed].time)
            {
                // Event
                periodicEvents[_currentPeriodicTimed].callbacks.Invoke();
                cycleTime = 0;
                // Get a new event
                if (periodicTimeIndex < periodicTimedEvents.Count - 1)
                {
                    periodicTimeIndex++;
                    _currentPeriodicTimed = periodicTimedEvents[periodicTimeIndex];
                }
                // Cycle
                else
                {
                    // After the last periodic timed event, the cycle wraps to the first one and
                    // restarts its clock.
                    cycleTime = 0;
                    periodicTimeIndex = 0;
                    if (periodicTimedEvents.Count > 0)
                    {
                        _currentPeriodicTimed = periodicTimedEvents[0];
                    }
                }
            }
            // Time to wait before next check
            yield return new WaitForSeconds(1);
            // The counters move one second per check, so an event time is reached to within a
            // second.
            timeSinceGameStart += 1;
            cycleTime += 1;
        }
    }
    #endregion
    #region Public methods
    /// <summary>Call this to reset the score or time event caster</summary>
    public void SetupEvents()
    {
        uniqueTimedEvents.Clear();
        uniqueScoreEvents.Clear();
        periodicScoreEvents.Clear();
        periodicTimedEvents.Clear();
        // -1 marks "no event of this kind"; the guards in OnEnemyDefeaten and _TrackTimer test for
        // it before indexing.
        _currentPeriodicTimed = -1;
        _currentUniqueScored = -1; 
        _currentUniqueTimed = -1;
        
        if (uniqueEvents.Length > 0)
        {
            PrepareUniqueEvents(uniqueEvents);	
        }
        if (periodicEvents.Length > 0)
        {
            PreparePeriodicEvents(periodicEvents);
        }
    }
    #endregion
    #region Private methods
    /// <summary>We take this in order to separate the event indices by type</summary>
    /// <param name="events">All list in the array</param>
    Dictionary<string, List<int>> GetSeparatedTypes(ScheduledEvent[] events)
    {

        Dictionary<string, List<int>> separatedEvents = new Dictionary<string, List<int>>();
        // find all event instance by type 'time', convert the result to a list
        List<ScheduledEvent> timedEvents = Array.FindAll(events, x => x.type == EventType.Time).ToList();
        // For the timed events, we need to go over the found list, search it's index, and add this to a new list, to avoid confusion with the original list
        List<int> tempTimedEvents = new List<int>();
        // 'time' sample: events[2]
        foreach (var time in timedEvents)
        {
            // get the index of the current list, in the events one
            int index = Array.FindIndex(events, x => time.name == x.name && time.type == x.type && time.callbacks == x.callbacks);
            tempTimedEvents.Add(index);
        }
        // find all event instance by type 'score', convert the result to a list
        List<ScheduledEvent> scoreEvents = Array.FindAll(events, x => x.type == EventType.Score).ToList();
        // For the score events, we need to go over the found list, search it's index, and add this to a new list, to avoid confusion with the original list
        List<int> tempScoreEvents = new List<int>();
        // 'score' sample: events[1]
        foreach (var score in scoreEvents)
        {
            // get the index of the current list, in the events one
            int index = Array.FindIndex(events, x => score.name == x.name && score.type == x.type && score.callbacks == x.callbacks);
            tempScoreEvents.Add(index);
        }
        // return two distinc lists in dict
        separatedEvents.Add("time", tempTimedEvents);
        separatedEvents.Add("score", tempScoreEvents);
        return separatedEvents;
    }
    /// <summary>We take this in order to sort the events ascendently</summary>
    /// <param name="events">Events to be sorted</param>
    /// <param name="type">The type of the event</param>
    /// <param name="origin">Origin of the events, to clarify in which array is going to be the to-be-reordered one</param>
    List<int> SortEvents(List<int> events, EventType type, string origin)
    {
        if (type == EventType.Time)
        {
            events.Sort(delegate (int x, int y)
            {
                if (origin == "unique")
                    return uniqueEvents[x].time.CompareTo(uniqueEvents[y].time);
                return periodicEvents[x].time.CompareTo(periodicEvents[y].time);
            }
            );
        }
        else
        {
            events.Sort(delegate (int x, int y)
            {
                if (origin == "unique")
                    return uniqueEvents[x].score.CompareTo(uniqueEvents[y].score);
                return periodicEvents[x].score.CompareTo(periodicEvents[y].score);
            }
            );
        }
        return events;
    }
    /// <summary>We take this in order to sort the events ascendently</summary>
    /// <param name="allEvents">Events to be sorted</param>
    /// <param name="type">The type of the event</param>
    public Dictionary<string, List<int>> PrepareEvents(ScheduledEvent[] allEvents, string type)
    {
        // Variables
        Dictionary<string, List<int>> bigRes = new Dictionary<string, List<int>>();
        //// By type
        Dictionary<string, List<int>> byType = GetSeparatedTypes(allEvents);
        List<int> timedEvents = byType["time"];
        List<int> scoreEvents = byType["score"];
        //// We sort the events by type
        if (timedEvents.Count > 0)
        {
            timedEvents = SortEvents(timedEvents, EventType.Time, type);
        }
        if (scoreEvents.Count > 0)
        {
            scoreEvents = SortEvents(scoreEvents, EventType.Score, type);
        }
        //// We return a Dictionary
        bigRes.Add("time", timedEvents);
        bigRes.Add("score", scoreEvents);
        return bigRes;
    }
    /// <summary>We prepare the unique events to be called when time or score?</summary>
    /// <param name="events">Events to be sorted and setup</param>
    public void PrepareUniqueEvents(ScheduledEvent[] events)
    {
        Dictionary<string, List<int>> res = PrepareEvents(events, "unique");
        uniqueTimedEvents = res["time"];
        uniqueScoreEvents = res["score"];
        if (uniqueTimedEvents.Count > 0)
        {
            _currentUniqueTimed = uniqueTimedEvents[0];
        }
        if (uniqueScoreEvents.Count > 0)
        {
            _currentUniqueScored = uniqueScoreEvents[0];
        }
    }
    /// <summary>We prepare the periodic events to be called when time or score?</summary>
    /// <param name="events">Events to be sorted and setup</param>
    public void PreparePeriodicEvents(ScheduledEvent[] events)
    {
        Dictionary<string, List<int>> res = PrepareEvents(events, "periodic");
        periodicTimedEvents = res["time"];
        periodicScoreEvents = res["score"];
        if (periodicTimedEvents.Count > 0)
        {
            _currentPeriodicTimed = periodicTimedEvents[0];
        }
        if (periodicScoreEvents.Count > 0)
        {
            // A copy, so later changes to periodicScoreEvents don't shift the positions that
            // cycleCount is keyed on.
            _currentPeriodicScored = periodicScoreEvents.ToList();
        }
    }
    int decenas(int n)
    {
        // Gives digits minus one; for example 250 gives 2. A negative number counts the sign as a
        // digit.
        return n.ToString().Length - 1;
    }
    #endregion
}
