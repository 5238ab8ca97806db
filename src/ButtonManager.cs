/*
 * Polls mouse and Escape input each frame and routes presses to buttons on two layers, one raycast
 * from the main camera and one from the HUD camera, through two ButtonController instances. On
 * press, hits from both controllers are merged and sorted by sort layer, then filtered. The first
 * hit is pressed unless it is a blocker, later hits only if they are click-through, and a
 * BlockerButton ends the walk. Release and hold go to both controllers, and a release also spawns
 * a ripple effect parented here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonManager : MonoSingleton<ButtonManager>
{
    public event Action BackButton = delegate {};

    private ButtonController m_3d;
    private ButtonController m_2d;

    private string m_Tag;
    
    public void Initialise()
    {
        if(!MonoSingleton<CameraMan>.IsAlive)
        {
            MonoSingleton<CameraMan>.Instance.Initialise();
        }
        // Each call builds fresh controllers, so buttons added to the previous pair are no longer
        // held by them; every RectButton calls this when it wakes.
        m_3d = new ButtonController(MonoSingleton<CameraMan>.Instance.MainCam, RectButton.Layer3d);
        m_2d = new ButtonController(MonoSingleton<CameraMan>.Instance.HudCam, RectButton.Layer2d);
    }

    public void SetCurrentTag(string tag)
    {
        m_Tag = tag;
    }

    public void ClearCurrentTag(string tag = null)
    {
        // With no argument the tag is cleared unconditionally; with one, only if it still matches,
        // so clearing a stale tag leaves a newer one in place.
        if(tag == null || m_Tag == tag)
        {
            m_Tag = null;
        }
    }

    public void ToggleInput(bool state)
    {
        // A disabled behaviour gets no Update calls, so this stops all polling here, Escape
        // included.
        enabled = state;
    }

    public void KillRipples()
    {
        // FireRipple parents ripples here, so this destroys every Canvas under this object,
        // ripples included.
        var tmp = GetComponentsInChildren<Canvas>().ToList();
        tmp.ForEach(obj => Destroy(obj.gameObject));
    }
    
    public List<RaycastHit> RaycastAtCurrentMousePosition(bool is2d)
    {
        return is2d ? m_2d.RaycastAtCurrentMousePosition() : m_3d.RaycastAtCurrentMousePosition();
    }
    
    private void Update()
    {
        // Escape takes the frame: the return skips mouse handling until the next frame.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            BackButton.Invoke();
            return;
        }

        if(Input.GetMouseButtonDown(0))
        {
            OnInputDown();
        }
        else if(Input.GetMouseButtonUp(0))
        {
            FireRipple();
            
            if(m_2d != null) { m_2d.OnInputUp(); }
            if(m_3d != null) { m_3d.OnInputUp(); }
        }
        else if(Input.GetMouseButton(0))
        {
            if(m_2d != null) { m_2d.OnInputHold();}
            if(m_3d != null) { m_3d.OnInputHold();}
        }
    }

    private void OnInputDown()
    {
        ClearButtons();

        if(m_2d != null && m_3d != null)
        {
            var max = new List<RectButton>();
            var m2d = m_2d.GetHitButtons(m_Tag);
            var m3d = m_3d.GetHitButtons(m_Tag);
            
            max.AddRange(m2d);
            max.AddRange(m3d);
            max.Sort(Comparisons.BySortLayer);

            // Trace for sorted hits [A, B, C] where only B is click-through: A is pressed at index
            // 0, B is pressed, C is skipped; if A were a BlockerButton, nothing would be pressed.
            for(int i = 0; i < max.Count; i++)
            {
                if(!max[i].ClickThrough && i > 0)
                {
                    continue;
                }
                if(max[i] is BlockerButton)
                {
                    break;
                }
                
                // Membership in the 2d hit list decides which controller the button is added to.
                if(m2d.Contains(max[i]))
                {
                    m_2d.AddButton(max[i]);
                }
                else
                {
                    m_3d.AddButton(max[i]);
                }
                
                max[i].OnPointerDown();
            }
        }
    }
    
    private void ClearButtons()
    {
        if(m_2d != null)
        {
            m_2d.ClearButtons();
        }

        if(m_3d != null)
        {
            m_3d.ClearButtons();
        }
    }

    private void FireRipple()
    {
        // No ripple is spawned while time scale is 0.
        if(Time.timeScale > 0f)
        {
            var canvas = ObjectHolder.Get<RectTransform>("Effects", "FxRipple");
            var temp = canvas.FindRect("FxRipple");
            var eft = temp.GetComponent<UiEffect>();
            
            // Completion destroys the whole ripple canvas, so each finished ripple leaves no
            // object behind.
            eft.Play(() => Destroy(canvas.gameObject));
            
            temp.anchoredPosition = Input.mousePosition;
            // Keeping world position leaves the ripple where it was placed after reparenting.
            canvas.SetParent(transform, true);
        }
    }
}
