/*
 * Keeps this object 0.15 units above its crab and destroys itself once the crab is gone.
 */
using UnityEngine;

public class FollowCrab : MonoBehaviour
{
    [SerializeField] Transform _crab;

    void Update()
    {
        if (!_crab)
        {
            Destroy(gameObject);
            return;
        }
        transform.position = _crab.transform.position + Vector3.up * 0.15f;
    }

    public void Init(Transform crabTrans)
    {
        _crab = crabTrans;
    }
}
