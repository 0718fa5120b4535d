/*
 * On each enable, activates one randomly chosen object from gameObjects and deactivates all the
 * others; Random.Range's exclusive upper bound keeps the index valid.
 */
using UnityEngine;

public class EnableRandom : MonoBehaviour
{
    [SerializeField]
    GameObject[] gameObjects;

    void OnEnable()
    {
        int randomIndex = Random.Range(0, gameObjects.Length);
        for (int i = 0; i < gameObjects.Length; i++)
        {
            if (i == randomIndex)
            {
                gameObjects[i].SetActive(true);
            }
            else
            {
                gameObjects[i].SetActive(false);
            }
        }
    }
}
