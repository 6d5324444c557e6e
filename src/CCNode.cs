/*
 * Wraps a GameObject reference with a getter, and lazily loads the Prefabs/spriteNode prefab once
 * through a private nested singleton.
 */
using UnityEngine;

public class CCNode
{
	protected GameObject gameObject;

	public CCNode()
	{
	}

	public GameObject getGameObject()
	{
		return gameObject;
	}

	/**
     * 内部单例类
     */
    private class _SpriteNode{
		private GameObject spriteNode;
		private static _SpriteNode node;
		private _SpriteNode()
		{
		}
		public static GameObject getSpriteNode()
		{
			// The first call loads the prefab; later calls return the same reference.
			if (node == null)
			{
				//new有三步骤 1.开辟一块内存空间 2.先声明成员变量并初始化为默认值 3.执行构造方法
				node = new _SpriteNode();
                node.spriteNode = Resources.Load<GameObject>("Prefabs/spriteNode");
			}
			return node.spriteNode;
		}
	}
}
