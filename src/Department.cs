/*
 * A shop department that groups sub-departments. It is offered only in its listed view modes, and
 * only while its available flag is set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class Department : GameData
{

	#region Fields

	[SerializeField]
	private List<SubDepartment> m_Children;

	[SerializeField]
	private List<ProductViewMode> m_ViewModes;

	[SerializeField]
	private bool m_Available;

	#endregion

	#region Properties

	public List<SubDepartment> Children { get { return m_Children.Clone(); } }

	#endregion

	#region Methods

	public bool IsAvailable ( ProductViewMode viewMode )
	{
		return m_Available && m_ViewModes.Contains ( viewMode );
	}

	/// <summary>
	/// Each child applies its own flag and view-mode check, independent of this department's.
	/// </summary>
	public List<SubDepartment> GetAvailableSubDepartments ( ProductViewMode viewMode )
	{
		return m_Children.FindAll( s => s.IsAvailable( viewMode ) );
	}

	/// <summary>
	/// Throws on an empty child list; GetLastSubDepartment does the same through LINQ Last.
	/// </summary>
	public SubDepartment GetFirstSubDepartment ()
	{
		return m_Children[0];
	}

	public SubDepartment GetLastSubDepartment ()
	{
		return m_Children.Last ();
	}

	#endregion
}
