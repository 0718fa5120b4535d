/*
 * Holds a shell being placed in a ghost state, then makes it solid when placement succeeds. Awake,
 * run when ShellPlaceLogic adds the component, turns the colliders into triggers, makes the body
 * kinematic and disables the navmesh obstacle. Trigger enters and exits count overlaps and tint
 * the renderers red while any remain. Place refuses while the shell is blocked; otherwise it
 * restores physics and the original colours.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class IntersectWarner : MonoBehaviour
{
    int _blockedBy;
    Color[] _colors;
    Collider[] _colliders;
    NavMeshObstacle _navMeshObstacle;
    Renderer[] _renderers;
    Rigidbody _rigidbody;

    public bool Place()
    {
        if (_blockedBy > 0)
        {
            return false;
        }

        _rigidbody.isKinematic = false;
        _navMeshObstacle.enabled = true;
        
        foreach (Collider c in _colliders)
        {
            c.isTrigger = false;
        }

        for (int i = 0; i < _renderers.Length; i++)
        {
            _renderers[i].material.color = _colors[i];
        }

        return true;
    }

    void Awake()
    {
        _colliders = GetComponentsInChildren<Collider>(true);
        _renderers = GetComponentsInChildren<Renderer>(true);
        _colors = _renderers.Select(r => r.material.color).ToArray();
        _navMeshObstacle = GetComponent<NavMeshObstacle>();
        _rigidbody = GetComponent<Rigidbody>();
        _rigidbody.isKinematic = true;
        _navMeshObstacle.enabled = false;
        
        foreach (Collider c in _colliders)
        {
            c.isTrigger = true;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only the first overlap tints the renderers, and only the last exit restores their
        // colours.
        if (_blockedBy++ == 0)
        {
            for (int i = 0; i < _renderers.Length; i++)
            {
                _renderers[i].material.color = Color.red;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (--_blockedBy == 0)
        {
            for (int i = 0; i < _renderers.Length; i++)
            {
                _renderers[i].material.color = _colors[i];
            }
        }
    }
}
