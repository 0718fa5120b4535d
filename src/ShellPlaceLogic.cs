/*
 * Lets the player press the left mouse button on the ground to create a shell, hold it to grow the
 * shell as it follows the cursor, and release it to place the shell; a right click cancels. On
 * release, the attached IntersectWarner reports whether anything overlaps. If something does, the
 * shell is destroyed; otherwise its light turns off, its SizeIndex is set from the grown scale and
 * it joins CrabManager's shared pool.
 */
using UnityEngine;

public class ShellPlaceLogic : MonoBehaviour
{
    [SerializeField] Camera _camera;
    CrabManager _crabManager;
    IntersectWarner _currentIntersect;
    Shell _currentShell;
    [SerializeField] float _growFactor;
    [SerializeField] LayerMask _layerMask;
    Vector3 gizmoPoint;
    [SerializeField] Shell _prefab;
    float _scale = 1;

    void Awake()
    {
        _crabManager = GetComponent<CrabManager>();
    }

    void Update()
    {
        if (_currentShell)
        {
            // Exit tool:
            if (Input.GetMouseButtonDown(1))
            {
                Destroy(_currentShell.gameObject);
                _currentShell = null;
                _currentIntersect = null;
                return;
            }

            // Check if we're at the cap:
            if (_scale >= CrabManager.SizeCount + 0.99f)
            {
                // Lock the scale there.
                _scale = CrabManager.SizeCount + 0.99f;
            }

            // Place the shell:
            if (Input.GetMouseButtonUp(0))
            {
                bool wasNothingInTheWay = true;
                if (_currentIntersect != null)
                {
                    wasNothingInTheWay = _currentIntersect.Place();
                    // Destroys only the warner component; the placed shell stays.
                    Destroy(_currentIntersect);
                }
                if (!wasNothingInTheWay)
                {
                    Destroy(_currentShell.gameObject);
                }
                else
                {
                    _currentShell.SetPlaced(true);
                    // The cap clamp runs before this release check, so _scale is at most SizeCount
                    // + 0.99 here: 1.0 to 1.99 gives index 0 and 5.99 gives index 4, matching
                    // CrabManager's sizes.
                    _currentShell.SizeIndex = Mathf.FloorToInt(_scale) - 1;
                    CrabManager.AddShell(_currentShell);
                }

                _currentShell = null;
                _currentIntersect = null;
                return;
            }

            // Grow the shell:
            _scale += _growFactor * Time.deltaTime;
            // Within each whole step the size eases: at _scale 1.5, f = 0.5 becomes 1 - (0.25 +
            // 0.5)/2 = 0.625, so the scale is sqrt(1.625) * 0.23 ≈ 0.29. It meets sqrt(2) * 0.23
            // smoothly at 2.
            var scaleFraction = 1f - _scale % 1f;
            scaleFraction = 1f - (scaleFraction * scaleFraction + scaleFraction) / 2f;
            _currentShell.transform.localScale = Vector3.one * Mathf.Pow(Mathf.Floor(_scale) + scaleFraction, 0.5f) *
                                                 0.23f;

            // Move it around:
            if (GetPoint(out var p))
            {
                _currentShell.transform.position = p;
            }
        }
        else
        {
            // Check if we can spawn one via click:
            if (Input.GetMouseButtonDown(0) && GetPoint(out var point))
            {
                _scale = 1;
                _currentShell = Instantiate(_prefab, point, Quaternion.Euler(0, Random.value * 360, 0));
                _currentIntersect = _currentShell.gameObject.AddComponent<IntersectWarner>();
            }
        }
    }

    bool GetPoint(out Vector3 point)
    {
        if (Physics.Raycast(_camera.ScreenPointToRay(Input.mousePosition), out var hitInfo, Mathf.Infinity,
            _layerMask.value))
        {
            gizmoPoint = hitInfo.point;
            // The shell is held half a unit above the hit point.
            point = hitInfo.point + Vector3.up * 0.5f;
            return true;
        }

        point = Vector3.zero;
        return false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(gizmoPoint, 0.2f);
    }
}
