/*
 * Computes scroll bounds from how far the content exceeds its parent frame, then advances a
 * position by velocity each frame. Inside the bounds velocity decays by Friction. Outside them it
 * is scaled while held and replaced by a pull once released. The result is clamped to the bounds
 * widened by the overflow margin, and the tuning values are static and shared by every instance.
 */
using System;
using UnityEngine;

[Serializable]
public class Scroller
{
    public static float Threshold = 0.2f;
    public static float PullForce = 5f;
    public static float Friction = 0.9f;
    
	protected Vector2 m_Overflow;
    protected Vector2 m_Velocity;
	
    protected Vector2 m_Max;
    protected Vector2 m_Min;
    
    public Scroller(RectTransform content, ScrollDirection direction, bool overflow)
    {
        var frame = content.parent.GetComponent<RectTransform>();
        // Example: content 1200 high in an 800-high frame gives 400, so vertical positions run
        // from 0 to 400.
        var maxScroll = content.rect.size - frame.rect.size;
        var isVertical = direction == ScrollDirection.Vertical;
        
        // Overflow is half the frame on the scroll axis only, and zero when overflow is off.
        m_Overflow.x = frame.rect.width * (isVertical || !overflow ? 0f : 0.5f);
        m_Overflow.y = frame.rect.height * (!isVertical || !overflow ? 0f : 0.5f);

		m_Min.x = -maxScroll.x.Max(0f);
		m_Max.y = maxScroll.y.Max(0f);
        
        m_Velocity = Vector2.zero;
    }

    public bool ShouldBeScrollable
    {
        // True when content exceeds the frame on either axis, whatever the direction.
        get { return m_Min.x < 0f || m_Max.y > 0f; }
    }

    public Vector2 Velocity
    {
        get{ return m_Velocity; }
        set{ m_Velocity = value; }
    }
    
    public Vector2 Clamp(Vector2 position, bool includeOverflow = false)
    {
        if(includeOverflow)
        {
            return position.Clamp(m_Min - m_Overflow, m_Max + m_Overflow);
        }
        return position.Clamp(m_Min, m_Max);
    }
    
    public Vector2 UpdatePosition(Vector2 position, bool released)
    {
        m_Velocity = UpdateVelocity(position, released);
        
        var disp = m_Velocity * Time.deltaTime;
        var newPos = Clamp(position + disp, true);
        
        return newPos;
    }

    private Vector2 UpdateVelocity(Vector2 pos, bool released)
    {
        // Threshold is compared with squared speed, so released motion under about 0.45 units per
        // second stops.
        if(released && m_Velocity.sqrMagnitude < Threshold)
        {
            m_Velocity = Vector2.zero;
        }
        
        var scale = ScrollUtility.ComputeScale(pos, m_Min, m_Max, m_Overflow);
        var pull = ScrollUtility.ComputePull(pos, m_Min, m_Max, PullForce);

        m_Velocity.y = ChooseVelocity(m_Velocity.y, scale.y, pull.y, released, 0f);
        m_Velocity.x = ChooseVelocity(m_Velocity.x, scale.x, pull.x, released, 0f);
        
        return m_Velocity;
    }

    private float ChooseVelocity(float velo, float scale, float pull, bool released, float other)
    {
        if(scale == 1f)
        {
            // other is 0 in both calls, so this is plain decay: 100, then 90, then 81.
            var final = velo * Friction;
            final -= other / 3;
            return final;
        }
        
        if(!released)
        {
            return velo * scale;
        }
        return pull;
    }
}
