/*
 * Adds screen fitting, position bounds, a glide to the house and tilt-driven drift to the
 * pan-and-pinch camera. Awake records the height-to-width ratio, pillarboxes screens wider than
 * 9:16 and subscribes to the house and seed-panel events. Each Update runs the base input, then
 * either glides toward realHouse or applies accelerometer drift, and finally clamps the camera
 * inside the background corners.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenFit : PinchForCamera
{
    [Tooltip("背景图片的端点")]
    public Transform bg_leftDown;
    [Tooltip("背景图片的端点")]
    public Transform bg_rightUp;

    public static float screenRate;
    public static float standardWidth = 1242f;
    public static float standardHeight = 2688f;
    public static float maxSlimRate = 2.17f;
    public static float minWideRate = (16f / 9f);
    float halfY;
    float halfX;
    float x;
    float y;

    Transform house;
    public Transform realHouse;
    bool moveToHouse;

    public float gravitySpeed = 10f;
    Vector3 dir = Vector3.zero;

    public GameObject menu;

    // Start is called before the first frame update
    void Awake()
    {
        // Height over width, for example 2688 / 1242 ≈ 2.16 for the standard portrait size.
        screenRate = (float)Screen.height / Screen.width;

        FitCamera();

        house = transform.Find("housePosition");

        HouseMenu.TapHouse += MoveToHouse;
        SeedPanel.SeedPanelOn += Farthest;
    }

    private void OnDestroy()
    {
        HouseMenu.TapHouse -= MoveToHouse;
        SeedPanel.SeedPanelOn -= Farthest;
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        if (moveToHouse)
        {
            // house is looked up as a child of this transform, so each step closes the gap by a
            // share of 4 × deltaTime. The glide ends when the squared distance drops below 0.1, or
            // through the one-second Invoke, whichever comes first.
            if (Vector3.SqrMagnitude(realHouse.position - house.position) < 0.1f)
            {
                FinishMoveToHouse();
            }
            transform.Translate((realHouse.position - house.position) * Time.deltaTime * 4f);
        }
        else
        {
            CameraGravity();
        }


        ClampCamera();
    }

    void FitCamera()
    {
        // A ratio under 16/9 means the screen is wider than 9:16. For 1536×2048, newWidth = 2048 ×
        // 0.5625 / 1536 = 0.75 and left = 0.125, which gives a centered viewport three quarters
        // wide.
        if (screenRate < minWideRate)
        {
            float newWidth = Screen.height * 0.5625f / Screen.width;//9:16
            float left = (1 - newWidth) / 2f;
            Camera.main.rect = new Rect(left, 0, newWidth, 1);
        }
    }

    void ClampCamera()
    {
        halfY = Camera.main.orthographicSize;
        if (screenRate < minWideRate)
        {
            // With the pillarboxed viewport the visible width follows 9:16 rather than the
            // physical screen.
            halfX = halfY * 9f / 16f;
        }
        else
        {
            halfX = halfY * Screen.width / Screen.height;
        }

        x = Mathf.Clamp(transform.position.x, bg_leftDown.position.x + halfX, bg_rightUp.position.x - halfX);
        y = Mathf.Clamp(transform.position.y, bg_leftDown.position.y + halfY, bg_rightUp.position.y - halfY);

        // The camera's z is always reset to -10 here.
        transform.position = new Vector3(x, y, -10f);
    }

    void Farthest()
    {
        Camera.main.orthographicSize = zoomOutMax;
        ClampCamera();
    }

    /// <summary>
    /// Repeated taps during a glide are ignored, and FinishMoveToHouse returns if the glide has
    /// already ended, so the menu is opened once per glide.
    /// </summary>
    void MoveToHouse()
    {
        if (moveToHouse)
        {
            return;
        }
        moveToHouse = true;
        Invoke("FinishMoveToHouse", 1f);
    }

    void FinishMoveToHouse()
    {
        if (!moveToHouse)
        {
            return;
        }
        moveToHouse = false;
        menu.SetActive(true);
    }

    //空间移动
    void CameraGravity()
    {
        // No drift while menus are open or a pointer is held, and tilts whose summed axes fall
        // under 0.2 are ignored.
        if (StopMoveCamera.menusOn) { return; }

        if (Input.GetMouseButton(0)) { return; }
        if (Mathf.Abs(Input.acceleration.x) + Mathf.Abs(Input.acceleration.y) < .2f)
        {
            return;
        }

        dir.x = -Input.acceleration.x;
        // For y between -0.9 and -0.4, dir.y is not reassigned and keeps the field's previous
        // value. Worked values: y = -1.0 gives (10 - 9) × 0.5 = 0.5; y = -0.95 gives 0.25; y = 0.3
        // gives -0.3; y = -0.2 gives -0.1.
        if (Input.acceleration.y > -0.4f || Input.acceleration.y < -0.9f)
        {
            dir.y = Input.acceleration.y;
            if (Input.acceleration.y < -0.9f)
            {
                dir.y = -10f * dir.y - 9f;
                dir.y *= 0.5f;
            }
            else if (dir.y > 0)
            {
                dir.y *= -1;
            }
            else
            {
                dir.y *= 0.5f;
            }
        }
        // Caps the direction at length 1 before scaling, so the drift never exceeds gravitySpeed
        // units per second.
        if (dir.sqrMagnitude > 1f)
        {
            dir.Normalize();
        }

        dir *= Time.deltaTime;
        transform.Translate(dir * gravitySpeed);
    }



}
