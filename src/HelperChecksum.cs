/// <summary>
/// CRC-32 (IEEE) of downloaded data, checked against the one named in its URL.
/// </summary>
public static class HelperChecksum
{
	private static uint[] table = null;

	public static uint GetChecksum(byte[] bytes)
	{
		if (table == null)
		{
			table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				table[i] = c;
			}
		}

		uint crc = 0xFFFFFFFFu;
		foreach (byte b in bytes)
		{
			crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
		}
		return crc ^ 0xFFFFFFFFu;
	}
}
