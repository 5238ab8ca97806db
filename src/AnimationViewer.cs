/*
 * Shows a live debug panel for the first Animator found under this object: it plays HeadAnimation
 * on layer 1 at start and on each Space press, and each OnGUI pass draws one area per layer with
 * the controller name, current clips and every parameter value. Update re-fetches the Animator
 * every frame so m_Controller follows a replaced child; OnGUI draws nothing while it is null.
 */
using UnityEngine;

public class AnimationViewer : MonoBehaviour
{

    // Just set this to true to draw it on the left side of the screen
    [SerializeField]
    bool m_LeftSide = false;

    /// <summary>
    /// Assigned only when a child Animator is found, so it keeps the last one rather than being
    /// cleared.
    /// </summary>
    private Animator m_Controller;

    private void Start()
    {
        Animator anim = transform.GetComponentInChildren<Animator>();
        if (anim != null)
        {
            m_Controller = anim;
            m_Controller.Play("HeadAnimation", 1);
        }
    }
    void Update()
    {
        Animator anim = transform.GetComponentInChildren<Animator>();
        if (anim != null)
        {
            m_Controller = anim;
        }

        // GetKeyDown is true only on the frame the key goes down, so holding Space replays once.
        if (m_Controller != null && Input.GetKeyDown(KeyCode.Space))
        {
            m_Controller.Play("HeadAnimation", 1);
        }
    }

    /// <summary>
    /// Draw it
    /// </summary>
    void OnGUI()
    {
        if (m_Controller != null)
        {
            // Top bar
            int nBars = 1;

            AnimatorControllerParameter[] parameters = m_Controller.parameters;
            nBars += parameters.Length;

            float startH = 0;

            // Calculate nBars based on layers
            for (int i = 0; i < m_Controller.layerCount; i++)
            {
                AnimatorClipInfo[] clipInfo = m_Controller.GetCurrentAnimatorClipInfo(i);
                AnimatorStateInfo currentState = m_Controller.GetCurrentAnimatorStateInfo(i);

                // nBars is not reset per layer, so each area adds the clip counts of all earlier
                // layers; with 2 parameters and one clip on each of two layers, heights are
                // (1+2+1)*35 = 140 and 175, the second starting at y 140.
                nBars += clipInfo.Length;

                Rect rect = new Rect(0, startH, 300, nBars * 35);

                if (m_LeftSide == false)
                {
                    rect = new Rect(Screen.width - 300, startH, 300, nBars * 35);
                }

                startH += rect.height;

                GUILayout.BeginArea(rect);

                DrawPair("Name", m_Controller.runtimeAnimatorController.name);
                for (int j = 0; j < clipInfo.Length; j++)
                {
                    // Every clip line of a layer shows the same current state short name hash
                    // after its clip name.
                    DrawPair("Clip " + j, clipInfo[j].clip.name + " " + currentState.shortNameHash);
                }



                // Draw parameter
                for (int j = 0; j < parameters.Length; j++)
                {
                    DrawParam(parameters[j]);
                }

                GUILayout.EndArea();
            }


        }
    }
    /// <summary>
    /// Triggers are read through GetBool, and any other parameter type leaves the value empty.
    /// </summary>
    private void DrawParam(AnimatorControllerParameter param)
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
            case AnimatorControllerParameterType.Trigger:
                value = m_Controller.GetBool(name).ToString();
                break;
        }

        DrawPair(name, value);
    }

    private void DrawPair(string title, string value)
    {
        // The title box is a fixed 100 by 30 pixels; the value label takes the rest of the row.
        GUILayoutOption width = GUILayout.Width(100);
        GUILayoutOption height = GUILayout.Height(30);

        GUILayout.BeginHorizontal();
        GUILayout.Box(title, width, height);
        GUILayout.Label(value);
        GUILayout.EndHorizontal();
    }
}
