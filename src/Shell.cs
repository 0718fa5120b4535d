/*
 * A shell that either lies free or rides a crab. While free, it despawns after 120 seconds and
 * leaves the shared pool. While carried, it is kinematic and snapped each frame onto a point
 * behind and above the crab.
 */
using UnityEngine;
using UnityEngine.AI;

public class Shell : MonoBehaviour
{
    [SerializeField]
    new Light light;

    [SerializeField]
    Rigidbody rigid;

    [SerializeField]
    float popOffForce;

    CrabLogic crab;
    float despawnTimer = 0.0f;
    public bool HasCrab => crab != null;

    public int SizeIndex;

    void Update()
    {
        if (!crab)
        {
            despawnTimer += Time.deltaTime;
            if (despawnTimer > 120)
            {
                CrabManager.RemoveShell(this);
                Destroy(gameObject);
            }

            return;
        }

        despawnTimer = 0.0f;
        transform.position = crab.transform.TransformPoint(new Vector3(0, 1, -0.45f));
        transform.rotation = crab.transform.rotation * Quaternion.Euler(Vector3.right * -90);
    }

    public void HandleAttatch(CrabLogic crab)
    {
        print("ShellAttatch");
        this.crab = crab;
        rigid.isKinematic = true;
        // Moving to this layer and disabling the obstacle stop the carried shell from colliding or
        // carving the navmesh.
        gameObject.layer = LayerMask.NameToLayer("CollideWithNothing");
        NavMeshObstacle mObstacle = GetComponent<NavMeshObstacle>();
        if (mObstacle != null)
        {
            mObstacle.enabled = false;
        }
        AudioManager.Instance.PlayAudio(Sound.Attach);
    }
    
    public void PopOff(Vector3 relativePos)
    {
        rigid.isKinematic = false;
        gameObject.layer = 0;
        crab = null;
        // The direction points away from relativePos plus one unit up and is normalized, so
        // popOffForce sets the launch speed.
        Vector3 dir = transform.position - relativePos + Vector3.up;
        rigid.velocity = dir.normalized * popOffForce;
        AudioManager.Instance.PlayAudio(Sound.Pop);
    }

    public void SetPlaced(bool placed)
    {
        if (placed)
        {
            light.enabled = false;
        }
    }
}
