namespace Belvador
{
    /// <summary>
    /// Single-bit access to the packed calibration words.
    /// </summary>
    public static class BitExtensions
    {
        public static uint SetBit(this uint word, bool value, int bit)
        {
            return value ? word | (1u << bit) : word & ~(1u << bit);
        }

        public static bool GetBit(this uint word, int bit)
        {
            return (word & (1u << bit)) != 0;
        }
    }
}
