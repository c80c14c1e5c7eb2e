/*
 * Computes an 8-bit CRC over a byte buffer, passing each byte in turn through a shift-and-XOR step
 * that starts from zero.
 */
namespace Belvador
{
	/// <summary>
	/// Summary description for CRC8.
	/// </summary>
	public static class CRC8
	{
		public static byte ReturnCRC( byte [] p, int len)
		{
			byte crc=0;
			// Only the first len bytes count; len 0 returns 0, and len past p.Length throws.
			for(int i=0;i<len;i++) 
				crc = AddStep2CRC( crc, p[i]);
			return crc;
		}

		public static byte AddStep2CRC(byte crc, byte NextByte) 
		{
			crc ^= NextByte;

			for (int i= 8; i > 0; i--) 
			{
				if ((crc & 0x80) == 0x80) 
				{
					crc = (byte)((crc << 1) ^ 0x97);
				} 
				else 
				{
					crc <<= 1;
				}
			}
			return crc;
		}

	}
}
