/*
 * Runs one side of each HDCP 2.x session-key, repeater-authentication and later protocol message
 * against a device. The dir argument decides whether this side sends ("tx") or receives and checks
 * ("rx"). Every method first bumps the shared g_MsgLine counter. It then either stages payload
 * fields in the device's AHB memory and starts the transfer, or waits for the header and payload
 * and reads them back. Finally it enqueues the line number in that message's msgLineQueue; early
 * error returns skip the enqueue. Values computed for one message are used by a later one: V built
 * while handling the receiver ID list feeds the Ack check, and M computed for Stream_Manage is
 * compared when Stream_Ready arrives.
 */
using System;
using System.Collections;
using System.IO.Ports;
using System.Security.Cryptography;

namespace HDCP2xBasic
{
	public partial class hdcp2xTE_core
	{
		//-------------------------------------------------------
		//API Routines
		//-------------------------------------------------------
		// per Table 2-10 in the HDCP2.2 spec
		public uint SKE_Send_Eks( string dir, devstruct dev, uint time = 0 )
		{
			// Exchanges the session key. On tx it picks Ks and Riv, masks Ks with dkey2 and Rrx
			// into Edkey_Ks, and sends it; on rx it derives the same dkey2, reads Edkey_Ks and
			// Riv, and unmasks Ks. Both sides must already hold the same Km, Rn and Rrx, or the
			// recovered Ks will differ.
			g_MsgLine++;
			if (g_verbose != 0) {
				print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir=="tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));
			}

			uint error = 0;

			byte[] dkey0	    = new byte[16];
			byte[] info		    = new byte[16];

			if (dir == "tx") {

				// Ks comes from the system RNG only when random generation is on and test keys are
				// off. Test keys select TestKs0 or TestKs1 by g_SourceTestKey, and with both
				// options off Ks keeps whatever value it already holds.
				if( (g_rand_gen != 0) && (g_UseTestKey == 0)) {
					RandomNumberGenerator.Create().GetBytes(Ks);
				} else {
					if (g_UseTestKey > 0) {
						if (g_SourceTestKey == 0) {
							for (int i = 0; i < 16; i++) {
								Ks[i] = TestKs0[i];
							}
						} else {
							for (int i = 0; i < 16; i++) {
								Ks[i] = TestKs1[i];
							}
						}
					}
				}
				Set_Ks(dev, Ks);

				// Riv is chosen the same way as Ks, but it is eight bytes instead of sixteen.
				if( (g_rand_gen != 0) && (g_UseTestKey == 0)) {
					RandomNumberGenerator.Create().GetBytes(Riv);
				} else {
					if( g_UseTestKey > 0) {
						if (g_SourceTestKey == 0) {
							for (int i = 0; i < 8; i++) {
								Riv[i] = TestRiv0[i];
							}
						} else {
							for (int i = 0; i < 8; i++) {
								Riv[i] = TestRiv1[i];
							}
						}
					}
				}
				// Riv is written into device memory at Riv_addr so it is part of the staged
				// payload, and it is also handed to Set_Riv.
				FXintf.AHB_write_array (dev.ahb_sel, Riv_addr, 8, Riv);
				Set_Riv(dev, Riv );

				// dkey_in fills the local dkey0, which is then altered in place below, so after
				// the XOR it no longer holds the plain seed.
				dkey_in(dev, ref dkey0); //dkey0, HDCP1.x seed key

				// info is Km with its last eight bytes XORed with Rn, for example info[8] = Km[8]
				// ^ Rn[0]; the first eight bytes are Km unchanged.
				Buffer.BlockCopy(Km, 0, info, 0, 16);
				for (uint j = 0; j < 8; j++) {
					info[8+j] = (byte)(info[8+j] ^ Rn[j]);
				}

				dkey0[15] = (byte)(dkey0[15] ^ 0x02);
				dev.CAU.cau_aes(info, dkey0, ref dkey2, 0);

				// Edkey_Ks is Ks XOR dkey2, with Rrx also folded into the upper eight bytes: for j
				// = 10 the byte is Ks[10] ^ dkey2[10] ^ Rrx[2].
				Buffer.BlockCopy(Ks, 0, Edkey_Ks, 0, 16);

				for (uint j = 0; j < 16; j++) {
					if (j < 8) {
						Edkey_Ks[j] = (byte)(Edkey_Ks[j] ^ dkey2[j]);
					} else {
						Edkey_Ks[j] = (byte)(Edkey_Ks[j] ^ (dkey2[j] ^ Rrx[j-8]));
					}
				}

				// The masked key must be in memory before tx_msg_start, which sends the staged
				// payload.
				FXintf.AHB_write_array (dev.ahb_sel, Edkey_Ks_addr, 16, Edkey_Ks);

				// If the ready check fails the method returns here, after Ks and Riv were already
				// installed via Set_Ks and Set_Riv.
				error = tx_msg_ready_check(dev);
				if (error != 0) return error;

				tx_msg_start((byte)msg_indx.SKE_Send_Eks, msg_size_name[(byte)msg_indx.SKE_Send_Eks], dev, time);

				FXintf.array_printf ("Ks", "null", Ks, 0, 16, 8, g_interim_verbose);
				FXintf.array_printf ("Riv", "null", Riv, 0, 8, 8, g_interim_verbose);
				FXintf.array_printf ("dkey2", "null", dkey2, 0, 16, 8, g_interim_verbose);
				FXintf.array_printf ("Edkey(Ks)", "null", Edkey_Ks, 0, 16, 8, g_interim_verbose);
				error = tx_msg_done_check(dev, time);

			} else if (dir == "rx") {
				// dkey2 is derived before waiting for the message, because it depends only on the
				// local Km, Rn and seed, exactly as in the tx branch.
				dkey_in(dev, ref dkey0); //dkey0, HDCP1.x seed key

				Buffer.BlockCopy(Km, 0, info, 0, 16);
				for (uint j = 0; j < 8; j++) {
					info[8+j] = (byte)(info[8+j] ^ Rn[j]);
				}

				dkey0[15] = (byte)(dkey0[15] ^ 0x02);
				dev.CAU.cau_aes(info, dkey0, ref dkey2, 0);

				ArrayList msgs = new ArrayList();
				msgs.Add(msg_indx.SKE_Send_Eks);
				uint valid_indx = 0;
				// Only SKE_Send_Eks is accepted by the header check, with
				// g_SKE_Send_Eks_receive_time passed as its receive time; a header error returns
				// before any payload read.
				error = rx_msg_header(msgs, ref valid_indx, dev, g_SKE_Send_Eks_receive_time, 0, 1);
					if (error != 0) {
						return error;
					}

				error |= rx_msg_payload(dev, msg_size_name[(byte)msg_indx.SKE_Send_Eks], (byte)msg_indx.SKE_Send_Eks);
				if (error != 0) {
					return error;
				}

				// Edkey_Ks and Riv are read from the same addresses the tx branch writes them to.
				FXintf.AHB_read_array(dev.ahb_sel, Edkey_Ks_addr, 16, ref Edkey_Ks);
				FXintf.AHB_read_array(dev.ahb_sel, Riv_addr, 8, ref Riv);
				Set_Riv(dev, Riv );

				// Applying the same XOR pattern as the tx side recovers Ks, since each XOR is its
				// own inverse: (Ks ^ d ^ r) ^ d ^ r = Ks.
				Buffer.BlockCopy (Edkey_Ks, 0, Ks, 0, 16);

				for (uint j = 0; j < 16; j++) {
					if (j < 8) {
						Ks[j] = (byte)(Ks[j] ^ dkey2[j]);
					} else {
						Ks[j] = (byte)(Ks[j] ^ (dkey2[j] ^ Rrx[j-8]));
					}
				}

				Set_Ks( dev, Ks);

				FXintf.array_printf ("dkey2", "null", dkey2, 0, 16, 8, g_interim_verbose);
				FXintf.array_printf ("Edkey(Ks)", "null", Edkey_Ks, 0, 16, 8, g_interim_verbose);
				FXintf.array_printf ("Riv", "null", Riv, 0, 8, 8, g_interim_verbose);
				FXintf.array_printf ("Ks", "null", Ks, 0, 16, 8, g_interim_verbose);
			}

			msgLineQueue[(byte)msg_indx.SKE_Send_Eks].Enqueue(g_MsgLine);
			return(error);
		}

