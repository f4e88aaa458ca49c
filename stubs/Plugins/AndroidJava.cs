// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy,
// AndroidJavaRunnable), written from what the scripts call. Not Unity's code.
// This machine has no Java VM: creating a Java object or calling into Java throws, as it fails off Android.
// The scripts reach these calls only when Application.platform is Android (never here), except
// CytarenSdk.GetNoAds, which calls on a null UnityJo field and catches the NullReferenceException.
using System;

namespace UnityEngine
{
    /// <summary>A Java object. Off Android none can be made: the constructors and every call throw.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) : this(className) { }

        protected AndroidJavaObject(string className) => throw NoJava("create " + className);

        internal static Exception NoJava(string what) =>
            new NotSupportedException("No Java VM: cannot " + what + " (the Android bridge works only on Android).");

        public void Call(string methodName, params object[] args) => throw NoJava("call " + methodName);
        public T Call<T>(string methodName, params object[] args) => throw NoJava("call " + methodName);
        public void CallStatic(string methodName, params object[] args) => throw NoJava("call static " + methodName);
        public T CallStatic<T>(string methodName, params object[] args) => throw NoJava("call static " + methodName);
        public T Get<T>(string fieldName) => throw NoJava("read field " + fieldName);
        public T GetStatic<T>(string fieldName) => throw NoJava("read static field " + fieldName);

        /// <summary>Nothing is held on the Java side, so there is nothing to release.</summary>
        public void Dispose() { }
    }

    /// <summary>A Java class, for its static members.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>A C# object implementing a Java interface. Making one needs the interface's Java class.</summary>
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) => throw AndroidJavaObject.NoJava("implement " + javaInterface);
    }

    /// <summary>Code run on the Android UI thread (passed to runOnUiThread).</summary>
    public delegate void AndroidJavaRunnable();
}
