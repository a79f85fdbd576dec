/*
 * Lets a UI RectTransform be zoomed with a two-finger pinch and panned with a finger drag on a
 * touch screen. Each frame Update checks the touch count. With exactly two touches it compares the
 * finger distance now with the distance one frame earlier and passes a scaled difference to Zoom.
 * With any other nonzero count, only the first touch's movement pans the rect. The pan limits are
 * multiplied by the current scale, so a zoomed-in view can travel further.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pinch : MonoBehaviour
{
    public bool zoom = true;
    public bool moveUpDown = true;
    public bool moveLeftRight = true;

    /*边界检查,左右为负数在0的左边,上下为正数，为正数在0的上边*/
    public float left = -500;
    public float right = 500;
    public float up = 700;
    public float down = -700;

    /*缩放大小*/
    public float zoomOutMin = 1;
    public float zoomOutMax = 4;

    /*移动速度*/
    public float speed = 1;

    private Vector3 touchStart;
    Touch touchZero;
    Touch touchOne;

    //获取前点位置（向量）
    Vector2 touchZeroPrevPos;
    Vector2 touchOnePrevPos;

    //获取前点位置（数值）
    float prevMagnitude;

    //获取当前位置（数值）
    float currentMagnitude;

    //计算获得变化值
    float difference;

    private RectTransform rectTrans;
    private Vector3 scale;

    // Start is called before the first frame update
    void Start()
    {
        rectTrans = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount == 2)
        {
            //获取每指触控
            touchZero = Input.GetTouch(0);
            touchOne = Input.GetTouch(1);

            //获取前点位置（向量）
            touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            //获取前点位置（数值）
            prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;

            //获取当前位置（数值）
            currentMagnitude = (touchZero.position - touchOne.position).magnitude;

            //计算获得变化值
            difference = currentMagnitude - prevMagnitude;
            // The pixel difference is multiplied by 0.01, so fingers moving 50 pixels further
            // apart raise the scale by 0.5 before clamping.
            if(zoom)
                Zoom(difference * 0.01f);//减小变化，使得变化比较缓慢
        }
        else if (Input.touchCount > 0)
        {
            // Three or more touches also reach this branch and act as a one-finger drag that uses
            // only the first touch.
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                //获取手指滑动的差值

                Vector2 delta = Input.GetTouch(0).deltaPosition;
                float x = delta.x;
                float y = delta.y;
                if (!moveLeftRight)
                    x = 0;
                if (!moveUpDown)
                    y = 0;
                //加到当前坐标上
                rectTrans.anchoredPosition += new Vector2(x * speed, y * speed);
                Vector2 posTemp = rectTrans.anchoredPosition;
                float scale = transform.localScale.x;
                // The bounds grow with the x scale: at scale 2 with the default limits, x may
                // range from -1000 to 1000 and y from -1400 to 1400.
                posTemp.x = Mathf.Clamp(posTemp.x, left*scale, right*scale);
                posTemp.y = Mathf.Clamp(posTemp.y, down*scale, up*scale);
                rectTrans.anchoredPosition = posTemp;
            }
        }
    }

    private void Zoom(float increment)//增量
    {
        // Both axes are clamped to the same range from zoomOutMin to zoomOutMax while z stays 1,
        // and pinching inward gives a negative increment that shrinks the scale.
        transform.localScale = new Vector3(Mathf.Clamp(transform.localScale.x + increment, zoomOutMin, zoomOutMax), Mathf.Clamp(transform.localScale.y + increment, zoomOutMin, zoomOutMax), 1);

        //得到的增量是一个差值,值为多大就增加多少(最大1格),图片才会保持清晰
        //并且为了减慢速度,我过将值缩小100倍,因为本身手指滑动的速度就很快,如果降低,会导致一瞬间,直接最大,最小
    }
}
