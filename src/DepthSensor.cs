/*
 * Declares the depth sensor module with its output mode, a frame type and a decompressor.
 */
namespace nuitrack
{
    public abstract class DepthSensor : Module
    {
        protected OutputMode mode;
    }

    public class DepthFrame
    {
    }

    class DepthDataDecompressor
    {
    }
}
