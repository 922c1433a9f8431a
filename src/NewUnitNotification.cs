/*
 * Notification carrying a UnitData and its RESOURCE_TYPE, both stored unchanged.
 */
using UnityEngine;

public class NewUnitNotification : Notification
{
	public UnitData UnitData;
	public RESOURCE_TYPE ResourceType;
	public NewUnitNotification(UnitData ud, RESOURCE_TYPE rt)
	{
		UnitData = ud;
		ResourceType = rt;
	}
}
