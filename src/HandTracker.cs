/*
 * Declares the hand tracker module, its data type and its decompressor.
 */
namespace nuitrack
{
    public abstract class HandTracker : Module
    {
    }

    public class HandTrackerData
    {
    }

    class HandDataDecompressor
    {
    }
}
