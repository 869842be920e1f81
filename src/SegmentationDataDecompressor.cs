/*
 * Declares an empty class with only a parameterless constructor, held as a field by
 * WirelessUserTracker.
 */
namespace nuitrack
{
    class SegmentationDataDecompressor
    {
        public SegmentationDataDecompressor()
        {
        }
    }
}
