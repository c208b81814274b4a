/*
 * Moves an orthographic camera in LateUpdate, either easing toward a followed target or, while
 * Fire2 is held, toward a free-camera target that the movement axes push around. Each frame the
 * camera position is clamped so the visible area stays inside the min/max screen rectangle. The
 * Fire2 press and release also swap the free-camera window and the gameplay menu. All updates are
 * skipped while the game is paused or pausing is unavailable.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{

    #region Content

    /// <summary>
    /// Set in Awake, so the instance that wakes last is the one other scripts reach.
    /// </summary>
    public static CameraController instance;

    [System.Serializable]
    public class FreeCamera
    {
        
        public bool freeCamera;
        public Transform freeCameraTarget;
        public float speed = 2;
        public float smooth = 5;
    }

    [System.Serializable]
    public class Follow
    {
        public Transform target;
        public Vector2 targetOffset;
        public float smooth;
        public bool followTarget;
    }

    [HideInInspector] public Camera cam;

    #endregion

    [SerializeField]
    private FreeCamera freeCamera;

    [SerializeField]
    private Follow followTargetLogic;

    [Space(5)]
    public Vector2 min_Screen_XY;
    public Vector2 max_Screen_XY;
    void Awake()
    {
        instance = this;
        cam = Camera.main;
    }

    private void LateUpdate()
    {
        if (CoreController.instance != null)
        {
            if (CoreController.instance.gameOnPause || !CoreController.instance.pauseAvalable)
            {
                return;
            }
        }

        // The press switches to free mode and the release switches back; UIController.instance is
        // used without a null check.
        if (Input.GetButtonDown("Fire2"))
        {
            freeCamera.freeCamera = true;
            UIController.instance.FreeCameraWindow(true);
            UIController.instance.gameplayMenu.SetActive(false);
        }

        if (Input.GetButtonUp("Fire2"))
        {
            freeCamera.freeCamera = false;
            UIController.instance.FreeCameraWindow(false);
            UIController.instance.gameplayMenu.SetActive(true);
        }

        if (followTargetLogic.followTarget)
        {
            FollowTarget();
        }
    }

    public void StopFreeCamera()
    {
        freeCamera.freeCamera = false;
    }


    public bool FreeCameraEnable()
    {
        return freeCamera.freeCamera;
    }

    private void FollowTarget()
    {
        if (followTargetLogic.target != null)
        {
            if (!freeCamera.freeCamera)
            {
                // While following, the free target's x and y track the camera, with its own z
                // kept, so free mode starts from the current view.
                if (freeCamera.freeCameraTarget != null)
                {
                    Vector3 pos = transform.position;
                    pos.z = freeCamera.freeCameraTarget.transform.position.z;
                    freeCamera.freeCameraTarget.transform.position = pos;
                }

                FollowCamera();
                
            }
            else
            if (freeCamera.freeCameraTarget != null)
            {
                FreeCameraMovement();
                FollowCamera();
            }
            else
            {
                // Free mode switches itself off when there is no free-camera target.
                freeCamera.freeCamera = false;
            }
        }
    }


    private void FollowCamera()
    {
        Vector3 targetVector = followTargetLogic.target.position;
        float smooth = followTargetLogic.smooth;

        if (freeCamera.freeCamera)
        {
            targetVector = freeCamera.freeCameraTarget.position;
            smooth = freeCamera.smooth;
        }

        // The camera keeps its own z; the 2D offset is added only to x and y.
        targetVector.z = transform.position.z;
        Vector3 targetPosition = targetVector + (Vector3)followTargetLogic.targetOffset;
        // With smooth 5 at 60 fps the camera covers about 8% of the remaining distance each frame,
        // so it eases in rather than moving linearly.
        Vector3 smoothPosition = Vector3.Lerp(transform.position, targetPosition, smooth * Time.deltaTime);

        smoothPosition = BorderControl(smoothPosition);
        transform.position = smoothPosition;
    }

    private void FreeCameraMovement()
    {
        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");
        Vector2 directionMovement = new Vector2(horizontal, vertical);

        Vector2 Y_MinMax = new Vector2(min_Screen_XY.y, max_Screen_XY.y);
        Vector2 X_MinMax = new Vector2(min_Screen_XY.x, max_Screen_XY.x);

        Vector3 freeTargetVector = freeCamera.freeCameraTarget.position;

        // The current x and y pass through PlayerMovement.ControlOfMinMaxYMovement with their own
        // ranges before this frame's input step is added.
        freeTargetVector.y = PlayerMovement.ControlOfMinMaxYMovement(freeTargetVector.y, Y_MinMax);
        freeTargetVector.x = PlayerMovement.ControlOfMinMaxYMovement(freeTargetVector.x, X_MinMax);

        Vector3 freePosition = freeTargetVector + (Vector3)directionMovement * freeCamera.speed * Time.deltaTime;

        freeCamera.freeCameraTarget.transform.position = freePosition;
    }

    /// <summary>
    /// Example: orthographicSize 5 gives height 10, and at 1920x1080 the width is about 17.78. With
    /// min x 0, the camera's x cannot go below about 8.89, keeping the left edge inside the
    /// rectangle.
    /// </summary>
    private Vector3 BorderControl(Vector3 pos)
    {
        float height = cam.orthographicSize * 2f;
        float width = (height * Screen.width / Screen.height);
        Vector2 pos_min = new Vector2(min_Screen_XY.x + (width / 2f), min_Screen_XY.y + (height / 2f));
        Vector2 pos_max = new Vector2(max_Screen_XY.x - (width / 2f), max_Screen_XY.y - (height / 2f));

        pos = new Vector3(Mathf.Clamp(pos.x, pos_min.x, pos_max.x), Mathf.Clamp(pos.y, pos_min.y, pos_max.y), pos.z);

        return pos;
    }



    public void SetSmooth(float sm)
    {
        followTargetLogic.smooth = sm;
    }
    public void SetTarget(Transform target)
    {
        followTargetLogic.target = target;
    }

    /// <summary>
    /// Snaps directly onto the target, with no smoothing, offset or border clamp, and keeps the
    /// camera's z.
    /// </summary>
    public void SetPositionInFrontOfTarget()
    {
        if (followTargetLogic.target != null)
        {
            Vector3 pos = followTargetLogic.target.position;
            pos.z = transform.position.z;
            transform.position = pos;
        }
    }
}
