/*
 * Event data holding one typed Body value; the implicit conversion lets a bare value be passed as
 * the event args.
 */
using UnityEngine;
using System;

namespace LanmeTia
{
    public class CustomEventArgs<T> : EventArgs
    {
        public T Body { get; protected set; }

        public CustomEventArgs(T body)
        {
            Body = body;
        }

        public static implicit operator CustomEventArgs<T>(T body)
        {
            return new CustomEventArgs<T>(body);
        }
    }
}
