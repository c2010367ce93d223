// Stand-in for the MProtocol reader library: the members of Mpr and Mpu that 001's MProtocoll driver calls.
// One simulated reader ("COM1"); StandIn.Card is the tag in its field (null: none). The tag has an application
// block 0xC002 (byte 0 = 0, card number in bytes 5..7) and a vend block (VendBlock) holding the value in bytes
// 0..2 and the company in bytes 4..5. Fields are little-endian (lowest byte first).
using System;

namespace MProtocol
{
    /// <summary>The tag in the simulated reader's field and the reader's display; a test places the tag.</summary>
    public static class StandIn
    {
        public static Tag Card { get; set; }
        public static string[] Display { get; } = new string[2];
        public static uint ReaderState { get; set; }
    }

    public class Tag
    {
        public ulong Uid { get; set; }
        public uint CardNumber { get; set; }
        public uint VendBlock { get; set; } = 2;
        public uint Value { get; set; }
        public uint Company { get; set; }
    }

    public static class Mpu
    {
        public static uint GetField(byte[] data, int offset, int length)
        {
            uint value = 0;
            for (int i = length - 1; i >= 0; i--)
                value = (value << 8) | data[offset + i];
            return value;
        }

        public static void SetField(byte[] data, int offset, int length, uint value)
        {
            for (int i = 0; i < length; i++, value >>= 8)
                data[offset + i] = (byte)value;
        }

        /// <summary>Bit mask of the bytes offset..offset+length-1 of a block.</summary>
        public static uint Mask(int offset, int length)
        {
            return ((1u << length) - 1) << offset;
        }
    }

    public class Mpr
    {
        private const uint ERR_NO_TAG = 1;
        private const uint ERR_NO_BLOCK = 2;
        private const uint ERR_DEVICE = 3;
        private bool m_open;

        public static uint Init() { return 1; }

        public static void DllVers(out uint major, out uint minor, out uint build, out string name)
        {
            major = 1; minor = 0; build = 0; name = "MProtocol stand-in";
        }

        public static void GetName(uint device, out string name) { name = "COM" + (device + 1); }

        public uint Open(uint device, byte[] accessKeys)
        {
            if (device != 0)
                return ERR_DEVICE;
            m_open = true;
            return 0;
        }

        public void AppVers(out uint major, out uint minor, out uint build, out string name)
        {
            major = 1; minor = 0; build = 0; name = "Reader";
        }

        public void ReaderState(uint state) { StandIn.ReaderState = state; }

        public void Display(int mode, int line, string text) { StandIn.Display[line] = text; }

        public void DoPoll(int p1, int p2, int p3, out byte flag, out byte uidLength, out ulong uid, out uint returnLength)
        {
            Tag tag = StandIn.Card;
            flag = (byte)(m_open && tag != null ? 7 : 0);
            uidLength = (byte)(flag == 7 ? 4 : 0);
            uid = flag == 7 ? tag.Uid : 0;
            returnLength = uidLength;
        }

        public uint ReadBlock(uint block, byte[] data, out byte accessA, out byte accessB)
        {
            accessA = 1; accessB = 0xff;
            Tag tag = StandIn.Card;
            if (!m_open || tag == null)
                return ERR_NO_TAG;
            Array.Clear(data, 0, data.Length);
            if (block == 0xC002)
                Mpu.SetField(data, 5, 3, tag.CardNumber);
            else if (block == tag.VendBlock)
            {
                Mpu.SetField(data, 0, 3, tag.Value);
                Mpu.SetField(data, 4, 2, tag.Company);
            }
            else
                return ERR_NO_BLOCK;
            return 0;
        }

        public uint GetBlockAttr(uint block, out byte blockType, out byte count, out byte accessA, out byte accessB, out ushort blocksLeft, out ushort lastRead)
        {
            Tag tag = StandIn.Card;
            blockType = (byte)(tag != null && block == tag.VendBlock ? 0x01 : 0x00);
            count = 1; accessA = 1; accessB = 0xff; blocksLeft = 0; lastRead = 0;
            return m_open && tag != null ? 0 : ERR_NO_TAG;
        }

        public uint WriteBlock(uint block, byte[] data, byte mask, out byte accessA, out byte accessB)
        {
            accessA = 1; accessB = 0xff;
            Tag tag = StandIn.Card;
            if (!m_open || tag == null)
                return ERR_NO_TAG;
            if (block != tag.VendBlock)
                return ERR_NO_BLOCK;
            byte[] current = new byte[8];
            Mpu.SetField(current, 0, 3, tag.Value);
            Mpu.SetField(current, 4, 2, tag.Company);
            for (int i = 0; i < 8; i++)
                if ((mask & (1 << i)) != 0)
                    current[i] = data[i];
            tag.Value = Mpu.GetField(current, 0, 3);
            tag.Company = Mpu.GetField(current, 4, 2);
            return 0;
        }
    }
}