		/// <summary>
		/// Sends or checks the repeater's receiver ID list. On tx it packs RxInfo, seq_num_V and
		/// the ID list into memory, has the CAU compute V, and sends its first half as V'. On rx it
		/// parses RxInfo, reads the rest of the list only if neither exceeded flag is set,
		/// recomputes V, compares V', and runs optional ID and register checks.
		/// </summary>
		public uint RepeaterAuth_Send_ReceiverID_List(string dir, devstruct dev, uint time = 0)
		{
			g_MsgLine++;
			if (g_verbose != 0)
			{
				print_log(string.Format("{4,-4}{0}{1}{2}::{3}({5}ms)\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine, time));
			}

			uint error = 0;

			if (dir == "tx")
			{
				if (g_UseTestKey != 0)
					lv_PRESENT_HDCP1_X = 1;

				// RxInfo packs the depth in bits 11-9 and the device count in bits 8-4, then the
				// two exceeded flags and the two presence flags in bits 3-0; each field is masked
				// so an oversized value cannot spill into its neighbour. Example: depth 1, count 2
				// and the other flags 0 give (1<<9)|(2<<4) = 0x220, sent as bytes 0x02, 0x20.
				uint RxInfo_value = ((lv_CASCADE_DEPTH & 7) << 9) | ((lv_DEVICE_COUNT & 0x1f) << 4) | ((lv_MAX_DEVS_EXCEEDED & 1) << 3) | ((lv_MAX_CASCADE_EXCEEDED & 1) << 2) | ((lv_PRESENT_HDCP2_0 & 1) << 1) | (lv_PRESENT_HDCP1_X & 1);

				// Only the first two bytes of this buffer are written, high byte first.
				byte[] RxInfo = new byte[5];
				RxInfo[0] = (byte)((RxInfo_value >> 8) & 0xff);
				RxInfo[1] = (byte)(RxInfo_value & 0xff);
				FXintf.AHB_write_array (dev.ahb_sel, RxInfo_addr, 2, RxInfo);

				// lv_Seq_num_V_inc chooses when seq_num_V advances. A value of 1 increments before
				// writing, so the sent value skips one; 0 writes and then increments for the next
				// message; any other value leaves the counter unchanged.
				if (lv_Seq_num_V_inc == 1)
				{
					Seq_num_V++;
				}

				// The counter is sent as three bytes, most significant first, so bits above 24 are
				// dropped: 0x01000005 goes out as 00 00 05.
				byte[] Seq_num_V_buffer = new byte[5];
				Seq_num_V_buffer[0] = (byte)((Seq_num_V >> 16) & 0xff);
				Seq_num_V_buffer[1] = (byte)((Seq_num_V >> 8) & 0xff);
				Seq_num_V_buffer[2] = (byte)(Seq_num_V & 0xff);
				FXintf.AHB_write_array (dev.ahb_sel, Seq_num_V_addr, 3, Seq_num_V_buffer);

				if (lv_Seq_num_V_inc == 0)
				{
					Seq_num_V++;
				}

				// Each receiver ID is five bytes, so 5 * lv_DEVICE_COUNT bytes are written;
				// test-key runs use g_TestReceiverID_list instead.
				if (g_UseTestKey != 0) 
					FXintf.AHB_write_array (dev.ahb_sel, Receiver_ID_addr, 5 * lv_DEVICE_COUNT, g_TestReceiverID_list);
				else
					FXintf.AHB_write_array (dev.ahb_sel, Receiver_ID_addr, 5 * lv_DEVICE_COUNT, g_ReceiverID_List);

				// Addresses are masked to 13 bits for the CAU. The full result lands at
				// V_ref_addr; its first 16 bytes are copied to V_prime_addr for sending, and the
				// second 16 stay there for the Ack check in RepeaterAuth_Send_Ack.
				dev.CAU.hmac_sha_VIrq(lv_DEVICE_COUNT, hmac_tmp_addr & 0x1fff, dkey0_addr & 0x1fff, Receiver_ID_addr & 0x1fff, RxInfo_addr & 0x1fff, Seq_num_V_addr & 0x1fff, V_ref_addr & 0x1fff);
				dev.CAU.ahb_copy_Irq(V_ref_addr & 0x1fff, V_prime_addr & 0x1fff, 16, 0);

				// The corruption must come after the copy, or the copy would overwrite it.
				// V_ref_addr keeps the true value, so only the sent V' is wrong.
				if (lv_Invalid_V != 0)
				{
					FXintf.AHB_write_array (dev.ahb_sel, V_prime_addr, 16, Invalid_Data);
				}
				// CR_REPEATER_REQ is set before the transfer starts and reset only after the done
				// check.
				FXintf.wregWrite(dev.regbase + C_RADDR, SET | (uint)(1 << CR_REPEATER_REQ));

				// When either exceeded flag is set, the message carries only the two RxInfo bytes;
				// otherwise it is 21 bytes plus 5 per device, so 3 devices give 36.
				if (lv_MAX_DEVS_EXCEEDED != 0 || lv_MAX_CASCADE_EXCEEDED != 0)
				{
					tx_msg_start((byte)msg_indx.RepeaterAuth_Send_ReceiverID_List, 2u, dev, time);
				} else
				{
					tx_msg_start((byte)msg_indx.RepeaterAuth_Send_ReceiverID_List, 21u + (5u * lv_DEVICE_COUNT), dev, time);
				}

				FXintf.AHB_mem_printf ("RxInfo", "null", dev.ahb_sel, RxInfo_addr, 2, 8, 0, 0, g_interim_verbose);
				FXintf.AHB_mem_printf ("seq_num_V", "null", dev.ahb_sel, Seq_num_V_addr, 3, 8, 0, 0, g_interim_verbose);
				FXintf.AHB_mem_printf ("V'", "null", dev.ahb_sel, V_prime_addr, 32, 8, 0, 0, g_interim_verbose);
				error = tx_msg_done_check(dev, time);

				FXintf.wregWrite(dev.regbase + C_RADDR, RESET | (uint)(1 << CR_REPEATER_REQ));
			} else if (dir == "rx")
			{
				ArrayList msgs = new ArrayList();
				msgs.Add(msg_indx.RepeaterAuth_Send_ReceiverID_List);
				uint valid_indx = 0;
				// Only this message type is accepted by the header check, with
				// g_RepeaterAuth_Send_ReceiverID_List_receive_time passed as its receive time.
				error = rx_msg_header(msgs, ref valid_indx, dev, g_RepeaterAuth_Send_ReceiverID_List_receive_time, 0, 1);
				if (error != 0)
				{
					return error;
				}

				// Only the two RxInfo bytes are read first, because their device count and flags
				// decide how much more payload follows.
				error |= rx_msg_payload(dev, 2, (byte)msg_indx.RepeaterAuth_Send_ReceiverID_List);
				if (error != 0)
				{
					return error;
				}

				// 2bytes of RxInfo info
				byte[] RxInfo = new byte[2];
				FXintf.AHB_read_array(dev.ahb_sel, RxInfo_addr, 2, ref RxInfo);

				// RxInfo is decoded with the same bit layout the tx branch uses; bytes 0x02, 0x20
				// give depth 1 and device count 2.
				uint RxInfo_value = (uint)((RxInfo[0] << 8) | RxInfo[1]);
				RxInfo_depth = RxInfo_value >> 9 & 0x7;
				RxInfo_dc = RxInfo_value >> 4 & 0x1f;
				RxInfo_MAX_DEVS_EXCEEDED = RxInfo_value >> 3 & 0x1;
				RxInfo_MAX_CASCADE_EXCEEDED = RxInfo_value >> 2 & 0x1;
				RxInfo_PRESENT_HDCP2_0 = RxInfo_value >> 1 & 0x1;
				RxInfo_PRESENT_HDCP1_X = RxInfo_value & 0x1;

				// These flags are only logged here; they are compared with expectations further
				// down when RX_SIDE_INFO enables it.
				if (RxInfo_MAX_DEVS_EXCEEDED != 0)
				{
					print_log("RxInfo_MAX_DEVS_EXCEEDED is Set!!!\r\n");
				}

				if (RxInfo_MAX_CASCADE_EXCEEDED != 0)
				{
					print_log("RxInfo_MAX_CASCADE_EXCEEDED is Set!!!\r\n");
				}
				if (RxInfo_PRESENT_HDCP2_0 != 0)
				{
					print_log("RxInfo_PRESENT_HDCP2_0 is Set!!!\r\n");
				}

				if (RxInfo_PRESENT_HDCP1_X != 0)
				{
					print_log("RxInfo_PRESENT_HDCP1_X is Set!!!\r\n");
				}

				// With neither exceeded flag set, the payload length becomes 21 + 5 * count, for
				// example 31 for two devices. Otherwise V and the ID list are not checked at all.
				if (RxInfo_MAX_DEVS_EXCEEDED != 1 && RxInfo_MAX_CASCADE_EXCEEDED != 1)
				{
					error |= rx_msg_payload(dev, 21 + (5 * RxInfo_dc), (byte)msg_indx.RepeaterAuth_Send_ReceiverID_List);
					if (error != 0)
					{
						return error;
					}

					// V is recomputed from the received list into hmac_result_addr, using the same
					// inputs the tx branch uses.
					dev.CAU.hmac_sha_VIrq(RxInfo_dc, hmac_tmp_addr & 0x1fff, dkey0_addr & 0x1fff, Receiver_ID_addr & 0x1fff, RxInfo_addr & 0x1fff, Seq_num_V_addr & 0x1fff, hmac_result_addr & 0x1fff);
					FXintf.AHB_mem_printf ("V", "null", dev.ahb_sel, hmac_result_addr, 32, 8, 0, 0, g_interim_verbose);
					// Here + binds tighter than &, so the source is (hmac_result_addr + 16)
					// masked. This stores the second half of V at V_addr, which the tx side of
					// RepeaterAuth_Send_Ack later sends.
					dev.CAU.ahb_copy_Irq(hmac_result_addr + 16 & 0x1fff, V_addr & 0x1fff, 16, 0);

					error |= FXintf.AHB_diff_mem(dev.ahb_sel, hmac_result_addr, V_prime_addr, 16, 0, 0, 0); // first 128 bit of V

					// A V' mismatch is reported but processing continues, so the ID and register
					// checks below still run and may replace this error code.
					if (error != 0)
					{
						print_result(string.Format("Error V' compare Failed (Ref-1B-3)!!!\r\n"));
						FXintf.AHB_mem_printf ("Ref V", "", dev.ahb_sel, hmac_result_addr, 32, 8, 0, 0, 16);
						FXintf.AHB_mem_printf ("Received V", "", dev.ahb_sel, V_prime_addr, 32, 8, 0, 0, 16);
					}

					// This optional check looks for the sink's own ID in the received list. That
					// ID is the first five bytes of certrx0 or certrx1, picked by
					// sink_current_otp.
					if (bCheckReceiverId_List)
					{
						uint ret = 1;

						byte[] bCert = new byte[5];
						if (sink_current_otp == 0)
						{
							bCert[0] = certrx0[0];
							bCert[1] = certrx0[1];
							bCert[2] = certrx0[2];
							bCert[3] = certrx0[3];
							bCert[4] = certrx0[4];
						}
						else
						{
							bCert[0] = certrx1[0];
							bCert[1] = certrx1[1];
							bCert[2] = certrx1[2];
							bCert[3] = certrx1[3];
							bCert[4] = certrx1[4];
						}

						// Reads 5 * RxInfo_dc bytes back and scans them as five-byte entries; the
						// inner loop reaching j == 5 means every byte of an entry matched.
						byte[] bReceiver_ID = new byte[(5 * RxInfo_dc)];
						FXintf.AHB_read_array(dev.ahb_sel, Receiver_ID_addr, (5 * RxInfo_dc), ref bReceiver_ID);

						int i = 0, j = 0;

						// ret stays 1 when no entry matches, including when the count is zero, and
						// it is then stored as the error code.
						for (i = 0; i < RxInfo_dc && ret != 0; i++)
						{
							for (j = 0; j < 5; j++)
							{
								if (bCert[j] != bReceiver_ID[i * 5 + j])
									break;
							}

							if (j == 5)
							{
								ret = 0;
								break;
							}
						}

						if (ret != 0)
						{
							print_log(string.Format("Error:ReceiverId_List check Error for sinkTE ReceiverID[{0:X2},{1:X2},{2:X2},{3:X2},{4:X2}]\r\n", bCert[0], bCert[1], bCert[2], bCert[3], bCert[4]));
							error = ret;
						}
					}
				}

				// RX_SIDE_INFO holds expected values plus enable bits. When its RxInfo check bit
				// is set, its low 12 bits must equal the whole received RxInfo, which has the same
				// 12-bit width the packing uses.
				uint data = FXintf.wregRead(dev.regbase + RX_SIDE_INFO);
				if (((data >> RSI_RXINFO_CHECK) & 0x1) == 0x1)
				{
					uint RSI_RxInfo_value = data & 0xFFF;

					if (RSI_RxInfo_value != RxInfo_value)
					{
						print_result(string.Format("Error RxInfo compare Failed(Expected:{0:x}, Real: {1:x})!!!\r\n", RSI_RxInfo_value, RxInfo_value));
						error = Error_RxInfo;
					}
				}

				// Each exceeded flag has its own enable bit and is compared on its own; the
				// message names what the received flag should have been. Any failure assigns
				// Error_RxInfo, replacing an earlier code.
				if (((data >> RSI_RXINFO_MAX_DEVS_EXCEED_CHECK) & 0x1) == 0x1)
				{
					if (((data >> RSI_MAX_DEVS_EXCEEDED) & 0x1) != RxInfo_MAX_DEVS_EXCEEDED)
					{
						if (RxInfo_MAX_DEVS_EXCEEDED == 1)
						{
							print_result(string.Format("Error RxInfo MAX_DEVS_EXCEEDED has to be unset!!!\r\n"));
						} else
						{
							print_result(string.Format("Error RxInfo MAX_DEVS_EXCEEDED has to be set!!!\r\n"));
						}
						error = Error_RxInfo;
					}
				}

				if (((data >> RSI_RXINFO_MAX_CASCADE_EXCEED_CHECK) & 0x1) == 0x1)
				{
					if (((data >> RSI_MAX_CASCADE_EXCEEDED) & 0x1) != RxInfo_MAX_CASCADE_EXCEEDED)
					{
						if (RxInfo_MAX_CASCADE_EXCEEDED == 1)
						{
							print_result(string.Format("Error RxInfo MAX_CASCADE_EXCEEDED has to be unset!!!\r\n"));
						} else
						{
							print_result(string.Format("Error RxInfo MAX_CASCADE_EXCEEDED has to be set!!!\r\n"));
						}
						error = Error_RxInfo;
					}
				}
			}

			msgLineQueue[(byte)msg_indx.RepeaterAuth_Send_ReceiverID_List].Enqueue(g_MsgLine);
			return (error);
		}

		// per Table 2-11 in the HDCP2.2 spec
		public uint RepeaterAuth_Send_Ack(string dir, devstruct dev, uint time = 0)
		{
			// Sends or checks the Ack that carries the second half of V. On tx the payload staged
			// at V_addr is sent, optionally overwritten first with Invalid_Data. On rx the
			// received value at V_addr is compared with the upper 16 bytes at V_ref_addr.
			g_MsgLine++;
			if (g_verbose != 0)
			{
				print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));
			}

			uint error = 0;

			if (dir == "tx")
			{
				if (lv_Invalid_V_ack != 0)
				{
					FXintf.AHB_write_array (dev.ahb_sel, V_addr, 16, Invalid_Data);
				}

				// write payload to SRAM
				error = tx_msg_ready_check(dev);
				if (error != 0) return error;

				tx_msg_start((byte)msg_indx.RepeaterAuth_Send_Ack, msg_size_name[(byte)msg_indx.RepeaterAuth_Send_Ack], dev, time);
				error = tx_msg_done_check(dev, time);
			} else if (dir == "rx")
			{
				// reads rx_msg from SRAM
				ArrayList msgs = new ArrayList();
				msgs.Add(msg_indx.RepeaterAuth_Send_Ack);
				uint valid_indx = 0;
				error = rx_msg_header(msgs, ref valid_indx, dev, g_RepeaterAuth_Send_Ack_receive_time, 0, 1);
				if (error != 0)
				{
					return error;
				}

				error |= rx_msg_payload(dev, msg_size_name[(byte)msg_indx.RepeaterAuth_Send_Ack], (byte)msg_indx.RepeaterAuth_Send_Ack);

				if (error != 0)
				{
					return error;
				}

				// Compares the received 16 bytes with bytes 16-31 of the reference V at
				// V_ref_addr.
				error |= FXintf.AHB_diff_mem(dev.ahb_sel, V_ref_addr + 16, V_addr, 16, 0, 0, 0);

				// On a mismatch the memory is compared once more; if the second compare matches,
				// error is cleared and the Ack counts as good.
				if (error != 0)
				{
					print_result(string.Format("Error V compare Failed!!!\r\n"));
					FXintf.AHB_mem_printf ("Ref V'", "", dev.ahb_sel, V_ref_addr, 32, 8, 0, 0, 16);
					FXintf.AHB_mem_printf ("Received V'", "", dev.ahb_sel, V_addr, 16, 8, 0, 0, 16);
					print_result("Compare Again!!!\r\n");
					uint error2 = FXintf.AHB_diff_mem(dev.ahb_sel, V_ref_addr + 16, V_addr, 16, 0, 0, 0);
					if (error2 != 0)
					{
						print_result("Failed again!!!\r\n");
					} else
					{
						print_result("Okay now!!!\r\n");
						error = 0;
					}
				}

				// This flag is set whenever the header and payload were read, even if the V
				// comparison failed.
				RepeaterAuth_Send_Ack_rcv = 1;
			}

			msgLineQueue[(byte)msg_indx.RepeaterAuth_Send_Ack].Enqueue(g_MsgLine);
			return (error);
		}

