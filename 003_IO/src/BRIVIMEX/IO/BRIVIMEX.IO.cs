/*
 * Big-endian counterparts of BinaryReader and BinaryWriter. Each override reads or writes the same
 * byte count as the base member, then reverses the bytes before converting with BitConverter.
 * BitConverter uses machine byte order, so the reversal produces big-endian data on little-endian
 * hosts such as x86 and most ARM devices. Members not overridden here, such as ReadString,
 * ReadByte or Write(byte[]), keep the base behaviour.
 */
using System;
using System.IO;

namespace BRIVIMEX.IO
{
    public class BinaryReaderBigEndian : BinaryReader
    {
        public BinaryReaderBigEndian(Stream stream)
            : base(stream)
        { }

        public override decimal ReadDecimal()
        {
            // After reversing all 16 bytes, bits[0] comes from the last four stream bytes and
            // bits[3] from the first four, each read big-endian. The stream therefore holds the
            // flags word first, then the high, middle and low 32-bit parts.
            var bytes = ReadBytes(16);
            Array.Reverse(bytes);
            var bits = new int[4];
            for (var i = 0; i < 4; i++)
                bits[i] = BitConverter.ToInt32(bytes, i * 4);
            return new decimal(bits);
        }
        public override double ReadDouble()
        {
            // At the end of the stream ReadBytes returns a shorter array, so a truncated value
            // surfaces as an exception from BitConverter rather than an EndOfStreamException; the
            // same holds for every reader override below.
            var bytes = ReadBytes(8);
            Array.Reverse(bytes);
            return BitConverter.ToDouble(bytes, 0);
        }
        public override float ReadSingle()
        {
            var bytes = ReadBytes(4);
            Array.Reverse(bytes);
            return BitConverter.ToSingle(bytes, 0);
        }
        public override short ReadInt16()
        {
            var bytes = ReadBytes(2);
            Array.Reverse(bytes);
            return BitConverter.ToInt16(bytes, 0);
        }
        public override ushort ReadUInt16()
        {
            var bytes = ReadBytes(2);
            Array.Reverse(bytes);
            return BitConverter.ToUInt16(bytes, 0);
        }
        public override int ReadInt32()
        {
            var bytes = ReadBytes(4);
            Array.Reverse(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }
        public override uint ReadUInt32()
        {
            var bytes = ReadBytes(4);
            Array.Reverse(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }
        public override long ReadInt64()
        {
            var bytes = ReadBytes(8);
            Array.Reverse(bytes);
            return BitConverter.ToInt64(bytes, 0);
        }
        public override ulong ReadUInt64()
        {
            var bytes = ReadBytes(8);
            Array.Reverse(bytes);
            return BitConverter.ToUInt64(bytes, 0);
        }
    }

    public class BinaryWriterBigEndian : BinaryWriter
    {
        public BinaryWriterBigEndian(Stream stream)
            : base(stream)
        {
        }

        public override void Write(double value)
        {
            // Write(bytes) resolves to the base Write(byte[]) overload, which writes the array raw
            // without a length prefix and does not re-enter these overrides.
            var bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            Write(bytes);
        }
        public override void Write(float value)
        {
            var bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            Write(bytes);
        }
        public override void Write(short value)
        {
            var bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            Write(bytes);
        }
        public override void Write(ushort value)
        {
            var bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            Write(bytes);
        }
        public override void Write(int value)
        {
            var bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            Write(bytes);
        }
        public override void Write(uint value)
        {
            var bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            Write(bytes);
        }
        public override void Write(long value)
        {
            var bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            Write(bytes);
        }
        public override void Write(ulong value)
        {
            var bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            Write(bytes);
        }
    }
}
