// Engine stand-in (written from the game's calls): UnityEngine.Input. There is no keyboard, mouse,
// touch screen or gyroscope here: no key or button is held, there are no touches, the pointer
// rests at the origin and the gyroscope reports no rotation.
namespace UnityEngine
{
    public static class Input
    {
        static readonly Gyroscope s_Gyro = new Gyroscope();

        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;
        public static Gyroscope gyro => s_Gyro;

        public static Touch GetTouch(int index) => throw new UnityException("Index out of bounds.");
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 rotationRate => Vector3.zero;
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        A = 97,
        E = 101,
        Q = 113,
        R = 114,
        T = 116,
        W = 119,
        Y = 121,
        Z = 122,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        KeypadPlus = 270,
        UpArrow = 273,
        LeftControl = 306,
        LeftAlt = 308,
    }
}
