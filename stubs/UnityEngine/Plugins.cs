// Part of the Unity engine stand-in: native plug-ins found by their import name, as Unity's plug-in importer maps a plug-in to the platform's library.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Loader;

namespace UnityEngine
{
    internal static class NativePlugins
    {
        /// <summary>Import name → the system library that stands for the plug-in on this platform.</summary>
        static readonly Dictionary<string, string> Libraries = new Dictionary<string, string>
        {
            { "webpdecoder", "libwebp.so.7" },
        };

#pragma warning disable CA2255 // the stand-in maps the names as soon as it is loaded
        [ModuleInitializer]
        internal static void Register()
        {
            AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) =>
            {
                string library;
                return Libraries.TryGetValue(name, out library) ? NativeLibrary.Load(library) : IntPtr.Zero;
            };
        }
    }
}
