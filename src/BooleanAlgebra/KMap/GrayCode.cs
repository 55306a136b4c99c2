/*
 * Converts between plain integers and reflected Gray code, and between integers and zero-padded
 * binary strings; KMap and KMapTile use these to turn a tile's row or column into variable bits
 * and back.
 */
using System;

namespace BooleanAlgebra.KMap
{
    [Serializable]
    public class GrayCode
    {

        public static int IntegerToGray(int n)
        {
            return (n ^ GetUnsignedRightShift(n, 1));
        }

        public static int GrayToInteger(int n)
        {
            int ret = n;
            // Folds in each further unsigned right shift, so each bit becomes the XOR of all code
            // bits at or above it; 3 gives 3 ^ 1 = 2.
            while ((n = GetUnsignedRightShift(n, 1)) != 0)
            {
                ret ^= n;
            }
            return ret;
        }

        private static int GetUnsignedRightShift(int value, int s)
        {
            return (int)((uint)value >> s);
        }

        /// <summary>
        /// Pads on the left only: n 2 with bits 3 gives "010", and a string already longer than
        /// bits is returned whole.
        /// </summary>
        public static string GrayToString(int n, int bits)
        {
            string str = Convert.ToString(n, 2);
            int add = bits - str.Length;
            for (int i = 0; i < add; i++)
            {
                str = "0" + str;
            }

            return str;
        }

        public static int StringToGray(string n)
        {

            // An empty string gives 0, which is what a map with no column variables passes in.
            if (n == "")
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(n, 2);
            }
        }
    }
}
