/*
 * Runs both directions of the HDCP 2.x AKE and locality-check messages for the test engine. With
 * dir "tx" a method builds the payload in the device's AHB message buffer and sends it; with dir
 * "rx" it waits for the header and payload, then reads or checks them. Every message method bumps
 * g_MsgLine, may log, and enqueues that number in its msgLineQueue slot on the way out, but early
 * error returns skip the enqueue. State passes through shared fields (Rtx, Rrx, Km, Rn, the
 * Paired_ values) and through the kd that derive_kd writes to dkey0_addr. AKE_No_Stored_km or
 * AKE_Stored_km must therefore run before AKE_Send_H_prime and LC_Send_L_prime.
 */
using System;
using System.Collections;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;

namespace HDCP2xBasic
{
    public partial class hdcp2xTE_core
    {
        // per Table 2-1 in the HDCP2.2 spec: rtx || TxCaps
        public uint AKE_Init(string dir, devstruct dev, uint time = 0)
        {
            // Numbers this message's log line; the same number is queued in the message's
            // msgLineQueue slot just before a normal return.
            g_MsgLine++;
            // With g_MsgLine 1, device name "DUT" and dir "tx", this logs "1   DUT->tx::AKE_Init";
            // the number is left-aligned in four columns and any dir other than "tx" gets "<-".
            if (g_verbose != 0)
                print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));

            uint error = 0;
            // Every AKE_Init starts a new authentication, so the repeater counters start again.
            Seq_num_V = 0;
            Seq_num_M = 0;
            RepeaterAuth_Send_Ack_rcv = 0;
            RepeaterAuth_Stream_Manage_rcv = 0;

            // A dir other than "tx" or "rx" sends and reads nothing, yet still counts, queues the
            // line and returns 0.
            if (dir == "tx")
            {
                // rtx is the one READ_AKEINIT_RX (or a full authentication) drew last.
                FXintf.AHB_write_array(dev.ahb_sel, msg_base_addr[(int)msg_indx.AKE_Init], 8, Rtx);
                // TxCaps sits right after the 8-byte rtx, and AKE_Send_H_prime later reads both
                // back from these same offsets of the AKE_Init buffer.
                FXintf.AHB_write_array(dev.ahb_sel, msg_base_addr[(int)msg_indx.AKE_Init] + 8, 3, TxCaps);
                error = send_msg(dev, msg_indx.AKE_Init, time);
            }
            else if (dir == "rx")
            {
                error = receive_msg(dev, msg_indx.AKE_Init, time);
                if (error != 0) return error;
                // Rtx keeps the received rtx, but key derivation and H' read rtx straight from
                // this buffer rather than from Rtx.
                FXintf.AHB_read_array(dev.ahb_sel, msg_base_addr[(int)msg_indx.AKE_Init], 8, ref Rtx);
            }

