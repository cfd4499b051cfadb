using System;
using System.Linq;
using System.Security.Cryptography;
using FXLibrary;

namespace HDCP1xBasic
{
    /// <summary>
    /// Crypto unit (CAU) of one TE engine, working in the engine's AHB window. Both cores build
    /// one per engine in set_base_addr, so the parent is taken as object.
    /// </summary>
    public class hdcp2xCAU
    {
        public uint ahb_sel;
        public uint cau_sel;
        public FX2intf FXintf;
        public object pParent;

        public hdcp2xCAU(uint ahb_sel, uint cau_sel, FX2intf FXintf, object pParent)
        {
            this.ahb_sel = ahb_sel;
            this.cau_sel = cau_sel;
            this.FXintf = FXintf;
            this.pParent = pParent;
        }

        /// <summary>
        /// AES-128 encryption of one 16-byte block (mode 0, the only mode the cores use).
        /// </summary>
        public uint cau_aes(byte[] key, byte[] input, ref byte[] output, uint mode = 0)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.Key = key;
                aes.CreateEncryptor().TransformBlock(input, 0, 16, output, 0);
            }
            return 0;
        }

        /// <summary>
        /// V = HMAC-SHA256(Receiver ID list || RxInfo || seq_num_V, kd) with kd = dkey0 || dkey1
        /// (32 bytes at key_addr); the 32-byte V goes to result_addr. All addresses are in this
        /// engine's AHB window; hmac_tmp_addr is the engine's work area.
        /// </summary>
        public uint hmac_sha_VIrq(uint device_count, uint hmac_tmp_addr, uint key_addr, uint receiver_id_addr, uint rxinfo_addr, uint seq_num_v_addr, uint result_addr)
        {
            return hmac_sha(key_addr, false, result_addr, Read(receiver_id_addr, 5 * device_count), Read(rxinfo_addr, 2), Read(seq_num_v_addr, 3));
        }

        /// <summary>
        /// M = HMAC-SHA256(StreamID_Type || seq_num_M, SHA256(kd)), with every address taken from
        /// the constant table the core wrote at Const_addr (kd at dkey0, k, StreamID_Type,
        /// seq_num_M, result at hmac_result).
        /// </summary>
        public uint hmac_sha_MIrqPreSet()
        {
            Func<uint, uint> preset = slot => (FXintf.AHBReadByte(ahb_sel, hdcp1xTE_core.Const_addr + 2 * slot) | (FXintf.AHBReadByte(ahb_sel, hdcp1xTE_core.Const_addr + 2 * slot + 1) << 8)) & 0x1fff;
            byte[] k = Read(preset(7), 2);
            return hmac_sha(preset(0), true, preset(19), Read(preset(10), 2u * (uint)((k[0] << 8) | k[1])), Read(preset(9), 3));
        }

        /// <summary>
        /// HMAC-SHA256 of msg_size bytes at msg_addr with the 32-byte key at key_addr (H' with kd,
        /// L' with kd XOR rrx); the 32-byte result goes to result_addr.
        /// </summary>
        public uint hmac_sha_Irq(uint key_addr, uint msg_addr, uint msg_size, uint result_addr)
        {
            return hmac_sha(key_addr, false, result_addr, Read(msg_addr, msg_size));
        }

        /// <summary>
        /// Copies len bytes from src_addr to dst_addr inside this engine's AHB window.
        /// </summary>
        public uint ahb_copy_Irq(uint src_addr, uint dst_addr, uint len, uint irq = 0)
        {
            return FXintf.AHB_write_array(ahb_sel, dst_addr, len, Read(src_addr, len));
        }

        uint hmac_sha(uint key_addr, bool hash_key, uint result_addr, params byte[][] message)
        {
            byte[] key = Read(key_addr, 32);
            if (hash_key)
            {
                using (SHA256 sha = SHA256.Create())
                    key = sha.ComputeHash(key);
            }
            using (HMACSHA256 hmac = new HMACSHA256(key))
                return FXintf.AHB_write_array(ahb_sel, result_addr, 32, hmac.ComputeHash(message.SelectMany(part => part).ToArray()));
        }

        byte[] Read(uint addr, uint size)
        {
            byte[] buf = new byte[size];
            FXintf.AHB_read_array(ahb_sel, addr, size, ref buf);
            return buf;
        }
    }
}
