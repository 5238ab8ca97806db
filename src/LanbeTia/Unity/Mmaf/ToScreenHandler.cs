/*
 * Delegate signature for a callback that receives an environment name and a hud name.
 */
namespace LanbeTia.Unity.Mmaf
{
    public delegate void ToScreenHandler(string environmentName, string hudName);
}
