/*
 * Plays a crossfade. A quad showing texture1 and a background sprite are parented to this object
 * and scaled to the screen, then the background fades from transparent to opaque over 0.75 s. The
 * quad is then hidden and the background fades out over another 0.75 s before callback runs.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TransitionAnimation : MonoBehaviour
{

    GameObject animationObj = null;
    GameObject backgroundObj = null;

    public void DoTransition(Texture2D texture1,Texture2D texture2,TweenCallback callback,GameObject TransitionQuadNode, GameObject TransitionBGNode)
    {

        //Obj1
        animationObj = TransitionQuadNode;
        animationObj.setParent(gameObject);
        animationObj.setScale(Screen.width, Screen.height);
        animationObj.SetActive(true);

        //Obj2
        animationObj.setPositionZ(-10);
        backgroundObj = TransitionBGNode;
        backgroundObj.setParent(gameObject);
        backgroundObj.setScale(Screen.width, Screen.height);
        backgroundObj.SetActive(true);
        // The background sits one unit further along negative z than the quad.
        backgroundObj.setPositionZ(-11); 

        // Renderer.material gives this renderer its own material instance, so the colour and
        // texture set here affect only this quad.
        Material mat1 = TransitionQuadNode.GetComponent<MeshRenderer>().material;
        mat1.SetColor("_Color",Color.white);
        mat1.SetTexture("_MainTex",texture1);

        SpriteRenderer bgSpriteRenderer = backgroundObj.GetComponent<SpriteRenderer>();
        bgSpriteRenderer.color = new Color(0, 0, 0, 0);

        bgSpriteRenderer.DOFade(1, 0.75f).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            TransitionQuadNode.SetActive(false);
            bgSpriteRenderer.DOFade(0, 0.75f).SetEase(Ease.OutQuad).OnComplete(callback).SetAutoKill();

        }).SetAutoKill();
    }
}
