/*
 * Declares delegate types for event handlers, one taking a CEvent argument and one taking none.
 */
using Bravonex.Helper;
using UnityEngine;
using UnionAssets.FLE;

namespace UnionAssets.FLE {
    public delegate void DataEventHandlerFunction(CEvent e);
    public delegate void EventHandlerFunction();
}
