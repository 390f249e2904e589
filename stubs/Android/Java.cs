// Stand-in for Java.Lang and Android.Runtime of Mono.Android: the base class of every Java-side
// object, and the resource id hook that the app's Resource class calls.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
        }
    }
}

namespace Android.Runtime
{
    /// <summary>Called by the app's Resource class; ids here are fixed, so there is nothing to update.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
