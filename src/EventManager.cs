/// <summary>
/// The game's events: each Trigger raises its event for the current subscribers.
/// </summary>
public static class EventManager
{
    public delegate void GameEvent();
    public delegate void EnemyEvent(EnemyType type);

    /// <summary>
    /// These events are static, so a subscription outlives any scene load and lasts until it is
    /// removed with -=.
    /// </summary>
    public static event GameEvent OnGameStart;
    public static event GameEvent OnGameOver;
    public static event GameEvent OnPlayerRecovery;
    public static event GameEvent OnGameRestart;
    public static event EnemyEvent OnEnemyDefeaten;

    public static void TriggerGameStart()
    {
        // With no subscribers the trigger does nothing. Otherwise handlers run in the order they
        // subscribed, and one that throws stops the rest.
        if (OnGameStart != null) OnGameStart();
    }

    public static void TriggerGameOver()
    {
        if (OnGameOver != null) OnGameOver();
    }

    public static void TriggerPlayerRecovery()
    {
        if (OnPlayerRecovery != null) OnPlayerRecovery();
    }

    public static void TriggerGameRestart()
    {
        if (OnGameRestart != null) OnGameRestart();
    }

    /// <summary>
    /// Passes the defeated enemy's type to each handler.
    /// </summary>
    public static void TriggerOnEnemyDefeaten(EnemyType type)
    {
        if (OnEnemyDefeaten != null) OnEnemyDefeaten(type);
    }
}
