/*
 * Holds a Serializable reference to a GameObject, set through SetGameObject.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterObject
{
	private GameObject m_CurrentGameObject;

	public CharacterObject()
	{
	}

	public void SetGameObject(GameObject Obj)
	{
		this.m_CurrentGameObject = Obj;
	}
}
