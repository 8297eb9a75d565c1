// Stand-in for Mono.Android's Java.Lang / Java.IO / Java.Interop and Android.Runtime: plain .NET objects, no JVM.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        /// <summary>
        /// Always zero here, as no Java peer exists; Mono.Android gives the object's JNI handle
        /// until it is disposed.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
    }

    public class Throwable(string? message) : System.Exception(message);
    public class Exception(string? message) : Throwable(message);
    public class RuntimeException(string? message) : Exception(message);
    public class IllegalStateException(string? message) : RuntimeException(message);

    public abstract class Enum(string name) : Object
    {
        public override string ToString() => name;
    }

    public interface ICharSequence : Android.Runtime.IJavaObject, IEnumerable<char> { }

    public sealed class String(string value) : Object, ICharSequence
    {
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => value.GetEnumerator();
        public override string ToString() => value;
    }
}

namespace Java.IO
{
    public class File(string pathname) : Java.Lang.Object
    {
        public string AbsolutePath { get; } = System.IO.Path.GetFullPath(pathname);
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }
}
