/*
 * Returns the runtime type of obj; a null receiver throws NullReferenceException.
 */
using System;

namespace LanmeTia.Reflection
{
    public static class Extensions
    {
        public static Type LUGetType(this object obj)
        {
            return obj.GetType();
        }
    }
}
