/*
 * Signals calls such as Run or Update made before Init.
 */
namespace nuitrack
{
    public class ModuleNotInitializedException : System.Exception
    {
        public ModuleNotInitializedException() : base()
        {
        }
    }
}
