/*
 * Holds the arguments a panel was opened with, for subclasses.
 */
using UnityEngine;

public class BasePanel : MonoBehaviour
{
	protected object[] parameter;

	public void setActiveParameter(object[] param)
	{
		parameter = param;
	}
}
