/*
 * Arena environment whose initialisation completes once both the base setup and the combat
 * director's environment setup report through one shared two-count Task.
 */
using LanbeTia.Unity.Mmaf;
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class ArenaController : EnvironmentController {
        public override void Initialise(Action callback) {
            var task = new Task(2, callback);

            base.Initialise(task.Increment);

            CombatInfo.Instance.Director.EnvironmentInitialise(task.Increment);
        }
    }
}
