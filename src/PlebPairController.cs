/*
 * Loads every PlebController under this transform and starts them together. Load creates a Task
 * sized to the controller count, and each controller's Load increments it; completion runs
 * Initialise and then the callback. Initialise marks the pair loaded and passes one random value
 * from the inspector range to every controller. OnEnable repeats this whenever the object is
 * enabled again.
 */
#region Using Statements
using System.Collections.Generic;
using UnityEngine;
using System;
#endregion

public class PlebPairController : MonoBehaviour
{
    #region Inspector Variables
    [SerializeField]
    private int m_MinRand;
    [SerializeField]
    private int m_MaxRand;
    #endregion

    #region Member Variables
    protected List<PlebController> m_Controllers;
    #endregion

    #region Properties
    public bool Loaded { get; private set; }
    #endregion

    #region Monobehaviour Functions
    protected virtual void Awake()
    {
        m_Controllers = new List<PlebController>();
        m_Controllers.AddRange(transform.FindComponents<PlebController>());
    }
    #endregion

    #region Library Functions
    public void Load(Action callback)
    {
        Task task = new Task(m_Controllers.Count, () =>
        {
            Initialise();
            callback.AttemptInvoke();
        });

        for (int i = 0; i < m_Controllers.Count; i++)
            m_Controllers[i].Load(task.Increment);
    }
    #endregion

    #region Member Functions
    private void OnEnable()
    {
        // Before the first load completes this does nothing, so controllers are never initialised
        // without their animator controller.
        if (Loaded)
            Initialise();
    }

    protected virtual void Initialise()
    {
        Loaded = true;

        // One value is shared so paired plebs stay in step, for example both wrestlers starting
        // from the same position.
        int rand = Utilities.GetRandom(m_MinRand, m_MaxRand);

        m_Controllers.ForEach((c) =>
        {
            c.Initialise(rand);
        });
    }
    #endregion
}
