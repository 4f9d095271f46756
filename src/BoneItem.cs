/*
 * Serializable record for a bone item: name, animation name, description, and bone and skull
 * quantities.
 */
using UnityEngine;

[System.Serializable]
public class BoneItem
{
	public string itemName;
	public string itemAnimName;
	public string itemDescription;
	public int itemBoneQuantity;
	public int itemSkullQuantity;
	
	public string itemUID;
}
