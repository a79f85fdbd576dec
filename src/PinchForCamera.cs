/*
 * Moves and zooms the main orthographic camera. A two-finger pinch or the mouse wheel changes
 * orthographicSize within zoomOutMin and zoomOutMax, and a one-pointer drag shifts the camera so
 * the grabbed world point stays under the pointer. All input is ignored while
 * StopMoveCamera.menusOn is set.
 */
using UnityEngine;

public class PinchForCamera : MonoBehaviour
{
    public float zoomOutMin = 6;
    public float zoomOutMax = 8;

    Vector3 touchStart;
    Touch touchZero, touchOne;
    Vector2 touchZeroPrevPos, touchOnePrevPos;
    float prevMagnitude, currentMagnitude, difference;

    protected virtual void Update()
    {
        if (StopMoveCamera.menusOn)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            touchStart = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
        if (Input.touchCount == 2)
        {
            touchZero = Input.GetTouch(0);
            touchOne = Input.GetTouch(1);

            touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            currentMagnitude = (touchZero.position - touchOne.position).magnitude;

            // Positive when the fingers spread apart, which zooms in; a spread of 100 pixels
            // shrinks the size by 1.
            difference = currentMagnitude - prevMagnitude;

            zoom(difference * 0.01f);
            // The grab point is taken again after the zoom, so a finger left down drags from here.
            touchStart = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
            // The gap between the grab point and the pointer's current world point; adding it to
            // the camera puts the grabbed point back under the pointer.
            Vector3 direction = touchStart - Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Camera.main.transform.position += direction;
        }
        zoom(Input.GetAxis("Mouse ScrollWheel"));
    }

    /// <summary>
    /// A positive increment shrinks the size, which zooms in; for example, size 7 with increment 2
    /// gives 5, which is clamped up to 6 with the defaults.
    /// </summary>
    void zoom(float increment)
    {
        Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize - increment, zoomOutMin, zoomOutMax);
    }


}
