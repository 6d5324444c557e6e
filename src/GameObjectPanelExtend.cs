/*
 * Extension methods on Unity GameObjects give a short API for UI and sprite nodes: colour and
 * alpha, text, scale, rotation, RectTransform size, position and offsets, sprites, scrolling, and
 * adding or removing children. Most setters look up an Image, SpriteRenderer, TextMesh, Text,
 * UISkewImage or RectTransform on the object and quietly do nothing when it is absent. Removal
 * goes through removeFromParent, which first empties the subtree and then either parks each node
 * in ObjectPool or destroys it at once. clone and createWithSpriteFrame can take nodes back out of
 * that same pool by name, so removal and creation share the pool's state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using MyUI;

public static class GameObjectPanelExtend
{
	// 静态方法
	private static Dictionary<string, int> jx;

	//color
	public static void setColorAll(this GameObject gameObj,Color color)
	{
		// Only the object and its direct children are coloured, not deeper descendants; each goes
		// through setColor, so each gets at most one component recoloured.
		setColor (gameObj, color);
		Transform _mTransform = gameObj.transform;
		int childCount = _mTransform.childCount;
		for (int i = 0; i < childCount; ++i)
		{
			GameObject child = _mTransform.GetChild(i).gameObject;
			setColor (child, color);
		}
	}

	public static void setAlphaAll(this GameObject gameObj,float alpha)
	{
		// getColor returns a fully clear colour when no supported component exists, and setColor
		// then does nothing, so such nodes are left as they are.
		Color color = getColor (gameObj);
		color.a = alpha;
		setColor (gameObj, color);
		Transform _mTransform = gameObj.transform;
		int childCount = _mTransform.childCount;
		for (int i = 0; i < childCount; ++i)
		{
			GameObject child = _mTransform.GetChild(i).gameObject;
			Color _cColor = getColor (child);
			_cColor.a = alpha;
			setColor (child,_cColor);
		}

	}

	public static void setAlpha(this GameObject gameObj,float alpha)
	{
		// Image and SpriteRenderer are checked on their own, so an object with both gets the new
		// alpha on each; text components are not touched.
		Image _imgImage = gameObj.GetComponent< Image>();
		if (_imgImage != null)
		{
			Color _cColor = _imgImage.color;
			_cColor.a = alpha;
			_imgImage.color = _cColor;
		}

		SpriteRenderer _srSR = gameObj.GetComponent<SpriteRenderer>();
		if (_srSR != null)
		{
			Color _cColor = _srSR.color;
			_cColor.a = alpha;
			_srSR.color = _cColor;
		}
	}

    public static Component getComponentByChildPath(this GameObject gameObj, string childPath, string componentType)
    {
        try
        {
            Component component;
            // If childPath names no child, Find returns null and the GetComponent call below
            // throws; the catch logs that and returns null.
            Transform trans = gameObj.transform.Find(childPath);
            switch (componentType)
            {
                case "Text":
                    component = trans.GetComponent<Text>();
                    break;
                case "Image":
                    component = trans.GetComponent<Image>();
                    break;
                case "Button":
                    component = trans.GetComponent<Button>();
                    break;
                case "Slider":
                    component = trans.GetComponent<Slider>();
                    break;
                case "ScrollRect":
                    component = trans.GetComponent<ScrollRect>();
                    break;
                case "Toggle":
                    component = trans.GetComponent<Toggle>();
                    break;
                case "RectTransform":
                    component = trans.GetComponent<RectTransform>();
                    break;
                case "InputField":
                    component = trans.GetComponent<InputField>();
                    break;
                case "CanvasGroup":
                    component = trans.GetComponent<CanvasGroup>();
                    break;
                case "LayoutGroup":
                    component = trans.GetComponent<LayoutGroup>();
                    break;
                default:
                    {
                        // Type.GetType only resolves names it can find from this assembly or
                        // assembly-qualified names; an unknown name is logged and gives null.
                        Type type = Type.GetType(componentType);
                        if (type == null) { Debug.LogError("这里。。。"); return null; }
                        component = trans.GetComponent(type);
                        break;
                    }
            }

            return component;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return null;
        }
    }

    //text
    public static Vector2 setText(this GameObject gameObj,string str, bool scaleFlag = false)
	{
		// Text takes precedence over TextMesh; for Text the result is the preferred width and a
		// fixed height of 35 when scaleFlag is set or 30 otherwise, for TextMesh a fixed (0.6,
		// 0.6), and with neither component Vector2.zero.
		Text _tText = gameObj.GetComponent<Text>();
        if (_tText != null)
        {
            _tText.text = str;
			return new Vector2 (TextPanelExtend.GetPreferredWidth (_tText), scaleFlag?35:30);
        }
        TextMesh _tTextMesh = gameObj.GetComponent<TextMesh>();
        if (_tTextMesh != null)
        {
            _tTextMesh.text = str;
			return new Vector2 (0.6f, 0.6f);
        }
		return Vector2.zero;
	}

	public static void setTextPreferredWidth(this Text text)
	{
		// Width follows the current preferred width of the text while the existing height is kept.
		text.rectTransform.sizeDelta = new Vector2 (text.preferredWidth, text.rectTransform.sizeDelta.y);
	}


	//setVisible
	public static void setVisible(this GameObject gameObj,Boolean visible)
	{
		// A null object is ignored, so callers may hide nodes they are unsure exist.
		if (gameObj != null)
		{
			gameObj.SetActive(visible);
		}
	}

	public static bool isVisible(this GameObject gameObj)
	{
		// activeSelf ignores the parents, so this can be true while the object is hidden by an
		// inactive ancestor.
		return gameObj.activeSelf;
	}

	//setScaleX
	public static void setScaleX(this GameObject gameObj,float scaleX)
	{
		// Z scale is always reset to 1 here and in setScaleY.
		Vector3 _vScale = new Vector3 (scaleX,gameObj.transform.localScale.y,1);
		gameObj.transform.localScale = _vScale;
	}

	//setScaleY
	public static void setScaleY(this GameObject gameObj,float scaleY)
	{
		Vector3 _vScale = new Vector3 (gameObj.transform.localScale.x,scaleY,1);
		gameObj.transform.localScale = _vScale;
	}

	public static float getScaleX(this GameObject gameObj)
	{
		return gameObj.transform.localScale.x;
	}

	public static float getScaleY(this GameObject gameObj)
	{
		return gameObj.transform.localScale.y;
	}

	public static void setScale(this GameObject gameObj,float scale)
	{
		// SpriteRenderer objects get the value times 100, so setScale(0.5f) gives a local scale of
		// (50, 50, 1) on a sprite but (0.5, 0.5, 1) on a UI node; Z is always 1.
		if (gameObj.GetComponent<SpriteRenderer>() != null)
		{
			scale *= 100;
		}
		Vector3 _vScale = new Vector3 (scale,scale,1);
		gameObj.transform.localScale = _vScale;
	}

	public static void setScale(this GameObject gameObj,float scaleX,float scaleY)
	{
		if (gameObj.GetComponent<SpriteRenderer>() != null)
		{
			scaleX *= 100;
			scaleY *= 100;
		}
		Vector3 _vScale = new Vector3 (scaleX,scaleY,1);
		gameObj.transform.localScale = _vScale;
	}

	//setRotation
	public static void setRotation(this GameObject gameObj,float rotation)
	{
		// X and Y rotation are reset to 0; only the Z angle is applied.
		Vector3 _vRotation = new Vector3(0,0,rotation);
		gameObj.transform.localEulerAngles = _vRotation;
	}
	public static void setRotation(this GameObject gameObj,Vector3 vRotation)
	{
		Vector3 _vRotation = vRotation;
		gameObj.transform.localEulerAngles = _vRotation;
	}
	public static float getRotation(this GameObject gameObj)
	{
		// Returns Unity's Euler Z angle, which may come back normalised, e.g. setting -90 can read
		// back as 270.
		return gameObj.transform.localEulerAngles.z;
	}

	//child
	public static void addChild(this GameObject gameObj, GameObject child)
	{
		Transform childT = child.transform;
		// Local rotation, scale, anchored position and size are captured before reparenting and
		// written back afterwards, so the child keeps its own layout values under the new parent.
		Vector3 vOr = childT.localEulerAngles;
		Vector3 vSc = childT.localScale;

		RectTransform _rTran = childT as RectTransform;
		Vector2 _vPo = new Vector2();
		Vector3 _vPos3 = new Vector3();
		Vector2 _vSd = new Vector2();
		if (_rTran)
		{
			_vPo = _rTran.anchoredPosition;
			_vPos3 = _rTran.anchoredPosition3D;
			_vSd = _rTran.sizeDelta;
		}
		child.transform.SetParent(gameObj.transform, false);
		childT.localEulerAngles = vOr;
		childT.localScale = vSc;
		if (_rTran)
		{
			_rTran.anchoredPosition = _vPo;
			// The 3D anchored position is written after the 2D one so the saved Z value is the
			// last one applied.
			_rTran.anchoredPosition3D = _vPos3;
			_rTran.sizeDelta = _vSd;
		}
	}

	public static GameObject getChildByName(this GameObject gameObj, string name)
	{
		GameObject obj = null;
		Transform _mTransform = gameObj.transform;
		// Find accepts a slash-separated path below this object, not only a direct child name;
		// null is returned when nothing matches.
		Transform _tChild = _mTransform.Find (name);
		if (_tChild != null)
		{
			obj = _tChild.gameObject;
		}
		return obj;
	}

	public static void removeChildByTag(this GameObject gameObj, string tag)
	{
		GameObject obj = null;
		Transform _mTransform = gameObj.transform;
		int childCount = _mTransform.childCount;
		// Children are copied into an array first because removeFromParent reparents or destroys
		// them, which would shift indices during a live loop.
		GameObject[] cList = new GameObject[childCount];
		for (int i = 0; i < childCount; ++i)
		{
			obj = _mTransform.GetChild (i).gameObject;
			cList [i] = obj;
		}

		for (int i = 0; i < childCount; ++i)
		{
			obj = cList [i];
			if (obj.tag == tag)
			{
				// Every direct child with the tag is removed, pooled or destroyed, together with
				// its whole subtree.
				removeFromParent (obj);
			}
		}
	}

	public static List<GameObject> getChildren(this GameObject gameObj)
	{
		List<GameObject> array = new List<GameObject>();
		Transform _mTransform = gameObj.transform;
		int childCount = _mTransform.childCount;
		for (int i = 0; i < childCount; ++i)
		{
			array.Add (_mTransform.GetChild (i).gameObject);
		}
		return array;
	}

	public static void setChildrenScale(this GameObject gameObj,float scale)
	{
		Transform _mTransform = gameObj.transform;
		int childCount = _mTransform.childCount;
		for (int i = 0; i < childCount; ++i)
		{
			// Goes through setScale, so SpriteRenderer children receive the value times 100.
			setScale(_mTransform.GetChild (i).gameObject,scale);
		}
	}

	public static int getChildrenCount(this GameObject gameObj)
	{
		return gameObj.transform.childCount;
	}

	public static GameObject getParent(this GameObject gameObj)
	{
		GameObject parent = null;
		// A root object yields null.
		if (gameObj.transform.parent)
		{
			parent = gameObj.transform.parent.gameObject;
		}
		return parent;
	}

	//removeChildByName
	public static void removeChildByName(this GameObject gameObj, string name)
	{
		Transform _mTransform = gameObj.transform;
		int childCount = _mTransform.childCount;
		for (int i = 0; i < childCount; ++i)
		{
			GameObject child = _mTransform.GetChild(i).gameObject;
			// Only the first direct child with the name is removed; later duplicates stay.
			if (child.name == name)
			{
				removeAllChildren(child);
				removeFromParent(child);
				break;
			}
		}
	}

	public static void setParent(this GameObject gameObj, GameObject parent)
	{
		// Passing false keeps local position, rotation and scale rather than world values.
		gameObj.transform.SetParent(parent.transform, false);
	}

	//removeFromParent
	public static void removeFromParent(this GameObject gameObj)
	{
		// Children are handled first, so every node of the subtree is pooled or destroyed on its
		// own before this node.
		removeAllChildren(gameObj);
		string nodeName = gameObj.name;
		// Names with a numeric or other suffix after ccNode or imageNode map to the shared pool
		// key, e.g. imageNode12 is looked up as imageNode.
		if (nodeName.StartsWith("ccNode")) {
			nodeName = "ccNode";
		}
		if (nodeName.StartsWith ("imageNode")) {
			nodeName = "imageNode";
		}
		if (ObjectPool.getInstance ().hasPool (nodeName)) {
			gameObj.transform.SetParent(ObjectPool.getInstance().rootObject.transform, false);
			// The pool is looked up with the prefix key but written with the object's full name.
			ObjectPool.getInstance()[gameObj.name] = gameObj;
		} else {
			// Without a matching pool the object is detached and destroyed immediately, so it is
			// gone before this call returns.
			gameObj.transform.SetParent(null, false);
			GameObject.DestroyImmediate (gameObj);
		}
	}

	//removeAllChildren
	public static void removeAllChildren(this GameObject gameObj)
	{
		Transform _mTransform = gameObj.transform;
		int childCount = _mTransform.childCount;
		// The loop count is taken once and index 0 is always used, because each removeFromParent
		// takes the first child out of this hierarchy and the rest move up.
		for (int i = 0; i < childCount; ++i)
		{
			GameObject child = _mTransform.GetChild(0).gameObject;
			removeFromParent(child);
		}
	}

	//setOpacity
	public static void setOpacityAll(this GameObject gameObj,float alpha)
	{
		// Like setColorAll, this reaches direct children only.
		setOpacity (gameObj, alpha);
		Transform _mTransform = gameObj.transform;
		int childCount = _mTransform.childCount;
		for (int i = 0; i < childCount; ++i)
		{
			GameObject child = _mTransform.GetChild(i).gameObject;
			setOpacity (child,alpha);
		}

	}

	public static void setOpacity(this GameObject gameObj,float alpha)
	{
		Image _imgImage = gameObj.GetComponent<Image>();
		if (_imgImage != null)
		{
			Color _cColor = _imgImage.color;
			_cColor.a = alpha;
			_imgImage.color = _cColor;
		}

		SpriteRenderer _srSR = gameObj.GetComponent<SpriteRenderer>();
		if (_srSR != null)
		{
			Color _cColor = _srSR.color;
			_cColor.a = alpha;
			_srSR.color = _cColor;
		}
	}


	public static void setBackMeshColor(this GameObject gameObj, Color color)
	{
		MeshFilter meshFilter = gameObj.GetComponent<MeshFilter> ();
		// Every vertex gets the same colour; the array must match vertexCount for the mesh to
		// accept it.
		int total = meshFilter.mesh.vertexCount;
		Color[] newColor = new Color[total];
		for (int i = 0; i < total; i++) {
			newColor [i] = color;
		}
		meshFilter.mesh.colors = newColor;
	}

	public static void setBackMeshColors(this GameObject gameObj, Color[] colors)
	{
		MeshFilter meshFilter = gameObj.GetComponent<MeshFilter> ();
		// The caller must supply one colour per mesh vertex.
		meshFilter.mesh.colors = colors;
	}
		
	public static float getOpacity(this GameObject gameObj)
	{
		Image _imgImage = gameObj.GetComponent<Image>();
		// -1 means the object has no Image; SpriteRenderer alpha is not read here.
		float _fResult = -1;
		if (_imgImage != null)
		{
			_fResult = _imgImage.color.a;
		}

		return _fResult;
	}
	//setSprite
	public static void setSprite(this GameObject gameObj,Sprite sprite, bool setNativeSize = true)
	{
		// A SpriteRenderer takes precedence, and the native-size option only applies to an Image.
		SpriteRenderer _srSR = gameObj.GetComponent<SpriteRenderer>();
		if (_srSR != null)
		{
			_srSR.sprite = sprite;
			return;
		}
		Image _imgImage = gameObj.GetComponent<Image>();
		if (_imgImage != null)
		{
			_imgImage.sprite = sprite;
			// Native size is only applied for a non-null sprite, so clearing the sprite keeps the
			// current size.
			if (sprite != null && setNativeSize)
				_imgImage.SetNativeSize ();
		}
	}

	public static Sprite getSprite(this GameObject gameObj)
	{
		// Unity's null check also treats destroyed objects as null.
		if (gameObj == null)
			return null;
		SpriteRenderer _srSR = gameObj.GetComponent<SpriteRenderer>();
		if (_srSR != null)
		{
			return _srSR.sprite;
		}
		Image _imgImage = gameObj.GetComponent<Image>();
		if (_imgImage != null)
		{
			return _imgImage.sprite;
		}
		return null;
	}

	public static void setSkewImageColor(this GameObject gameObj, Color color)
	{
		// Objects without UISkewImage are left untouched.
		UISkewImage image = gameObj.GetComponent<UISkewImage>();
		if (image != null)
		{
			image.color = color;
			return;
		}
	}

	public static void setSkewImageType(this GameObject gameObj, Image.Type type)
	{
		UISkewImage image = gameObj.GetComponent<UISkewImage>();
		if (image != null)
		{
			image.type = type;
		}
	}
	
	//setColor
	public static void setColor(this GameObject gameObj,Color color)
	{
		// The first match wins in this order: SpriteRenderer, Image, TextMesh, Text.
		SpriteRenderer _srSR = gameObj.GetComponent<SpriteRenderer>();
		if (_srSR != null)
		{
			_srSR.color = color;
			return;
		}
		Image _imgImage = gameObj.GetComponent<Image>();
		if (_imgImage != null)
		{
			_imgImage.color = color;
			return;
		}
		TextMesh _tTextMesh = gameObj.GetComponent<TextMesh>();
		if (_tTextMesh != null)
		{
			_tTextMesh.color = color;
			return;
		}
		Text _tText = gameObj.GetComponent<Text>();
		if (_tText != null)
		{
			_tText.color = color;
			return;
		}
	}

	public static Color getColor(this GameObject gameObj)
	{
		// Starts as fully clear black; later matches overwrite earlier ones, so Text beats
		// TextMesh, which beats SpriteRenderer, which beats Image, the reverse of setColor's
		// order.
		Color _cColor = new Color();
		Image _imgImage = gameObj.GetComponent<Image>();
		if (_imgImage != null)
		{
			_cColor = _imgImage.color;
		}

		SpriteRenderer _srSR = gameObj.GetComponent<SpriteRenderer>();
		if (_srSR != null)
		{
			_cColor = _srSR.color;
		}
		TextMesh _tTextMesh = gameObj.GetComponent<TextMesh>();
		if (_tTextMesh != null)
		{
			_cColor = _tTextMesh.color;
		}
		Text _tText = gameObj.GetComponent<Text>();
		if (_tText != null)
		{
			_cColor = _tText.color;
		}

		return _cColor;
	}



	//setPosition
	public static void setAnchorPoint(this GameObject gameObj,Vector2 point)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		if (_rTran != null)
		{
			// This sets the pivot, not the anchors; setAnchorsPoint is the one that moves anchors.
			_rTran.pivot = point;
		}
	}

	public static void setAnchorsPoint(this GameObject gameObj, Vector2 point)
	{
		RectTransform trans = gameObj.transform as RectTransform;
		if (trans != null)
		{
			// Setting min and max to the same point leaves the rect unstretched, anchored at that
			// normalised point.
			trans.anchorMax  = point;
			trans.anchorMin	 = point;
		}
	}

	public static Vector2 getAnchorPoint(this GameObject gameObj)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		Vector2 _vResult = new Vector2();
		if (_rTran != null)
		{
			_vResult = _rTran.pivot;
		}
		return _vResult;
	}

	public static Vector2 getScreenPosition(this GameObject gameObj)
	{
		Vector2 _vResult = new Vector2();
		Transform _tTran = gameObj.transform;
		if (_tTran != null)
		{
			// Camera.main must exist; the screen point's Z depth is dropped when converting to
			// Vector2.
			_vResult = Camera.main.WorldToScreenPoint (_tTran.position);
		}
		return _vResult;
	}

	//滚动
	public static void setScrollHorizontalEnable(this GameObject gameObj,bool enable)
	{
		ScrollRect scroll = gameObj.GetComponent<ScrollRect>();
		if (scroll != null)
		{
			scroll.horizontal = enable;
			// The ScrollRect needs an assigned horizontal scrollbar here and in the two methods
			// below.
			scroll.horizontalScrollbar.interactable = enable;
		}
	}

	public static float getScrollHorizontalValue(this GameObject gameObj)
	{
		ScrollRect scroll = gameObj.GetComponent<ScrollRect>();
		if (scroll != null)
		{
			return scroll.horizontalScrollbar.value;
		}
		// 0 is returned when there is no ScrollRect, the same value as a scrollbar at its left
		// end.
		return 0f;
	}

	public static void setScrollHorizontalValue(this GameObject gameObj, float value)
	{
		ScrollRect scroll = gameObj.GetComponent<ScrollRect>();
		if (scroll != null)
		{
			scroll.horizontalScrollbar.value = value;
		}
	}

	//setSpriteWithoutChangeSize
	public static void setSpriteWithoutChangeSize(this GameObject gameObj, Sprite sprite)
	{
		Image _imgImage = gameObj.GetComponent<Image>();
		if (_imgImage != null)
		{
			// Unlike setSprite, the RectTransform size is never changed and SpriteRenderer is
			// ignored.
			_imgImage.sprite = sprite;
		}
	}

	//setContentSize
	public static void setContentSize(this GameObject gameObj,Vector2 size)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		if (_rTran != null)
		{
			// sizeDelta is relative to the anchors, so with stretched anchors this is an addition
			// to the anchored area, not the final size.
			_rTran.sizeDelta = size;
		}
	}
	
	public static void setContentSizeX(this GameObject gameObj,float x)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		Vector2 _vResult = new Vector2();
		if (_rTran != null)
		{
			_vResult = _rTran.sizeDelta;
			_vResult.x = x;
			// Only X changes; the current Y is kept.
			_rTran.sizeDelta = _vResult;
		}
	}

	public static void setContentSizeY(this GameObject gameObj,float y)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		Vector2 _vResult = new Vector2();
		if (_rTran != null)
		{
			_vResult = _rTran.sizeDelta;
			_vResult.y = y;
			_rTran.sizeDelta = _vResult;
		}
	}

	public static Vector2 getContentSize(this GameObject gameObj)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		Vector2 _vResult = new Vector2();
		if (_rTran != null)
		{
			_vResult = _rTran.sizeDelta;
		}
		return _vResult;
	}

	//getContentRectSize
	public static Vector2 getContentRectSize(this GameObject gameObj)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		Vector2 _vResult = new Vector2();
		if (_rTran != null)
		{
			// rect gives the actual size after anchor stretching, which can differ from
			// getContentSize's sizeDelta.
			_vResult.x = _rTran.rect.width;
			_vResult.y = _rTran.rect.height;
		}
		return _vResult;
	}

	//setPosition
	public static void setPosition(this GameObject gameObj,Vector2 position)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		if (_rTran != null)
		{
			_rTran.anchoredPosition = position;
			// The 3D write runs last and resets Z to 0.
			_rTran.anchoredPosition3D = new Vector3(position.x, position.y, 0);
		}
	}

	public static void setPosition(this GameObject gameObj,Vector3 position)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		if (_rTran != null)
		{
			// The Vector3 converts to Vector2 here; the following line then applies its Z as well.
			_rTran.anchoredPosition = position;
			_rTran.anchoredPosition3D = new Vector3(position.x, position.y, position.z);
		}
	}

	public static void setPosition(this GameObject gameObj,float x,float y)
	{
		// Z is reset to 0 through the Vector2 overload.
		setPosition (gameObj, new Vector2 (x, y));
	}

	public static void setPositionX(this GameObject gameObj,float x)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		if (_rTran != null)
		{
			Vector2 _vResult = _rTran.anchoredPosition;
			_vResult.x = x;
			_rTran.anchoredPosition = _vResult;
			// Z is reset to 0 after the X change.
			_rTran.anchoredPosition3D = new Vector3(_vResult.x, _vResult.y, 0);
		}
	}

	public static void setPositionY(this GameObject gameObj,float y)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		if (_rTran != null)
		{
			Vector2 _vResult = _rTran.anchoredPosition;
			_vResult.y = y;
			// Only the 2D anchored position is set, so the current Z is kept.
			_rTran.anchoredPosition = new Vector2(_vResult.x,_vResult.y);
		}
	}

	public static void setPositionZ(this GameObject gameObj, float z)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		if (_rTran != null)
		{
			Vector2 _vResult = _rTran.anchoredPosition;
			// X and Y are reread and kept; only Z changes.
			_rTran.anchoredPosition3D = new Vector3(_vResult.x, _vResult.y, z);
		}
	}

	public static Vector2 getPosition(this GameObject gameObj)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		if (_rTran != null)
		{
			return _rTran.anchoredPosition;
		}
		// Non-UI objects report (0, 0).
		return new Vector2();
	}

	public static void setPositionOffset(this GameObject gameObj, float top, float left, float bottom, float right)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		// All four inputs are insets from the anchor edges, with right and top negated, e.g. top
		// 10 and right 5 give offsetMax (-5, -10); the object must have a RectTransform.
		_rTran.offsetMin = new Vector2(left, bottom);
		_rTran.offsetMax = new Vector2(-right, -top);
	}

	public static Vector4 getPositionOffset(this GameObject gameObj)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		// Returns raw offsets ordered top, left, bottom, right, so top and right keep offsetMax's
		// sign, e.g. after setPositionOffset(10, 0, 0, 5) it returns (-10, 0, 0, -5).
		return new Vector4(_rTran.offsetMax.y,_rTran.offsetMin.x,_rTran.offsetMin.y,_rTran.offsetMax.x);
	}

	public static void setPositionOffsetBottom(this GameObject gameObj, float bottom)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		// Like the three setters below, this requires a RectTransform and keeps the other axis.
		_rTran.offsetMin = new Vector2(_rTran.offsetMin.x, bottom);
	}

	public static void setPositionOffsetTop(this GameObject gameObj, float top)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		// Top is negated, so a positive value moves the top edge down inside the anchors.
		_rTran.offsetMax = new Vector2(_rTran.offsetMax.x, -top);
	}

	public static void setPositionOffsetLeft(this GameObject gameObj, float left)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		_rTran.offsetMin = new Vector2(left, _rTran.offsetMin.y);
	}

	public static void setPositionOffsetRight(this GameObject gameObj, float right)
	{
		RectTransform _rTran = gameObj.transform as RectTransform;
		// Right is negated, so a positive value moves the right edge left inside the anchors.
		_rTran.offsetMax = new Vector2(-right, _rTran.offsetMax.y);
	}

	public static T clone<T> (this T obj, bool clear = false, string objName = "") where T : UnityEngine.Object
	{
		Object _cObj = (Object)obj;
		Object _cResult;
		// With a name, the object is taken from ObjectPool under that key and obj itself is not
		// copied; only without a name is obj instantiated and given its source name.
		if (objName != string.Empty) {
			_cResult = ObjectPool.getInstance () [objName];
			_cResult.name = objName;
		} else {
			_cResult = GameObject.Instantiate (_cObj);
			_cResult.name = _cObj.name;

		}
		//重新绘制，清空状态
		Transform _tTran = null;
		RectTransform _rTran = null;
		GameObject _cResultG = _cResult as GameObject;
		// Clearing resets local rotation, scale and position, and for UI nodes also the anchored
		// position.
		if (clear && _cResultG != null) {
			_tTran = _cResultG.transform;
			_tTran.localEulerAngles = new Vector3 (0, 0, 0);
			_tTran.localScale = new Vector3 (1, 1, 1);
			_tTran.localPosition = new Vector3 (0, 0, 0);

			_rTran = _tTran as RectTransform;
			if (_rTran != null) {
				_rTran.anchoredPosition = new Vector2 (0, 0);
			}
		}

		// The cast throws if the pool holds an object of another type than T.
		return (T) _cResult;
	}


	public static GameObject createWithSpriteFrame(this GameObject gameObj, Sprite sprite, bool setNativeSize = true)
	{
		// The node comes from the imageNode pool entry with its transform cleared; gameObj is only
		// used as the extension target.
		GameObject clone = gameObj.clone<GameObject> (true, "imageNode");
		UISkewImage image = clone.GetComponent<UISkewImage>();
		if (image != null)
		{
			// The skew offsets, colour and image type are reset because a pooled node may still
			// hold values from its last use.
			image.color = Color.black;
			image.OffsetLeftBottom = Vector3.zero;
			image.OffsetLeftTop = Vector3.zero;
			image.OffsetRightBottom = Vector3.zero;
			image.OffsetRightTop = Vector3.zero;
			image.type = Image.Type.Simple;
			image.sprite = sprite;
			if (sprite != null && setNativeSize)
				image.SetNativeSize ();
		}
		return clone;
	}

	//------------------------------destroy---------------------------------
	public static void destroy(this Object obj)
	{
		// Destroys at once instead of at frame end, so the object is invalid straight after this
		// call.
		GameObject.DestroyImmediate(obj);
	}

	public static bool IsNull(this GameObject go) 
	{
		// Unity's overloaded equality also reports destroyed objects as null.
		if (go == null)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
