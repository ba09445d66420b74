using System.Diagnostics.CodeAnalysis;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Helpers
{
    /// <summary>
    /// Contains helper functions for using bit operations.
    /// </summary>
    public static class BitOperationHelpers
    {
        /// <summary>
        /// De Bruijn repository
        /// </summary>
        private static int[] DeBruijnBitPosition =   
        {
            0, 1, 28, 2, 29, 14, 24, 3, 
            30, 22, 20, 15, 25, 17, 4, 8, 
            31, 27, 13, 23, 21, 19, 16, 7, 
            26, 12, 18, 6, 11, 5, 10, 9
        };
        /// <summary>
        /// Counts the number of unset bits until the last set bit in the value.
        /// </summary>
        /// <param name="value">The value to evaluate the bits on.</param>
        /// <returns>Number of trailing unset beats.</returns>
        /// <remarks>Uses De Bruijin bit hack</remarks>
        public static int CountTrailingUnsetBits(this uint value)
        {
            // value & -value keeps only the lowest set bit. The product wraps in 32 bits and the
            // shift keeps its top five bits, giving an index 0-31 into the 32-entry table.
            // Example: 12 isolates to 4, which lands on index 3, which holds 2.
            uint v = ((uint)(value & -value) * 0x077CB531U ) >> 27;
            // Zero gives index 0 and so returns 0, the same as any odd value.
            return BitOperationHelpers.DeBruijnBitPosition[v];
        }
        /// <summary>
        /// Counts the number of set bits in the value. Can be used to determine how many bits are fused together.
        /// </summary>
        /// <param name="value">The value to evaluate the bits on.</param>
        /// <returns>Number of set bits.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "value-1", Justification = "Cannot overflow as loop spins until value is zero")]
        public static int SetBitCount(this uint value)
        {
            int bitCount = 0;
            // Loop will run until all bits are removed. Complexity is based on number of true bits
            // of uint.MaxValue = 32
            // Complexity 2 times number of true bits.
            // Worst case = 64 x R
            // Best case = 1 x R
            // Average case = 32.5 x R
            bitCount = 0;
            // Average case 16, Worst case 32, Best case Zer0
            while (0 != value)
            {
                // Removes least significant set bit. No need to mask to zeroth bit.
                value &= value - 1;
                bitCount++;
            }

            // Example: 11 (1011) passes through 1010, 1000 and 0, and returns 3. Zero skips the
            // loop and returns 0.
            return bitCount;

        }
    }
}
