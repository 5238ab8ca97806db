/*
 * Fighter controller whose Awake only forwards to the base Awake.
 */
namespace LanbeTia.Unity.Mmaf
{
    public class CommentatorController : FighterController
    {
        #region Private Methods

        protected override void Awake()
        {
            base.Awake();
        }

        #endregion
    }
}
