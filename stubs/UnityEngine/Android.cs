// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass (prints each call and answers; not Unity's code).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (typeof(FieldType) == typeof(AndroidJavaObject))
            {
                return (FieldType)(object)new AndroidJavaObject(className + "." + fieldName);
            }
            // Any field type but AndroidJavaObject gives the default value here, unlike Unity,
            // which reads the Java static field.
            return default;
        }

        // Prints `[Android] method(args)`; a bool answer is true.
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Print(methodName, args);
            return typeof(ReturnType) == typeof(bool) ? (ReturnType)(object)true : default;
        }

        private static void Print(string methodName, object[] args)
        {
            System.Console.WriteLine("[Android] " + methodName + "(" + string.Join(", ", args ?? new object[0]) + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
