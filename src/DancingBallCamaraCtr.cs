/*
 * Moves the attached camera every LateUpdate toward a point behind and above the ball and aims it
 * at a copy of the ball position whose height is smoothed. The point lies along the line from the
 * look target through the ball. Start runs InitCameraPos to fetch the Camera and seeds
 * lastBallPos. SetUpdateMoveCamera pauses or resumes following, and SetLookTarget moves the look
 * target.
 */
using UnityEngine;

//用于控制舞台上球体粒子变化摄影机跟随等等相关
// 数据跟随小球位置进行相机变化
public class DancingBallCamaraCtr : MonoBehaviour
{
    //小球物体
    public Transform targetBallTrans;


    //相机注视的位置
    public Transform lookTargetTrans;

    //横距摄影机到目标距离
    public float distanceH;

    //垂距摄影机到目标距离
    public float distanceV;

    //平滑缓动
    public float smoothSpeed;

    /// <summary>
    /// Reference distance between ball and look target; GetIntervalValue also caps its result at
    /// this value.
    /// </summary>
    public float dynamicDis = 5.0f;

    /// <summary>
    /// Half the range of the offset from GetIntervalValue: the offset goes from -cameraDisdamping
    /// to +cameraDisdamping as that distance goes from dynamicDis to twice dynamicDis.
    /// </summary>
    public float cameraDisdamping = 2.0f;

    /// <summary>
    /// Aim point for LookAt: its x and z follow the ball directly, while y eases toward the ball
    /// height.
    /// </summary>
    public Vector3 lastBallPos;
    public bool updateMoveCamera = true;

    //跟随小球的相机
    private Camera ballCamera;

    //初始化组件
    private void Start()
    {
        InitCameraPos();
        lastBallPos = targetBallTrans.position;
    }


    public void SetUpdateMoveCamera(bool move)
    {
        updateMoveCamera = move;
    }

    public void SetLookTarget(Vector3 target)
    {
        lookTargetTrans.position = target;
    }


    //初始化变换
    public void InitCameraPos()
    {
        if (targetBallTrans == null)
        {
            Debug.LogError("目标为空");
            return;
        }
        ballCamera = GetComponent<Camera>();
    }

    //已经发生跟新变换之后
    private void LateUpdate()
    {
        if (updateMoveCamera)
        {
            MoveToTarget();
        }
    }

    //相机跟随到目标
    private void MoveToTarget()
    {
        Vector3 curPosition = ballCamera.transform.position;

        Vector3 position;
        /// 获取球体到注视点的向量方向
        Vector3 xDirection;
        if (lookTargetTrans != null)
        {
            xDirection = lookTargetTrans.position - targetBallTrans.position;
        }
        else
        {
            xDirection = targetBallTrans.forward;
        }
        
        // 获取动态的变换值，默认为0
        float lerpValue;
        if (lookTargetTrans == null)
        {
            lerpValue = 0.0f;
        }
        else
        {
            var disDis = Vector3.Distance(lookTargetTrans.position, targetBallTrans.position);
            // Example with dynamicDis 5 and cameraDisdamping 2: a distance of 10 gives percent 1
            // and offset 2, so the camera moves 2 closer; a distance of 5 gives -2, so it moves 2
            // farther.
            lerpValue = GetIntervalValue((disDis - dynamicDis) / dynamicDis);
        }
        var disH = distanceH - lerpValue;
        var disV = distanceV - lerpValue;
        // Steps back along the look direction by disH, then up along the ball's own up axis by
        // disV.
        position = xDirection.normalized * -1 * disH + targetBallTrans.up * disV + targetBallTrans.position;

        lastBallPos = new Vector3(targetBallTrans.position.x, Mathf.Lerp(lastBallPos.y, targetBallTrans.position.y, smoothSpeed * Time.deltaTime * 2), targetBallTrans.position.z);

        // Vector3.Lerp clamps its factor to 0..1, so a large smoothSpeed or frame time snaps
        // straight to the target point.
        ballCamera.transform.position = Vector3.Lerp(curPosition, position, smoothSpeed * Time.deltaTime);

        /// 相机朝向
        ballCamera.transform.LookAt(lastBallPos);
    }

    //获取插值范围值
    private float GetIntervalValue(float percent)
    {
        var fieldValue = cameraDisdamping * 2 * percent - cameraDisdamping;
        // Only the upper end is capped, so a very small distance gives a large negative offset and
        // pushes the camera far out.
        if (fieldValue > dynamicDis)
        {
            fieldValue = dynamicDis;
        }
        return fieldValue;
    }
}
