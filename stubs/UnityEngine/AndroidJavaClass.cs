// Stand-in for Unity's AndroidJavaClass: the device's Java class is the C# class of the same full name.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        readonly Type type;

        public AndroidJavaClass(string className)
        {
            type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null)
                ?? Type.GetType(className) ?? throw new Exception("AndroidJavaClass: no class " + className);
        }

        public T CallStatic<T>(string methodName, params object[] args) =>
            (T)type.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
    }
}
