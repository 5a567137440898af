namespace GarviTor.Maths.NumberTheory
{
    public static class ModularArithmetic
    {
        /// <summary>
        /// The value reduced into 0..modulus-1, also for negative values (e.g. -1 mod 360 = 359),
        /// so raster indices wrap round.
        /// </summary>
        public static int ModularReduction(int value, int modulus)
        {
            int remainder = value % modulus;
            return remainder < 0 ? remainder + modulus : remainder;
        }

        /// <summary>
        /// The same for an unsigned modulus, as raster widths and heights are.
        /// </summary>
        public static int ModularReduction(int value, uint modulus)
        {
            return ModularReduction(value, (int)modulus);
        }
    }
}
