/*
 * Defines the six gesture kinds by code, and declares the gesture recognizer module and its
 * decompressor.
 */
namespace nuitrack
{
    public enum GestureType
    {
        Waving = 0,
        SwipeLeft = 1,
        SwipeRight = 2,
        SwipeUp = 3,
        SwipeDown = 4,
        Push = 5
    }

    public abstract class GestureRecognizer : Module
    {
    }

    class GestureDataDecompressor
    {
    }
}
