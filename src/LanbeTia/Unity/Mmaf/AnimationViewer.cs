/*
 * Shows a debug overlay for an Animator found under this object. On start, and whenever Space is
 * pressed, it plays "HeadAnimation" on layer 1. Update fetches the child Animator again each
 * frame, so a replaced child is picked up, while a null result keeps the previous one. Each GUI
 * pass draws one box per layer, stacked on the left or right edge, listing the controller name,
 * the current clips and every parameter value.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class AnimationViewer : MonoBehaviour
	{
		[SerializeField] bool m_LeftSide;
	
		Animator m_Controller;
		
		void Start()
		{
			Animator controller = transform.GetComponentInChildren<Animator>();
			if (controller != null)
			{
				m_Controller = controller;
				m_Controller.Play("HeadAnimation", 1);
			}
		}

		void Update()
		{
			Animator controller = transform.GetComponentInChildren<Animator>();
			if (controller != null)
			{
				m_Controller = controller;
			}

			if (m_Controller != null && Input.GetKeyDown(KeyCode.Space))
				m_Controller.Play("HeadAnimation", 1);

		}
		
		void OnGUI()
		{					
			if (m_Controller != null)
			{				
				// rows is not reset per layer, so clip counts add up across layers. With 2
				// parameters and 1 clip on each of two layers, layer 0 gets 4 rows (140 px) and
				// layer 1 gets 5 rows (175 px) starting at y 140.
				int rows = 1;
				rows += m_Controller.parameters.Length;
				
				float height = 0f;
				for (int i = 0 ; i < m_Controller.layerCount ; ++i)
				{
					AnimatorClipInfo[] clips = m_Controller.GetCurrentAnimatorClipInfo(i);
					AnimatorStateInfo currentState = m_Controller.GetCurrentAnimatorStateInfo(i);
			
					rows += clips.Length;
					
					Rect rect = new Rect(0f, height, 300f, rows * 35);
					if (!m_LeftSide)
					{
						rect = new Rect(Screen.width - 300f, height, 300f, rows * 35);
					}
					
					height += rect.height;
					GUILayout.BeginArea(rect);
					DrawPair("Name", m_Controller.runtimeAnimatorController.name);
					for (int j = 0 ; j < clips.Length ; ++j)
					{
						DrawPair("Clip " + j, clips[j].clip.name + " " + currentState.shortNameHash);
					}
					
					AnimatorControllerParameter[] parameters = m_Controller.parameters;
					for (int j = 0 ; j < parameters.Length ; ++j)
					{
						DrawParam(parameters[j]);
					}
					GUILayout.EndArea();
				}
			}
		}

		void DrawParam(AnimatorControllerParameter param)
		{
			string name = param.name;
			string value = string.Empty;
			
			switch (param.type)
			{
				case AnimatorControllerParameterType.Bool:
				value = m_Controller.GetBool(name).ToString();
				break;
			
			case AnimatorControllerParameterType.Float:
				value = m_Controller.GetFloat(name).ToString();
				break;
			
			case AnimatorControllerParameterType.Int:
				value = m_Controller.GetInteger(name).ToString();
				break;
			
			// Triggers are read with GetBool, which shows whether the trigger is currently set.
			case AnimatorControllerParameterType.Trigger:
				value = m_Controller.GetBool(name).ToString();
				break;
			}
		
			DrawPair(name, value);
		}

		/// <summary>
		/// Each entry is a 100x30 title box beside its value label, and OnGUI allots 35 px per row.
		/// </summary>
		void DrawPair(string title, string value)
		{
			GUILayoutOption width = GUILayout.Width(100f);
			GUILayoutOption height = GUILayout.Height(30f);
			GUILayout.BeginHorizontal();
			GUILayout.Box(title, width, height);
			GUILayout.Label(value);
			GUILayout.EndHorizontal();
		}
	}
}
