/*
 * Moves background layers with the camera for a parallax effect, only once the static
 * treesHaveBeenPlanted flag is set. Awake records each layer's start position, and LateUpdate
 * shifts each layer by a share of the camera's movement since the last moved frame, keeping it
 * within 30 units of its start.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveBg : MonoBehaviour
{
    //////////////////////////////////back ground///////////////////////////////////////////////
    [Tooltip("随相机移动的背景；越远序号越大")]
    public Transform[] backgrounds;		//Array of all the background/scenery layers the script should affect.
    List<Vector3> backgroundOrigins;	//原本所在位置
    private Vector3 parallax;           //每层背景移动量
    private float parallaxScale = 1f;//Proportion of camera's movement to move the backgrounds by.
    private float parallaxReductionFactor = 1.2f;	//How much less each successive layer should parallax (move).
    float smoothing = 0.1f;			//How smooth the parallax effect should be.
    Vector3 moonEcart;              //两月亮背景间隔
    Vector3 moonTarget;

    private Transform cam;
    /// <summary>
    /// Updated only when layers move, so the first moving frame after the flag is set includes all
    /// camera movement since Start.
    /// </summary>
    private Vector3 previousCamPos = new Vector3(0, 0, 0);
    ////////////////////////////////////////////////////////////////////////////////////

    public static bool treesHaveBeenPlanted = false;

    private void Awake()
    {
        cam = Camera.main.transform;

        backgroundOrigins = new List<Vector3>();
        if (backgrounds.Length != 0)
        {
            foreach (var b in backgrounds)
            {
                backgroundOrigins.Add(b.position);  //记录所有背景的初始位置
            }
        }
    }

    void Start()
    {
        previousCamPos = cam.position;
    }

    void LateUpdate()
    {
        if (!treesHaveBeenPlanted)
            return;

        if (backgrounds != null)
        {
            MoveBackground();
        }
    }

    private float backgroundTargetPosX, backgroundTargetPosY;
    private Vector3 backgroundTargetPos;
    void MoveBackground()
    {
        // 在这里我们使视差基于相机的移动。
        parallax = (cam.position - previousCamPos) * parallaxScale;

        for (int i = 0; i < backgrounds.Length; i++)
        {
            // 每层背景根据其深度（位置）进行移动，这用于使视差。  
            backgroundTargetPosX = backgrounds[i].position.x + parallax.x * (i * parallaxReductionFactor + 1);
            backgroundTargetPosY = backgrounds[i].position.y + parallax.y * (i * parallaxReductionFactor + 0.2f);

            // 根据该点与要移动的像素总数的距离，确定目标x位置。  
            if (backgroundOrigins != null)
            {
                // Keeps each layer within ±30 units of its recorded start on both axes.
                backgroundTargetPosX = Mathf.Clamp(backgroundTargetPosX, backgroundOrigins[i].x - 30, backgroundOrigins[i].x + 30);
                backgroundTargetPosY = Mathf.Clamp(backgroundTargetPosY, backgroundOrigins[i].y - 30, backgroundOrigins[i].y + 30);
            }

            // 为背景创建目标位置矢量。
            backgroundTargetPos = new Vector3(backgroundTargetPosX, backgroundTargetPosY, backgrounds[i].position.z);

            // 将背景从其当前位置淡入到其目标位置。
            backgrounds[i].position = Vector3.Lerp(backgrounds[i].position, backgroundTargetPos, smoothing);
        }

        previousCamPos = cam.position;
    }
}