		// per Table 2-13 in the HDCP2.2 spec
		public uint RepeaterAuth_Stream_Manage(string dir, devstruct dev, uint time = 0)
		{
			// Sends or checks the stream management message. On tx it writes seq_num_M, k and the
			// stream ID/type pairs, starts the send, and has the CAU compute M, which is kept for
			// RepeaterAuth_Stream_Ready. On rx it checks that the sequence number does not go
			// backwards and that the first STREAM_ID is zero.
			g_MsgLine++;
			if (g_verbose != 0)
			{
				print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));
			}

			uint error = 0;

			byte[] seq_num_M = new byte[3];

			if (dir == "tx")
			{

				// seq_num_M is written as three bytes, most significant first. The buffer is then
				// reused for k, and only its first two bytes, high byte first, are written.
				seq_num_M[0] = (byte)((Seq_num_M >> 16) & 0xff);
				seq_num_M[1] = (byte)((Seq_num_M >> 8) & 0xff);
				seq_num_M[2] = (byte)(Seq_num_M & 0xff);
				FXintf.AHB_write_array (dev.ahb_sel, Seq_num_M_addr, 3, seq_num_M);
				seq_num_M[0] = (byte)((lv_sm_k >> 8) & 0xff);
				seq_num_M[1] = (byte)(lv_sm_k & 0xff);
				FXintf.AHB_write_array (dev.ahb_sel, K_addr, 2, seq_num_M);

				if (g_UseTestKey != 0)
					lv_sm_STREAM_ID_TYPE_pack[1] = 1; // Note: Mis-match with Repeater will be intended...

				// Each stream takes two bytes, so 2 * lv_sm_k bytes are written; the message
				// length below is 5 + 2k, for example 7 for one stream.
				FXintf.AHB_write_array(dev.ahb_sel, RepeaterAuth_Stream_ID_Type_addr, 2 * lv_sm_k, lv_sm_STREAM_ID_TYPE_pack);

				// write payload to SRAM
				error = tx_msg_ready_check(dev);
				if (error != 0) return error;

				tx_msg_start((byte)msg_indx.RepeaterAuth_Stream_Manage, 5u + (2 * lv_sm_k), dev, time);

				// M is computed after tx_msg_start, and all 32 bytes are copied to M_ref_addr,
				// which the rx side of RepeaterAuth_Stream_Ready compares against M'.
				dev.CAU.hmac_sha_MIrqPreSet();

				dev.CAU.ahb_copy_Irq(hmac_result_addr & 0x1fff, M_ref_addr & 0x1fff, 32, 0);

				// The counter advances after its value was written, so the next message carries
				// the next number.
				Seq_num_M++;

				error = tx_msg_done_check(dev, time);
			} else if (dir == "rx")
			{
				ArrayList msgs = new ArrayList();
				msgs.Add(msg_indx.RepeaterAuth_Stream_Manage);
				uint valid_indx = 0;
				error = rx_msg_header(msgs, ref valid_indx, dev, g_RepeaterAuth_Stream_Manage_receive_time, 0, 1);
				if (error != 0)
				{
					return error;
				}

				if (error == 0)
				{
					// Only the three sequence number bytes are requested here.
					error = rx_msg_payload(dev, 3, (byte)msg_indx.RepeaterAuth_Stream_Manage);
					if (error != 0) {
						return error;
					}

					byte[] seqNumM = new byte[3];
					FXintf.AHB_read_array(dev.ahb_sel, Seq_num_M_addr, 3, ref seqNumM);
					// The value is decoded big-endian. A value below the expected Seq_num_M is
					// rejected, while an equal or larger one passes. Seq_num_M then advances by
					// one, not to the received value: expected 5 and received 7 leaves it at 6.
					uint rcvSeq_num_M = (uint)(seqNumM[2]) + (uint)(seqNumM[1] << 8) + (uint)(seqNumM[0] << 16);
					if (rcvSeq_num_M < Seq_num_M)
					{
						print_result(string.Format("Error Seq_num_M:expected[{0}] received[{1}]!!!\r\n", Seq_num_M, rcvSeq_num_M));
						return Error_msg_payload;
					}
					Seq_num_M++;

					byte[] streamIdType = new byte[2];
					// Only the first stream's two bytes are read, and byte 0, its STREAM_ID, must
					// be zero.
					FXintf.AHB_read_array(dev.ahb_sel, RepeaterAuth_Stream_ID_Type_addr, 2, ref streamIdType);

					if (streamIdType[0] != 0)
					{
						print_result("Error STREAM_ID is not zero!\r\n");
						error = Error_sink_test;
					}
				}
			}

