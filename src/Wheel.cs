using System;
using UnityEngine;

/// <summary>
/// Serializable so Unity can store and edit these fields on a component.
/// </summary>
[Serializable]
public class Wheel
{
	public WheelCollider wheelCollider;
	public bool Steering; // Удлось ли нам управлять этим колесом?
	public bool Motor; // Крутим ли мы колесо?
	public bool Handbrake; // Поставили мы колесо на RB?
	public float DefSidewaysStiffness; // Нормальный коеффициент сцепления
}
