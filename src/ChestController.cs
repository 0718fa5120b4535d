/*
 * Opens and closes a chest animation every waitTime seconds, playing the particle system while
 * open and stopping it while closed.
 */
using UnityEngine;

public class ChestController : MonoBehaviour
{

    [SerializeField]
    float waitTime;

    [SerializeField]
    float variance;

    [SerializeField]
    Animator anim;

    [SerializeField]
    ParticleSystem pt;

    float t;
    bool isOn;

    void Update()
    {
        
        if (t >= waitTime)
        {
            isOn = !isOn;
            anim.SetBool("IsOpen", isOn);
            // The toggle frame's deltaTime is not added, so the next period starts from zero.
            t = 0;

            if (isOn)
            {
                pt.Play();
            }
            else
            {
                pt.Stop();
            }
            return;
        }

        t += Time.deltaTime;
    }
}
