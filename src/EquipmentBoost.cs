/*
 * A serialised boost effect on equipment: a boost type and a value, counted as active for any type
 * other than None.
 */
using UnityEngine;

[System.Serializable]
public class EquipmentBoost
{
	#region Fields

	[SerializeField]
	private BoostType m_EffectType;

	[SerializeField]
	private float m_EffectValue;

	#endregion

	#region Properties

	public bool IsActive { get { return m_EffectType != BoostType.None; } }

	public float Value { get { return m_EffectValue; } }

	#endregion
}
