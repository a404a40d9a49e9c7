/*
 * Checks that the big-endian writer and reader agree with each other and put the most significant
 * byte first. The first test writes one value of each type, checks some raw bytes and reads them
 * all back in the same order. The second builds a decimal directly from bytes.
 */
using System.IO;
using BRIVIMEX.IO;
using Xunit;

public class BinaryTests : GameTest
{
	[Fact]
	public void NumbersWrittenBigEndianReadBackEqual()
	{
		var stream = new MemoryStream();
		var writer = new BinaryWriterBigEndian(stream);
		writer.Write((short)-2);
		writer.Write((ushort)0xABCD);
		writer.Write(0x01020304);
		writer.Write(0xF1020304u);
		writer.Write(-5L);
		writer.Write(0x0102030405060708UL);
		writer.Write(1.5f);
		writer.Write(-2.25);
		writer.Write("s");
		writer.Flush();
		byte[] bytes = stream.ToArray();
		// -2 as a short is FF FE, then the ushort AB CD, then each 32-bit integer with its highest
		// byte first.
		Assert.Equal(new byte[] { 0xFF, 0xFE, 0xAB, 0xCD, 1, 2, 3, 4, 0xF1, 2, 3, 4 }, bytes[..12]);
		// The float starts at offset 28: 2 + 2 + 4 + 4 bytes, then 8 for the long and 8 for the
		// ulong; 1.5f in IEEE 754 single precision is 3F C0 00 00.
		Assert.Equal(new byte[] { 0x3F, 0xC0, 0, 0 }, bytes[28..32]);

		stream.Position = 0;
		var reader = new BinaryReaderBigEndian(stream);
		Assert.Equal(-2, reader.ReadInt16());
		Assert.Equal(0xABCD, reader.ReadUInt16());
		Assert.Equal(0x01020304, reader.ReadInt32());
		Assert.Equal(0xF1020304u, reader.ReadUInt32());
		Assert.Equal(-5L, reader.ReadInt64());
		Assert.Equal(0x0102030405060708UL, reader.ReadUInt64());
		Assert.Equal(1.5f, reader.ReadSingle());
		Assert.Equal(-2.25, reader.ReadDouble());
		Assert.Equal("s", reader.ReadString());
	}

	[Fact]
	public void ADecimalIsReadMostSignificantPartFirst()
	{
		byte[] bytes = new byte[16];
		bytes[1] = 1;   // flags: scale 1
		bytes[15] = 125; // low part
		// A value of 125 with scale 1 gives 125 / 10 = 12.5, which shows the reader takes the low
		// part from the last bytes.
		Assert.Equal(12.5m, new BinaryReaderBigEndian(new MemoryStream(bytes)).ReadDecimal());
	}
}
