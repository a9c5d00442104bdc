/*
 * Holds a byte array together with two integers, x and y.
 */
using UnityEngine;


namespace Bravonex.Lib.Asset {
    public class WebPParams {
        public byte[] data;
        public int x;
        public int y;
    }
}
