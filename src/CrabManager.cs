/*
 * Keeps the list of live crabs and a static pool of free shells, which Shell, CrabLogic and
 * ShellPlaceLogic share through AddShell and RemoveShell. Every frame it prunes destroyed crabs
 * and shells that are taken or destroyed, then points each shell-less crab at the highest-scoring
 * shell. It also spawns crabs with their progress bars, picks random wander points on the ground,
 * and maps a crab's size index to its scale through sizes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;
using UnityEngine.Serialization;

public class CrabManager : MonoBehaviour
{

    
    
    [SerializeField]
    List<CrabLogic> crabs = new List<CrabLogic>();
    [SerializeField]
    GameObject bubbleBurstPrefab;
    [SerializeField]
    GameObject canvas;
    [SerializeField]
    GameObject crabPrefab;
    [SerializeField]
    GameObject crabProgressBarPrefab;
    [FormerlySerializedAs("distnacePriorityWeight")]
    [SerializeField]
    private float distancePriorityWeight;


    [SerializeField]
    LayerMask groundLayerMask;
    [SerializeField]
    Vector2 mapSize;

    /// <summary>
    /// The scale for each size index from 0 to 4; SizeCount is the array's length.
    /// </summary>
    static readonly float[] sizes = new[] {0.1f, 0.15f, 0.2f, 0.25f, 0.30f};
    static readonly List<Shell> availableShells = new List<Shell>();
    [SerializeField]
    private float sizePriorityWeight;


    public static int SizeCount => sizes.Length;
    
    public int CrabCount => crabs.Count;
    public int ShellCount => availableShells.Count;
    
    public Vector3 GetWanderPoint()
    {
        RaycastHit hitInfo;
        // Casts down from height 20 at a random x and z within plus or minus mapSize, retrying
        // until the ray hits the ground layer.
        while (!Physics.Raycast(
            new Vector3(Random.Range(- mapSize.x, mapSize.x), 20, Random.Range(-mapSize.y, mapSize.y)), Vector3.down, 
            out hitInfo, Mathf.Infinity, groundLayerMask));

        return hitInfo.point;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(new Vector3(-mapSize.x, 5, -mapSize.y), 0.1f);
        Gizmos.DrawSphere(new Vector3(mapSize.x, 5, mapSize.y), 0.1f);
    }
    public void GrowCrab(CrabLogic crab)
    {
        // Growth from index 3 reaches sizes[4] = 0.30; a crab already at index 4 dies instead.
        if (crab.sizeIndex < sizes.Length - 1)
        {
            crab.DoGrow(sizes[crab.sizeIndex + 1]);
        }
        else
        {
            crab.DieByOldAge();
        }
    }
    
    void Update()
    {
        SetCrabLookForShell();
        
    }

    void SetCrabLookForShell()
    {
        if (availableShells.Count == 0)
        {
            return;
        }

        crabs.RemoveAll(c => !c);
        availableShells.RemoveAll(s => !s || s.HasCrab);
        foreach (CrabLogic crab in crabs)
        {
            if (crab.NeedsShell)
            {
                // Starting at negative infinity with a strict comparison means shells scored
                // negative infinity are never picked, which leaves bestShell null when none
                // qualify. Several crabs may pick the same shell; the first to reach it keeps it.
                float maxPriority = Mathf.NegativeInfinity;
                Shell bestShell = null;
                for (int i = 0; i < availableShells.Count; i++)
                {
                    float priority = GetShellPriority(availableShells[i], crab);
                
                
                    if (priority > maxPriority)
                    {
                        bestShell = availableShells[i];
                        maxPriority = priority;
                    }
                }
                
                if (bestShell != null)
                {
                    crab.SetCrabChase(bestShell);
                   
                }
            }
        }
        
    }
    float GetShellPriority(Shell shell, CrabLogic currentCrab)
    {
        
       
        // A shell farther from the navmesh than its pickup reach scores negative infinity.
        if(!NavMesh.SamplePosition(shell.transform.position, out NavMeshHit hit, CrabLogic.PickUpDistance + shell.transform.localScale.x / 2.0f, NavMesh.AllAreas))
       {
           return Mathf.NegativeInfinity;
        }
      
        float distanceScore = Vector3.Distance(shell.transform.position, currentCrab.transform.position);
        float sizeScore = shell.SizeIndex - currentCrab.sizeIndex;
       

        if (sizeScore < 0)
        {
            return Mathf.NegativeInfinity;
        }
      
        
        // More size headroom raises the score and more distance lowers it: with both weights at 1,
        // a shell two sizes up at distance 3 scores 2 - 3 = -1.
        return sizeScore *sizePriorityWeight -  distanceScore * distancePriorityWeight ;
    }

    public static void AddShell(Shell shell)
    {
        // Keeps each shell in the pool at most once.
        if (!availableShells.Contains(shell))
        {
            availableShells.Add(shell);
        }
    }
    public static void RemoveShell(Shell shell)
    {
        if (availableShells.Contains(shell))
        {
            availableShells.Remove(shell);
        }
    }

    public void SpawnCrab()
    {
        // Spawns the crab on a wander point, gives it a progress bar under the canvas linked in
        // both directions, and parents a bubble burst to it.
        CrabLogic logic = Instantiate(crabPrefab, GetWanderPoint(), Quaternion.identity).GetComponent<CrabLogic>();

        FollowCrab follow = Instantiate(crabProgressBarPrefab, canvas.transform).GetComponent<FollowCrab>();
        logic.CrabInit(follow, this);
        follow.Init(logic.transform);
        Instantiate(bubbleBurstPrefab, logic.transform);
            crabs.Add(logic);
      
    }

    
    
}