			msgLineQueue[(byte)msg_indx.RepeaterAuth_Stream_Manage].Enqueue(g_MsgLine);
			return (error);
		}

		// per Table 2-15 in the HDCP2.2 spec
		public uint RepeaterAuth_Stream_Ready(string dir, devstruct dev, uint time = 0)
		{
			// Sends or checks the Stream_Ready message that carries M'. On rx the 32 received
			// bytes at M_prime_addr are compared with M_ref_addr, which was computed when
			// RepeaterAuth_Stream_Manage was sent.
			g_MsgLine++;
			if (g_verbose != 0)
			{
				print_log(string.Format("{6,-4}{0}{1}{2}::{3} time({4}ms) r8051({5})\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, time, lv_RepeaterAuth_Stream_Ready_r8051, g_MsgLine));
			}

			uint error = 0;

			if (dir == "tx")
			{
				// When lv_RepeaterAuth_Stream_Ready_r8051 is set, the message is not started here
				// and check_r8051_txmsg_done is called instead. Its result is not stored, so error
				// stays 0 on this path.
				if (lv_RepeaterAuth_Stream_Ready_r8051 != 0)
				{
					check_r8051_txmsg_done(dev, msg_id[(byte)msg_indx.RepeaterAuth_Stream_Ready], 0);
				} else
				{
					// write payload to SRAM
					tx_msg_start((byte)msg_indx.RepeaterAuth_Stream_Ready, msg_size_name[(byte)msg_indx.RepeaterAuth_Stream_Ready], dev, time);
					error = tx_msg_done_check(dev, time);
				}

				// RepeaterAuth_Stream_Manage_rcv is set on both tx paths, regardless of error.
				RepeaterAuth_Stream_Manage_rcv = 1;
			} else if (dir == "rx")
			{
				ArrayList msgs = new ArrayList();
				msgs.Add(msg_indx.RepeaterAuth_Stream_Ready);
				uint valid_indx = 0;
				error = rx_msg_header(msgs, ref valid_indx, dev, g_RepeaterAuth_Stream_Ready_receive_time, 0, 1);
				if (error != 0)
				{
					return error;
				}

				error |= rx_msg_payload(dev, msg_size_name[(byte)msg_indx.RepeaterAuth_Stream_Ready], (byte)msg_indx.RepeaterAuth_Stream_Ready);
				if (error != 0)
				{
					return error;
				}

				// On a mismatch both values are printed, and the message is still counted in
				// msgLineQueue.
				error |= FXintf.AHB_diff_mem(dev.ahb_sel, M_prime_addr, M_ref_addr, 32, 0, 0, 0);

				if (error != 0)
				{
					print_result("Error M compare Failed!!!\r\n");
					FXintf.AHB_mem_printf ("Ref M'", "", dev.ahb_sel, M_ref_addr, 32, 8, 0, 0, 16);
					FXintf.AHB_mem_printf ("Received M'", "", dev.ahb_sel, M_prime_addr, 32, 8, 0, 0, 16);
				}
			}

			msgLineQueue[(byte)msg_indx.RepeaterAuth_Stream_Ready].Enqueue(g_MsgLine);
			return (error);
		}

		public uint RTT_Ready(string dir, devstruct dev, uint time = 0)
		{
			g_MsgLine++;
			if (g_verbose != 0)
			{
				print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));
			}

			uint error = 0;

			if (dir == "tx")
			{
				print_log(string.Format("!!!NOT YET!!!({0})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name));

				// write payload to SRAM
				tx_msg_start((byte)msg_indx.RTT_Ready, msg_size_name[(byte)msg_indx.RTT_Ready], dev, time);
				error = tx_msg_done_check(dev, time);
			} else if (dir == "rx")
			{
				print_log(string.Format("!!!NOT YET!!!({0})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name));

				ArrayList msgs = new ArrayList();
				msgs.Add(msg_indx.RTT_Ready);
				uint valid_indx = 0;
				error = rx_msg_header(msgs, ref valid_indx, dev, g_time_out, 0, 1);
				if (error != 0)
				{
					return error;
				}

				error |= rx_msg_payload(dev, msg_size_name[(byte)msg_indx.RTT_Ready], (byte)msg_indx.RTT_Ready);
				if (error != 0)
				{
					return error;
				}
			}

			msgLineQueue[(byte)msg_indx.RTT_Ready].Enqueue(g_MsgLine);
			return (error);
		}

		// per Table 2-17 in the HDCP2.2 spec
		public uint RTT_Challenge(string dir, devstruct dev, uint time = 0)
		{
			g_MsgLine++;
			if (g_verbose != 0)
			{
				print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));
			}

			uint error = 0;

			if (dir == "tx")
			{
				print_log(string.Format("!!!NOT YET!!!({0})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name));

				// write payload to SRAM
				tx_msg_start((byte)msg_indx.RTT_Challenge, msg_size_name[(byte)msg_indx.RTT_Challenge], dev, time);
				error = tx_msg_done_check(dev, time);
			} else if (dir == "rx")
			{
				print_log(string.Format("!!!NOT YET!!!({0})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name));

				ArrayList msgs = new ArrayList();
				msgs.Add(msg_indx.RTT_Challenge);
				uint valid_indx = 0;
				error = rx_msg_header(msgs, ref valid_indx, dev, g_time_out, 0, 1);
				if (error != 0)
				{
					return error;
				}

				error |= rx_msg_payload(dev, msg_size_name[(byte)msg_indx.RTT_Challenge], (byte)msg_indx.RTT_Challenge);
				if (error != 0)
				{
					return error;
				}
			}

			msgLineQueue[(byte)msg_indx.RTT_Challenge].Enqueue(g_MsgLine);
			return (error);
		}

		// per Table 2-19 in the HDCP2.2 spec
		public uint Receiver_AuthStatus(string dir, devstruct dev, uint time = 0)
		{
			g_MsgLine++;
			if (g_verbose != 0)
			{
				print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));
			}

			uint error = 0;

			if (dir == "tx")
			{
				print_log(string.Format("!!!NOT YET!!!({0})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name));

				// write payload to SRAM
				tx_msg_start((byte)msg_indx.Receiver_AuthStatus, msg_size_name[(byte)msg_indx.Receiver_AuthStatus], dev, time);
				error = tx_msg_done_check(dev, time);
			} else if (dir == "rx")
			{
				print_log(string.Format("!!!NOT YET!!!({0})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name));

				ArrayList msgs = new ArrayList();
				msgs.Add(msg_indx.Receiver_AuthStatus);
				uint valid_indx = 0;
				error = rx_msg_header(msgs, ref valid_indx, dev, g_time_out, 0, 1);
				if (error != 0)
				{
					return error;
				}

				error |= rx_msg_payload(dev, msg_size_name[(byte)msg_indx.Receiver_AuthStatus], (byte)msg_indx.Receiver_AuthStatus);
				if (error != 0)
				{
					return error;
				}
			}

			msgLineQueue[(byte)msg_indx.Receiver_AuthStatus].Enqueue(g_MsgLine);
			return (error);
		}

		// per Table 2-20 in the HDCP2.2 spec
		public uint AKE_Transmitter_Info(string dir, devstruct dev, uint time = 0)
		{
			g_MsgLine++;
			if (g_verbose != 0)
			{
				print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));
			}

			uint error = 0;

			if (dir == "tx")
			{
				print_log(string.Format("!!!NOT YET!!!({0})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name));

				// write payload to SRAM
				tx_msg_start((byte)msg_indx.AKE_Transmitter_Info, msg_size_name[(byte)msg_indx.AKE_Transmitter_Info], dev, time);
				error = tx_msg_done_check(dev, time);
			} else if (dir == "rx")
			{
				print_log(string.Format("!!!NOT YET!!!({0})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name));

				ArrayList msgs = new ArrayList();
				msgs.Add(msg_indx.AKE_Transmitter_Info);
				uint valid_indx = 0;
				error = rx_msg_header(msgs, ref valid_indx, dev, g_time_out, 0, 1);
				if (error != 0)
				{
					return error;
				}

				error |= rx_msg_payload(dev, msg_size_name[(byte)msg_indx.AKE_Transmitter_Info], (byte)msg_indx.AKE_Transmitter_Info);
				if (error != 0)
				{
					return error;
				}
			}

			msgLineQueue[(byte)msg_indx.AKE_Transmitter_Info].Enqueue(g_MsgLine);
			return (error);
		}

		// per Table 2-21 in the HDCP2.2 spec
		public uint AKE_Receiver_Info(string dir, devstruct dev, uint time = 0)
		{
			g_MsgLine++;
			if (g_verbose != 0)
			{
				print_log(string.Format("{4,-4}{0}{1}{2}::{3}\r\n", dev.DevName, dir == "tx" ? "->" : "<-", dir, System.Reflection.MethodInfo.GetCurrentMethod().Name, g_MsgLine));
			}

			uint error = 0;

			if (dir == "tx")
			{
				print_log(string.Format("!!!NOT YET!!!({0})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name));

				// write payload to SRAM
				tx_msg_start((byte)msg_indx.AKE_Receiver_Info, msg_size_name[(byte)msg_indx.AKE_Receiver_Info], dev, time);
				error = tx_msg_done_check(dev, time);
			} else if (dir == "rx")
			{
				print_log(string.Format("!!!NOT YET!!!({0})\r\n", System.Reflection.MethodInfo.GetCurrentMethod().Name));

				ArrayList msgs = new ArrayList();
				msgs.Add(msg_indx.AKE_Receiver_Info);
				uint valid_indx = 0;
				error = rx_msg_header(msgs, ref valid_indx, dev, g_time_out, 0, 1);
				if (error != 0)
				{
					return error;
				}

				error |= rx_msg_payload(dev, msg_size_name[(byte)msg_indx.AKE_Receiver_Info], (byte)msg_indx.AKE_Receiver_Info);
				if (error != 0)
				{
					return error;
				}
			}

			msgLineQueue[(byte)msg_indx.AKE_Receiver_Info].Enqueue(g_MsgLine);
			return (error);
		}
	};
}
