/*
 * Drives one crab through a state machine on its NavMeshAgent: it waits, wanders to a random point
 * from CrabManager, or runs to a shell the manager assigned. After the state step each frame, a
 * crab with a shell accrues growth time and one without accrues death time, both shown on the
 * progress bar. When growth time fills, CrabManager.GrowCrab either calls DoGrow, which may pop
 * off an outgrown shell, or calls DieByOldAge. CrabInit sets the manager and bar before the first
 * Update.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.Serialization;

public enum CrabState
{
    Waiting,
    Wandering,
    ChaseShell,
    SummoningSickness,
    
    
}


public class CrabLogic : MonoBehaviour
{

    /// <summary>
    /// The reach beyond half the shell's x scale; CrabManager also uses it as the navmesh sampling
    /// radius when ranking shells.
    /// </summary>
    public const float PickUpDistance = 0.25f;
    
    Animator anim;
    [SerializeField]
    NavMeshAgent m_agent;

    [Header("AnimatedGrowth")]
    [SerializeField]
    float animationTime;
    [SerializeField]
    AnimationCurve growCurve;
    [SerializeField]
    float animSpeedMod;

    [SerializeField]
    CrabManager m_crabManager;
    [SerializeField]
    CrabState currentState;
    [SerializeField]
    Shell currentShell;
    public bool NeedsShell
    {
        get { return currentShell == false; }
    }
    
    [SerializeField]
    GameObject bubbleBurstPrefab;
    [SerializeField]
    Color DeathColor;
    [SerializeField]
    Color GrowColor;
    public float idleWaitTime;
    public float idleWaitTimeVariance;
    public float currentWaitTime;
    public float currentGrowTime;
    
    Shell chasedShell;
    public int sizeIndex = 0;

    float timeWaited = 0.0f;
    public float timeToGrow;
    public float timeToDie;
    float timeGoneWithoutShell = 0.0f;
    float walkSpeed;
    
    [Header("ProgressBar")]
    [SerializeField]
    Image timeBar;
    
    void Start()
    {
        anim = GetComponentInChildren<Animator>();
        
        timeWaited = 0;
        // The agent's configured speed is kept as the base that each state restores, since chasing
        // quadruples it.
        walkSpeed = m_agent.speed;
    }

    float waitForPathToPend = 0.0f;

    void Update()
    {
        switch (currentState)
        {
            case CrabState.Waiting:
                m_agent.speed = walkSpeed;
                timeWaited += Time.deltaTime;
                if(timeWaited >= currentWaitTime)
                {
                    m_agent.SetDestination(m_crabManager.GetWanderPoint());
                    print("DestinationSet");
                    timeWaited = 0;
                    currentState = CrabState.Wandering;
                }

                break;
            case CrabState.Wandering:
                m_agent.speed = walkSpeed;
                // While a path is still being computed the crab stays Wandering; arrival is
                // detected once no path remains.
                if(m_agent.pathPending)
                {
                    waitForPathToPend += Time.deltaTime;
                    if(waitForPathToPend <= 1.0f)
                    {
                        break;
                    }
   
                }
                else if(!m_agent.hasPath)
                {
                    HandleCrabReachedWanderpoint();
                }
                
                break;
            case CrabState.ChaseShell:
           
                
                // A shell that was destroyed or taken by another crab sends this crab back to
                // Waiting, with a new destination and a reset wait.
                if(!chasedShell || chasedShell.HasCrab)
                {
                    chasedShell = null;
                    m_agent.SetDestination(m_crabManager.GetWanderPoint());
                    currentState = CrabState.Waiting;
                    timeWaited = 0f;
                    break;
                }
                m_agent.speed = walkSpeed * 4;
                m_agent.SetDestination(chasedShell.transform.position);
                // The attach range is PickUpDistance plus half the shell's x scale: a shell of
                // scale 0.3 is grabbed within 0.25 + 0.15 = 0.4.
                if (Vector3.Distance(transform.position, chasedShell.transform.position) <=
                    PickUpDistance + chasedShell.transform.localScale.x / 2.0f)
                {
                    CrabManager.RemoveShell(chasedShell);
                    chasedShell.HandleAttatch(this);
                    timeBar.color = GrowColor;
                    currentShell = chasedShell;
                    
                    // The state stays ChaseShell, so on the next frame the null chasedShell sends
                    // the crab back to Waiting.
                    chasedShell = null;

                }
                break;
            


        }
        
        
      
        
        // One timer runs every frame whatever the state; holding a shell also resets the death
        // timer, so each stretch without a shell starts from zero.
        if (currentShell)
        {
            timeGoneWithoutShell = 0;
            IterateGrowth();
        }
        else
        {
            IterateDeath();
        }

        anim.SetFloat("Speed", m_agent.velocity.magnitude * animSpeedMod);
    }

    public void DieByOldAge()
    {
        if (currentShell != null)
        {
            // Using Vector3.zero as the reference point launches the shell away from the world
            // origin, tilted upward, and the shell rejoins the shared pool of free shells.
            currentShell.PopOff(Vector3.zero);
            CrabManager.AddShell(currentShell);
        }
        AudioManager.Instance.PlayAudio(Sound.Death);
        
        // The burst is left where the crab was, so it outlives it.
        Instantiate(bubbleBurstPrefab, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }

    public void SetCrabChase(Shell shell)
    {
        // CrabManager calls this every frame, so the chase target can change from frame to frame.
        if (currentState == CrabState.SummoningSickness)
        {
            return;
        }
        
        chasedShell = shell;
        currentState = CrabState.ChaseShell;
    }
    


    void IterateGrowth()
    {
        // The fill is the share of timeToGrow already spent; reaching it hands the crab to
        // CrabManager, which grows it or ends it at the largest size.
        UpdateTimeBar(currentGrowTime /timeToGrow);
        currentGrowTime += Time.deltaTime;
        if(currentGrowTime >= timeToGrow)
        {
            m_crabManager.GrowCrab(this);
        }
    }

    void UpdateTimeBar(float fillValue)
    {
        if(!timeBar)
        {
            return;
        }
        timeBar.fillAmount = fillValue;
        if(!currentShell)
        {
           
            
            // Without a shell the bar pulses between GrowColor and red, one full cycle every two
            // seconds.
            timeBar.color = Color.Lerp(GrowColor, Color.red, Mathf.PingPong(Time.time, 1));
        }
    }
    void IterateDeath()
    {
        timeGoneWithoutShell += Time.deltaTime;
        UpdateTimeBar(timeGoneWithoutShell/ timeToDie);
        if (timeGoneWithoutShell >= timeToDie)
        {
            DieByOldAge();
        }
        
        
    }
    public void DoGrow(float newSize)
    {
        sizeIndex++;
        currentGrowTime = 0;
        // A shell fits only while the crab's index does not exceed the shell's SizeIndex: a crab
        // growing from 1 to 2 in a size-1 shell loses it.
        if (currentShell && sizeIndex > currentShell.SizeIndex)
        {
            
            currentShell.PopOff(transform.position);
            CrabManager.AddShell(currentShell);
            
            timeBar.color = DeathColor;
            
            currentShell = null;
            
            
        }
        
        StartCoroutine(AnimateGrowth(transform.localScale, new Vector3(newSize, newSize, newSize)));
    }

    public void OnPlayerClick()
    {
        print(gameObject.name + " was clicked");
    }

    void HandleCrabReachedWanderpoint()
    {
        timeWaited = 0;
        currentWaitTime = idleWaitTime + Random.Range(0f, idleWaitTimeVariance);
        currentState = CrabState.Waiting;
    }
    
    public void CrabInit(FollowCrab follow, CrabManager manager)
    {
        timeBar = follow.GetComponent<Image>();
        
        m_crabManager = manager;
        
        currentState = CrabState.Waiting;
    }

    public void OnDrawGizmos()
    {
        if (currentState == CrabState.Wandering || currentState == CrabState.ChaseShell)
        {
            if (m_agent.hasPath)
            {
                
                    Gizmos.DrawSphere(m_agent.destination, 0.1f);
                
                
               
               
               
            }
        }
    }
    
    IEnumerator AnimateGrowth(Vector3 start, Vector3 end)
    {
        AudioManager.Instance.PlayAudio(Sound.Grow);
        float t = 0;
        while (t < 1)
        {
            // Dividing by animationTime makes the scale change last about animationTime seconds,
            // with growCurve shaping the progress.
            t += Time.deltaTime / animationTime;
            transform.localScale = Vector3.Lerp(start, end, growCurve.Evaluate(t));
            yield return new WaitForEndOfFrame();
        }
        // The last step can overshoot t = 1, so the final scale is set exactly.
        transform.localScale = end;
    }
}
