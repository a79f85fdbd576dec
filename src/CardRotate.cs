/*
 * Tilts UI cards a few degrees and back; CallRotate and CallRotateBack reach every live instance
 * through static events that each one joins in Awake and leaves in OnDestroy. actual_angle records
 * the state, 0 upright and -5 tilted, and keeps a card from tilting twice.
 */
using System.Collections;
using UnityEngine;

//用法：挂载在翻转组件上，翻转时调用CallRotate方法或CallRotateBack

public class CardRotate : MonoBehaviour
{
    private static event Dele Rotate;
    private static event Dele RotateBack;
    public delegate void Dele();
    RectTransform rect_trans;
    float actual_angle = 0;
    Quaternion originQ;

    private void Awake()
    {
        rect_trans = GetComponent<RectTransform>();
        Rotate += Incline;
        RotateBack += Erect;
        originQ = transform.localRotation;
    }

    private void OnDestroy()
    {
        Rotate -= Incline;
        RotateBack -= Erect;
    }

    private void OnEnable()
    {
        // A card enabled while tilted turns back upright.
        Erect();
    }

    public static void CallRotate()
    {
        if (Rotate != null)
            Rotate();
    }

    public static void CallRotateBack()
    {
        if (RotateBack != null)
            RotateBack();
    }
    // Update is called once per frame
    void Update()
    {
        // Keys a and s tilt and right this card alone.
        if (Input.GetKeyDown("a"))

        {
            Incline();
        }
        else if (Input.GetKeyDown("s"))
        {
            Erect();
        }
    }




    void Incline()
    {
        if (actual_angle < 0 || !gameObject.activeInHierarchy)
            return;
        StartCoroutine("RotateTo", -2);
    }

    void Erect()
    {
        if (actual_angle >= 0 || !gameObject.activeInHierarchy)
            return;
        StartCoroutine("RotateTo", 2);
    }

    private IEnumerator RotateTo(float angle)
    {
        // The rotation waits two frames before it starts; a second call in those frames finds the
        // card already turned that way and stops.
        yield return null;
        yield return null;

        if (!this.gameObject.activeInHierarchy || (angle < 0) == (actual_angle < 0))
            yield break;

        if (angle >= 0)
        {
            actual_angle += 5;
        }
        else
        {
            actual_angle -= 5;
        }

        float max = 5;
        Vector3 direction = new Vector3(0f, 0f, 0f);
        for (float i = 0; i < max; i++)
        {
            // Over five frames the Lerp factor runs 0, 0.4, 0.8, then clamps at 1 twice, so for
            // angle -2 the steps are 0, -2.4, -4.8, -6 and -6, a total of -19.2 degrees; Erect
            // turns the same 19.2 back.
            direction.z = Mathf.Lerp(0, angle * 15 / max, i * 2 / max);
            rect_trans.Rotate(direction);
            yield return null;
        }
    }

}
