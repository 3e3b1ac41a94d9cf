using UnityEngine;

/// <summary>
/// Base of the game's behaviours: gives each of them the scene's one object of each manager type,
/// found on first use and kept.
/// </summary>
public class MonoHelper : MonoBehaviour
{
    PlayerController _player;
    GameController _gameController;
    EnemyManager _enemyManager;
    ScoreManager _scoreManager;
    LootManager _lootManager;
    UIManager _uiManager;
    CameraShake _shaker;

    public PlayerController player { get { return Find(ref _player); } }
    public GameController gameController { get { return Find(ref _gameController); } }
    public EnemyManager enemyManager { get { return Find(ref _enemyManager); } }
    public ScoreManager scoreManager { get { return Find(ref _scoreManager); } }
    public LootManager lootManager { get { return Find(ref _lootManager); } }
    public UIManager uiManager { get { return Find(ref _uiManager); } }
    public CameraShake shaker { get { return Find(ref _shaker); } }

    static T Find<T>(ref T kept) where T : Object
    {
        if (!kept)
        {
            kept = FindObjectOfType<T>();
        }
        return kept;
    }
}
