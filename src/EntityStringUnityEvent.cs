/*
 * Serializable UnityEvent whose listeners receive an Entity and a string.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class EntityStringUnityEvent : UnityEvent<Entity, string>
{
 
}