            msgLineQueue[(byte)msg_indx.AKE_Init].Enqueue(g_MsgLine);
            return error;
        }

        // per Table 2-2 in the HDCP2.2 spec: certrx || rrx || RxCaps
        public uint AKE_Send_Cert(string dir, devstruct dev, uint time = 0)
        {
            g_MsgLine++;
            if (g_verbose != 0)
                print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));

            uint error = 0;
            if (dir == "tx")
            {
                // The certificate (load_otp), rrx and RxCaps (sink_init) are already in place.
                error = send_msg(dev, msg_indx.AKE_Send_Cert, time);
            }
            else if (dir == "rx")
            {
                error = receive_msg(dev, msg_indx.AKE_Send_Cert, time);
                if (error != 0) return error;
                // The rrx of the previous authentication is kept for CHECK_2xEncrypted_ID_NOT_EQUAL_RRX.
                Buffer.BlockCopy(Rrx, 0, Prev_Rrx, 0, 8);
                // The new rrx is taken from Rrx_addr, the place where dkey_in and LC_Send_L_prime
                // read it.
                FXintf.AHB_read_array(dev.ahb_sel, Rrx_addr, 8, ref Rrx);

                // The DCP LLC signature (RSASSA-PKCS1-v1_5, SHA-256) covers Receiver ID, kpubrx and
                // the reserved bytes, and is checked with kpubdcp.
                byte[] cert = ahb_read(dev, Certrx_Rx_ID, 522);
                // kpubdcp is laid out as a 384-byte modulus followed by the exponent bytes, which
                // is how the split below takes it apart.
                byte[] kpubdcp = (g_UseTestKey != 0) ? TestDCPkpub : DCPkpub;
                bool valid = false;
                // A CryptographicException from the import or the verify leaves valid false, so a
                // malformed key or signature is reported the same way as a mismatch.
                try
                {
                    using (RSA rsa = RSA.Create())
                    {
                        rsa.ImportParameters(new RSAParameters { Modulus = kpubdcp.Take(384).ToArray(), Exponent = kpubdcp.Skip(384).ToArray() });
                        valid = rsa.VerifyData(cert.Take(138).ToArray(), cert.Skip(138).ToArray(), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    }
                }
                catch (CryptographicException) { }
                // By this point Prev_Rrx and Rrx are already updated even though the message is
                // rejected and not queued.
                if (!valid)
                {
                    print_result(string.Format("Error: Receiver certificate signature does not verify with kpubdcp!!!\r\n"));
                    return Error_msg_payload;
                }
            }

            msgLineQueue[(byte)msg_indx.AKE_Send_Cert].Enqueue(g_MsgLine);
            return error;
        }

        // per Table 2-3 in the HDCP2.2 spec: Ekpub(km), RSAES-OAEP (SHA-256) with kpubrx
        public uint AKE_No_Stored_km(string dir, devstruct dev, uint time = 0)
        {
            g_MsgLine++;
            if (g_verbose != 0)
                print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));

            uint error = 0;
            uint addr = msg_base_addr[(int)msg_indx.AKE_No_Stored_km];
            try
            {
                if (dir == "tx")
                {
                    // km is random, a facsimile value, or left as it was, depending on the draw
                    // rules.
                    draw(Km, TestKm0, TestKm1);
                    // RSA-1024 with OAEP gives exactly 128 bytes, the size of Ekpub(km) in the
                    // message.
                    using (RSA rsa = receiver_rsa(dev, false))
                        FXintf.AHB_write_array(dev.ahb_sel, addr, 128, rsa.Encrypt(Km, RSAEncryptionPadding.OaepSHA256));
                    // kd must be derived from the new km before the H' exchange that follows,
                    // since H' is keyed with it.
                    derive_kd(dev);
                    error = send_msg(dev, msg_indx.AKE_No_Stored_km, time);
                }
                else if (dir == "rx")
                {
                    error = receive_msg(dev, msg_indx.AKE_No_Stored_km, time);
                    if (error != 0) return error;
                    // The receiver side needs the private key from PrvKey_addr; a decryption
                    // failure lands in the catch below.
                    using (RSA rsa = receiver_rsa(dev, true))
                        Km = rsa.Decrypt(ahb_read(dev, addr, 128), RSAEncryptionPadding.OaepSHA256);
                    derive_kd(dev);
                }
            }
            catch (CryptographicException)
            {
                // Reached on any CryptographicException in either direction, including a bad key
                // import, and the message is then not queued.
                print_result(string.Format("Error: km does not pass the receiver's RSA key!!!\r\n"));
                return Error_msg_payload;
            }

            msgLineQueue[(byte)msg_indx.AKE_No_Stored_km].Enqueue(g_MsgLine);
            return error;
        }

        // per Table 2-4 in the HDCP2.2 spec: Ekh(km) || m
        public uint AKE_Stored_km(string dir, devstruct dev, uint time = 0)
        {
            g_MsgLine++;
            if (g_verbose != 0)
                print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));

            uint error = 0;
            uint addr = msg_base_addr[(int)msg_indx.AKE_Stored_km];
            if (dir == "tx")
            {
                // Only the receiver that sent the last AKE_Send_Pairing_Info has a stored km.
                if (!g_Paired || !ahb_read(dev, Certrx_Rx_ID, 5).SequenceEqual(Paired_RxID))
                    return Error_undef_RxID;
                // The stored km is restored so that the derive_kd call below and any later Ekh
                // work use the paired value; the message carries Ekh(km) in 16 bytes, then m in 16
                // bytes.
                Buffer.BlockCopy(Paired_Km, 0, Km, 0, 16);
                FXintf.AHB_write_array(dev.ahb_sel, addr, 16, Paired_Ekh_Km);
                FXintf.AHB_write_array(dev.ahb_sel, addr + 16, 16, Paired_m);
                // kd comes from the restored km together with the rtx and rrx of this session.
                derive_kd(dev);
                error = send_msg(dev, msg_indx.AKE_Stored_km, time);
            }
            else if (dir == "rx")
            {
                error = receive_msg(dev, msg_indx.AKE_Stored_km, time);
                if (error != 0) return error;
                // The arguments are m from addr + 16 and Ekh(km) from addr; because XOR undoes
                // itself, ekh_km returns km here.
                Km = ekh_km(dev, ahb_read(dev, addr + 16, 16), ahb_read(dev, addr, 16));
                derive_kd(dev);
            }

            msgLineQueue[(byte)msg_indx.AKE_Stored_km].Enqueue(g_MsgLine);
            return error;
        }

        // per Table 2-5 in the HDCP2.2 spec: rrx
        public uint AKE_Send_rrx(string dir, devstruct dev, uint time = 0)
        {
            g_MsgLine++;
            if (g_verbose != 0)
                print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));

            uint error = 0;
            uint addr = msg_base_addr[(int)msg_indx.AKE_Send_rrx];
            if (dir == "tx")
            {
                // The tx side sends whatever Rrx the core holds at this point.
                FXintf.AHB_write_array(dev.ahb_sel, addr, 8, Rrx);
                error = send_msg(dev, msg_indx.AKE_Send_rrx, time);
            }
            else if (dir == "rx")
            {
                error = receive_msg(dev, msg_indx.AKE_Send_rrx, time);
                if (error != 0) return error;
                FXintf.AHB_read_array(dev.ahb_sel, addr, 8, ref Rrx);
                // Writing rrx to Rrx_addr makes later derive_kd, pairing and L' use the rrx just
                // received.
                FXintf.AHB_write_array(dev.ahb_sel, Rrx_addr, 8, Rrx);
            }

            msgLineQueue[(byte)msg_indx.AKE_Send_rrx].Enqueue(g_MsgLine);
            return error;
        }

        // per Table 2-6 in the HDCP2.2 spec: H' = HMAC-SHA256(rtx || RxCaps || TxCaps, kd)
        public uint AKE_Send_H_prime(string dir, devstruct dev, uint time = 0)
        {
            g_MsgLine++;
            if (g_verbose != 0)
                print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));

            uint error = 0;
            uint addr = msg_base_addr[(int)msg_indx.AKE_Send_H_prime];
            uint init_addr = msg_base_addr[(int)msg_indx.AKE_Init];
            // The 14-byte H' message is rtx (8) from the AKE_Init buffer, then RxCaps (3), then
            // TxCaps (3) from offset 8 of that buffer: 8 + 3 + 3 = 14.
            byte[] h = ahb_read(dev, init_addr, 8).Concat(ahb_read(dev, RxCaps_addr, 3)).Concat(ahb_read(dev, init_addr + 8, 3)).ToArray();
            // The three pieces are staged as one contiguous block because hmac_sha_Irq reads its
            // message from a single address.
            FXintf.AHB_write_array(dev.ahb_sel, hmac_buf_tmp_addr, 14, h);
            if (dir == "tx")
            {
                // Each address keeps only its low 13 bits, so for example 0x2345 becomes 0x0345,
                // and the CAU uses these as offsets in the engine's window.
                dev.CAU.hmac_sha_Irq(dkey0_addr & 0x1fff, hmac_buf_tmp_addr & 0x1fff, 14, addr & 0x1fff);
                // An invalid H' replaces the first half of the computed one.
                if (lv_Invalid_H != 0)
                    FXintf.AHB_write_array(dev.ahb_sel, addr, 16, Invalid_Data);
                error = send_msg(dev, msg_indx.AKE_Send_H_prime, time);
            }
            else if (dir == "rx")
            {
                error = receive_msg(dev, msg_indx.AKE_Send_H_prime, time);
                if (error != 0) return error;
                // The receiver computes its own reference at hmac_result_addr, and check_prime
                // compares all 32 bytes against the received H'.
                dev.CAU.hmac_sha_Irq(dkey0_addr & 0x1fff, hmac_buf_tmp_addr & 0x1fff, 14, hmac_result_addr & 0x1fff);
                error = check_prime(dev, addr, "H'");
            }

            msgLineQueue[(byte)msg_indx.AKE_Send_H_prime].Enqueue(g_MsgLine);
            return error;
        }

        // per Table 2-7 in the HDCP2.2 spec: Ekh(km)
        public uint AKE_Send_Pairing_Info(string dir, devstruct dev, uint time = 0)
        {
            g_MsgLine++;
            if (g_verbose != 0)
                print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));

            uint error = 0;
            uint addr = msg_base_addr[(int)msg_indx.AKE_Send_Pairing_Info];
            // m = rtx || rrx
            byte[] m = new byte[16];
            dkey_in(dev, ref m);
            if (dir == "tx")
            {
                // Ekh(km) = km XOR AES(kh, m), written as the whole 16-byte payload.
                FXintf.AHB_write_array(dev.ahb_sel, addr, 16, ekh_km(dev, m, Km));
                error = send_msg(dev, msg_indx.AKE_Send_Pairing_Info, time);
            }
            else if (dir == "rx")
            {
                error = receive_msg(dev, msg_indx.AKE_Send_Pairing_Info, time);
                if (error != 0) return error;
                // The source keeps km, Ekh(km) and m for AKE_Stored_km to this receiver.
                g_Paired = true;
                Paired_RxID = ahb_read(dev, Certrx_Rx_ID, 5);
                Paired_Ekh_Km = ahb_read(dev, addr, 16);
                // The clone matters because draw fills Km in place, so a later authentication
                // would otherwise change the stored km.
                Paired_Km = (byte[])Km.Clone();
                // m is a local array made by this call, so it is kept as is.
                Paired_m = m;
            }

            msgLineQueue[(byte)msg_indx.AKE_Send_Pairing_Info].Enqueue(g_MsgLine);
            return error;
        }

        // per Table 2-8 in the HDCP2.2 spec: rn
        public uint LC_Init(string dir, devstruct dev, uint time = 0)
        {
            g_MsgLine++;
            if (g_verbose != 0)
                print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));

            uint error = 0;
            if (dir == "tx")
            {
                // rn follows the same random or facsimile rules as km.
                draw(Rn, TestRn0, TestRn1);
                // Rn_addr is also the 8-byte message that the L' HMAC reads.
                FXintf.AHB_write_array(dev.ahb_sel, Rn_addr, 8, Rn);
                error = send_msg(dev, msg_indx.LC_Init, time);
            }
            else if (dir == "rx")
            {
                error = receive_msg(dev, msg_indx.LC_Init, time);
                if (error != 0) return error;
                FXintf.AHB_read_array(dev.ahb_sel, Rn_addr, 8, ref Rn);
            }

            msgLineQueue[(byte)msg_indx.LC_Init].Enqueue(g_MsgLine);
            return error;
        }

        // per Table 2-9 in the HDCP2.2 spec: L' = HMAC-SHA256(rn, kd XOR (0^192 || rrx))
        public uint LC_Send_L_prime(string dir, devstruct dev, uint time = 0)
        {
            g_MsgLine++;
            // The verbose line also shows the time limit and whether the sink's 8051 produces L'.
            if (g_verbose != 0)
                print_log(string.Format("{6,-4}{0}{1}{2}::{3} time({4}ms) r8051({5})\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, time, lv_LC_Send_L_prime_r8051, g_MsgLine));

            uint error = 0;
            byte[] key = ahb_read(dev, dkey0_addr, 32);
            byte[] rrx = ahb_read(dev, Rrx_addr, 8);
            // Bytes 24 to 31 of the 32-byte kd are XORed with rrx, which is kd XOR (0^192 || rrx),
            // since 192 bits are 24 bytes.
            for (int j = 0; j < 8; j++)
                key[24 + j] ^= rrx[j];
            // The modified key is staged because hmac_sha_Irq takes its key by address, and kd at
            // dkey0_addr must stay intact for V.
            FXintf.AHB_write_array(dev.ahb_sel, hmac_key_tmp_addr, 32, key);
            if (dir == "tx")
            {
                // The sink's 8051 answers LC_Init itself within the 20 ms, with the invalid and
                // withheld L' that the CR_8051 bits select; only its completion is awaited here.
                if (lv_LC_Send_L_prime_r8051 != 0)
                {
                    // When the withhold bit is also set nothing is awaited, and error stays 0.
                    if (lv_not_send_L_8051 == 0)
                        check_r8051_txmsg_done(dev, msg_id[(byte)msg_indx.LC_Send_L_prime], 0);
                }
                else
                {
                    // L' is HMAC-SHA256 over the 8-byte rn at Rn_addr with the staged key.
                    dev.CAU.hmac_sha_Irq(hmac_key_tmp_addr & 0x1fff, Rn_addr & 0x1fff, 8, L_prime_addr & 0x1fff);
                    // As with H', an invalid L' overwrites only the first 16 bytes.
                    if (lv_Invalid_L != 0)
                        FXintf.AHB_write_array(dev.ahb_sel, L_prime_addr, 16, Invalid_Data);
                    if (lv_not_send_L_8051 == 0)
                        error = send_msg(dev, msg_indx.LC_Send_L_prime, time);
                }
            }
            else if (dir == "rx")
            {
                error = receive_msg(dev, msg_indx.LC_Send_L_prime, time);
                if (error != 0) return error;
                // The receiver's reference L' goes to hmac_result_addr for check_prime.
                dev.CAU.hmac_sha_Irq(hmac_key_tmp_addr & 0x1fff, Rn_addr & 0x1fff, 8, hmac_result_addr & 0x1fff);
                error = check_prime(dev, L_prime_addr, "L'");
            }

            msgLineQueue[(byte)msg_indx.LC_Send_L_prime].Enqueue(g_MsgLine);
            return error;
        }

        //-------------------------------------------------------
        // message and cipher helpers
        //-------------------------------------------------------
        uint tx_msg_ready_check(devstruct dev)
        {
            // The previous message must have left the DDC transmitter.
            return tx_msg_done_check(dev);
        }

        /// <summary>
        /// Lane set-up of the MHL transmitter that an MHL source runs on.
        /// </summary>
        uint titan_configure()
        {
            tx_configure(g_DEVICE);
            return 0;
        }

        /// <summary>
        /// The AES input of the key derivation: rtx || rrx (dkey_i XORs i into its last byte).
        /// </summary>
        uint dkey_in(devstruct dev, ref byte[] dkey)
        {
            // The caller's 16-byte buffer gets rtx from the AKE_Init buffer in bytes 0 to 7, then
            // rrx in bytes 8 to 15.
            FXintf.AHB_read_array(dev.ahb_sel, msg_base_addr[(int)msg_indx.AKE_Init], 8, ref dkey);
            Buffer.BlockCopy(ahb_read(dev, Rrx_addr, 8), 0, dkey, 8, 8);
            return 0;
        }

        /// <summary>
        /// Puts the 16-byte ks into the cipher's key register area; Set_Riv below does the same
        /// with the 8-byte riv.
        /// </summary>
        uint Set_Ks(devstruct dev, byte[] ks)
        {
            return FXintf.AHB_write_array(dev.ahb_sel, Cipher_Ks_addr, 16, ks);
        }

        uint Set_Riv(devstruct dev, byte[] riv)
        {
            return FXintf.AHB_write_array(dev.ahb_sel, Cipher_Riv_addr, 8, riv);
        }

        uint send_msg(devstruct dev, msg_indx msg, uint time)
        {
            // A message is started only after the previous one has finished, so two transmissions
            // never overlap.
            uint error = tx_msg_ready_check(dev);
            if (error != 0) return error;
            tx_msg_start((byte)msg, msg_size_name[(byte)msg], dev, time);
            // This waits for the new message to complete within time, and its result becomes the
            // send result.
            return tx_msg_done_check(dev, time);
        }

        uint receive_msg(devstruct dev, msg_indx msg, uint time)
        {
            // The header wait accepts only this one message id.
            ArrayList msgs = new ArrayList() { msg };
            uint valid_indx = 0;
            uint error = rx_msg_header(msgs, ref valid_indx, dev, time, 0, 1);
            if (error != 0) return error;
            // The payload size is looked up in msg_size_name for the message index.
            return rx_msg_payload(dev, msg_size_name[(byte)msg], (byte)msg);
        }

        byte[] ahb_read(devstruct dev, uint addr, uint size)
        {
            byte[] buf = new byte[size];
            FXintf.AHB_read_array(dev.ahb_sel, addr, size, ref buf);
            return buf;
        }

        /// <summary>
        /// A fresh value is random when random generation is on and test keys are off; with test
        /// keys it is the facsimile value of the selected key set; otherwise it is kept.
        /// </summary>
        void draw(byte[] value, byte[] test0, byte[] test1)
        {
            // Random values are used only with test keys off; with test keys on, set 0 is taken
            // when g_SourceTestKey is 0 and set 1 otherwise, copying value.Length bytes.
            if ((g_rand_gen != 0) && (g_UseTestKey == 0))
                RandomNumberGenerator.Create().GetBytes(value);
            else if (g_UseTestKey > 0)
                Buffer.BlockCopy((g_SourceTestKey == 0) ? test0 : test1, 0, value, 0, value.Length);
        }

        /// <summary>
        /// kd = dkey0 || dkey1 with dkey_i = AES(km XOR rn, rtx || (rrx XOR i)) and rn = 0 during
        /// AKE, to dkey0_addr (the key of H', L' and V).
        /// </summary>
        uint derive_kd(devstruct dev)
        {
            byte[] block = new byte[16], dkey0 = new byte[16], dkey1 = new byte[16];
            // With rn zero, km XOR rn is km itself, so Km is the AES key below; the shared Rn
            // stays zero until an LC_Init draw changes it.
            Array.Clear(Rn, 0, 8);
            dkey_in(dev, ref block);
            dev.CAU.cau_aes(Km, block, ref dkey0, 0);
            // Only the last byte changes for dkey1; for example 0x5A becomes 0x5B.
            block[15] = (byte)(block[15] ^ 0x01);
            dev.CAU.cau_aes(Km, block, ref dkey1, 0);
            FXintf.AHB_write_array(dev.ahb_sel, dkey0_addr, 16, dkey0);
            // dkey1 follows dkey0 directly, so the 32-byte kd runs from dkey0_addr to dkey0_addr +
            // 31.
            return FXintf.AHB_write_array(dev.ahb_sel, dkey0_addr + 16, 16, dkey1);
        }

        /// <summary>
        /// value XOR AES(kh, m), kh = the 128 least-significant bits of SHA-256(kprivrx): Ekh(km)
        /// from km and km from Ekh(km).
        /// </summary>
        byte[] ekh_km(devstruct dev, byte[] m, byte[] value)
        {
            byte[] kh, block = new byte[16];
            using (SHA256 sha = SHA256.Create())
                kh = sha.ComputeHash(ahb_read(dev, PrvKey_addr, 320)).Skip(16).ToArray();
            dev.CAU.cau_aes(kh, m, ref block, 0);
            // The 16-byte AES output is XORed byte by byte with value, so value must be at least
            // 16 bytes.
            return block.Select((b, i) => (byte)(b ^ value[i])).ToArray();
        }

        /// <summary>
        /// The receiver's RSA-1024 key: kpubrx (n, e) from the certificate and, for the receiver,
        /// kprivrx (p, q, d mod (p-1), d mod (q-1), q^-1 mod p).
        /// </summary>
        RSA receiver_rsa(devstruct dev, bool with_private_key)
        {
            byte[] cert = ahb_read(dev, Certrx_Rx_ID, 522);
            // The modulus is bytes 5 to 132 and the exponent bytes 133 to 135, right after the
            // 5-byte Receiver ID.
            RSAParameters key = new RSAParameters { Modulus = cert.Skip(5).Take(128).ToArray(), Exponent = cert.Skip(133).Take(3).ToArray() };
            if (with_private_key)
            {
                // The 320 bytes hold five 64-byte CRT values in the order assigned below.
                byte[] prv = ahb_read(dev, PrvKey_addr, 320);
                key.P = prv.Take(64).ToArray();
                key.Q = prv.Skip(64).Take(64).ToArray();
                key.DP = prv.Skip(128).Take(64).ToArray();
                key.DQ = prv.Skip(192).Take(64).ToArray();
                key.InverseQ = prv.Skip(256).Take(64).ToArray();
                // d = e^-1 mod (p-1)(q-1)
                BigInteger phi = (big(key.P) - 1) * (big(key.Q) - 1), t = 0, new_t = 1, r = phi, new_r = big(key.Exponent);
                // Extended Euclid keeps t times e congruent to r modulo phi. For e = 3 and phi =
                // 20 it ends with t = 7, since 3 × 7 = 21 ≡ 1 mod 20.
                while (new_r != 0)
                {
                    BigInteger quotient = r / new_r;
                    (t, new_t) = (new_t, t - quotient * new_t);
                    (r, new_r) = (new_r, r - quotient * new_r);
                }
                // ToByteArray is little-endian, so the bytes are reversed to big-endian and
                // leading zeros, including any sign byte, are dropped.
                byte[] d = (t < 0 ? t + phi : t).ToByteArray().Reverse().SkipWhile(b => b == 0).ToArray();
                // D is left-padded to 128 bytes to match the modulus length that the key import
                // expects.
                key.D = new byte[128 - d.Length].Concat(d).ToArray();
            }
            // The caller owns the returned key, and both callers dispose it with using.
            RSA rsa = new RSACng();
            rsa.ImportParameters(key);
            return rsa;
        }

        static BigInteger big(byte[] big_endian)
        {
            // The appended zero byte keeps the value positive; for example {0x80} reads as 128,
            // not -128.
            return new BigInteger(big_endian.Reverse().Concat(new byte[] { 0 }).ToArray());
        }

        /// <summary>
        /// Compares a received H' or L' with the reference at hmac_result_addr.
        /// </summary>
        uint check_prime(devstruct dev, uint addr, string name)
        {
            // All 32 bytes are compared, so an H' or L' changed in only its first half still
            // fails.
            if (FXintf.AHB_diff_mem(dev.ahb_sel, hmac_result_addr, addr, 32, 0, 0, 0) == 0)
                return 0;
            print_result(string.Format("Error {0} compare Failed!!!\r\n", name));
            // The reference and received values are both dumped so that the differing bytes can be
            // seen.
            FXintf.AHB_mem_printf("Ref " + name, "", dev.ahb_sel, hmac_result_addr, 32, 8, 0, 0, 16);
            FXintf.AHB_mem_printf("Received " + name, "", dev.ahb_sel, addr, 32, 8, 0, 0, 16);
            return Error_msg_payload;
        }
    }
}
