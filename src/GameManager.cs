/*
 * Starts the music and, during Gameplay, spawns a crab whenever the spawn timer reaches
 * crabSpawnIntervals.
 */
using UnityEngine;
using UnityEngine.Serialization;

public enum GameState {Gameplay, Paused, GameOver}


public class GameManager : MonoBehaviour
{
    [SerializeField]
    private GameState _gamestate;
   
    [SerializeField]
    CrabManager crabManager;

    [Header("GamePlay")]
    [SerializeField]
    float crabSpawnIntervals;

    float timeWaited;
    
    [SerializeField]
    AudioSource audio;
    
    void Start()
    {
        audio.Play();
    }
    
    public void Update()
    {
        switch (_gamestate)
        {
            case GameState.Gameplay:
                // Integer division makes the rate change in steps: 7 shells and 5 crabs give
                // (7/3+1)/(5/2+1) = 3/3 = 1. More free shells speed up spawning, and more crabs
                // slow it down.
                timeWaited += Time.deltaTime  * (crabManager.ShellCount / 3 + 1) / (crabManager.CrabCount / 2 + 1);
                if (timeWaited >= crabSpawnIntervals)
                {
                    crabManager.SpawnCrab();
                    timeWaited = 0;
                }
                break;
            case GameState.Paused:
                break;
            case GameState.GameOver:
                break;
        }
    }
}
