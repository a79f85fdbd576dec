/*
 * Detects swipes from the first touch and raises one of four static direction events when the
 * finger lifts. A touch start records the position and time. Each move updates the static distance
 * and an average velocity in pixels per second since the start. On release, the swipe counts only
 * if both the squared speed and the squared distance pass their thresholds. The static speed is
 * copied from speed_check at the end of every frame, so the Ended branch reads the velocity left
 * by earlier moves.
 */
using UnityEngine;

public class Slide : MonoBehaviour
{
    public delegate void Dele();

    public static event Dele SlideToRight;
    public static event Dele SlideToLeft;
    public static event Dele SlideUp;
    public static event Dele SlideDown;
    //记录起始点，结束点

    public float startTime;
    public float diffTime;
    public Vector2 startPos;
    public Vector2 speed_check;
    public static Vector2 speed;
    public static Vector2 distance;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                startPos = touch.position;
                speed_check = Vector2.zero;
                startTime = Time.time;

            }
            else if (touch.phase == TouchPhase.Moved)
            {
                diffTime = Time.time - startTime;
                distance = touch.position - startPos;

                // diffTime is zero when the move comes in the same frame as Began, and then
                // speed_check stays at zero.
                if (diffTime != 0)
                    speed_check = distance / diffTime;

            }
            else if (touch.phase == TouchPhase.Ended)
            {

                // The thresholds are squared: speed must exceed about 1.41 pixels per second and
                // distance 10 pixels, so a 30 by 40 pixel swipe, with a squared distance of 2500,
                // passes the distance test.
                if (Vector2.SqrMagnitude(speed) > 2 && Vector2.SqrMagnitude(distance) > 100)
                {
                    // Only the stronger direction counts, so one swipe raises either an up/down
                    // event or a left/right event.
                    if (Mathf.Abs(speed.y) > Mathf.Abs(speed.x))
                    {
                        if (speed.y > 0)
                        {
                            if (SlideUp != null)
                                SlideUp.Invoke();
                        }
                        else
                        {
                            if (SlideDown != null)
                                SlideDown.Invoke();
                        }
                    }
                    else if (speed.x > 0)
                    {
                        if (SlideToRight != null)
                            SlideToRight.Invoke();
                    }
                    else
                    {
                        if (SlideToLeft != null)
                            SlideToLeft.Invoke();
                    }
                }
            }

        }
        else if (Input.touchCount == 0)
        {
            // With no touches the velocity is reset, so an old swipe speed does not carry into the
            // next touch.
            speed_check = Vector2.zero;
        }

        speed = speed_check;
    }
}
