/*
 * Plays a random clip from the crab's AudioSource at randomized intervals, with the pitch taken
 * from CrabLogic.sizeIndex.
 */
using UnityEngine;

public class CrabAudio : MonoBehaviour
{
    [SerializeField]
    CrabLogic logic;

    [SerializeField]
    float qirpDelay;

    [SerializeField]
    float qirpVarianceRange;

    [SerializeField]
    AudioClip[] clips;

    AudioSource audio;

    float timeWaited;
    float currentTimeToWait;

    void Start()
    {
        logic = GetComponent<CrabLogic>();
        audio = GetComponent<AudioSource>();
        // Pitch rises a tenth per size index.
        audio.pitch = logic.sizeIndex / 10f + 1;
        // The wait is qirpDelay plus a random extra between 0 and qirpVarianceRange.
        currentTimeToWait = qirpDelay + Random.Range(0, qirpVarianceRange);
        timeWaited = 0;
    }
    
    void Update()
    {
        if (timeWaited >= currentTimeToWait)
        {
            // Pitch is read again before each play because the crab's size index can rise between
            // plays; index 4 gives pitch 1.4.
            audio.pitch = logic.sizeIndex / 10f + 1;
            audio.clip = clips[Random.Range(0, clips.Length)];
            audio.Play();
            currentTimeToWait = qirpDelay + Random.Range(0, qirpVarianceRange);
            timeWaited = 0;
        }

        timeWaited += Time.deltaTime;

    }
}
