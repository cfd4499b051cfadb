using System;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

#if HDCP2X
namespace HDCP2xBasic
#else
namespace HDCP1xBasic
#endif
{
#if HDCP2X
    public partial class hdcp2xTE_core
#else
    public partial class hdcp1xTE_core
#endif
    {
        /**
          *  @Enum        msg_indx
          *  @brief       TE collect all the message from TX and Rx. Hence
          *               to achiecve backWord compatiable for HDCP1.1 inside 
          *               new HDCP1.2 protocol, this enum can be used to identify
          *               what message arrive TE side, so that can determine
          *               if it't HDCP1.2 or HDCP1.1 to properly setup the TE
          *               validate, communication path.
          *               This defines all the messsage type for TE side test
          * 
          *               If one message doesn't support in HDCP1.0, then we will
          *               just marked it as unknown for HDCP1.0 while directed 
          **/
        private enum msg_indx
        {
            /// <summary>
            /// Values 0 and 1 are reserved markers, not protocol messages, so real message types
            /// start at 2.
            /// </summary>
            Zero_message = 0,  /* This is the message use to indicate some message is not valid, at this moment */
            Null_message = 1,  /* This is the message use to indicate there is no message waiting for process */

            /// <summary>
            /// Values are explicit and consecutive from 2 up to 20; renumbering one changes how
            /// stored or received indices map to messages.
            /// </summary>
            AKE_Init = 2,
            AKE_Send_Cert = 3,
            AKE_No_Stored_km = 4,
            AKE_Stored_km = 5,
            AKE_Send_rrx = 6,
            AKE_Send_H_prime = 7,
            AKE_Send_Pairing_Info = 8,

            LC_Init = 9,
            LC_Send_L_prime = 10,

            SKE_Send_Eks = 11,

            RepeaterAuth_Send_ReceiverID_List = 12,
            RTT_Ready = 13,
            RTT_Challenge = 14,
            RepeaterAuth_Send_Ack = 15,
            RepeaterAuth_Stream_Manage = 16,
            RepeaterAuth_Stream_Ready = 17,

            Receiver_AuthStatus = 18,

            /// <summary>
            /// These two are kept together after the other messages so that earlier values keep
            /// their numbers.
            /// </summary>
            AKE_Transmitter_Info = 19,
            AKE_Receiver_Info = 20,


            /// <summary>
            /// One past the last message value, so 21; an array sized MAX_SIZE can be indexed
            /// directly by any msg_indx, and a new message needs a value below it with MAX_SIZE
            /// moved up.
            /// </summary>
            MAX_SIZE = 21
        }

        /**
          *  @Delegate      pFunc
          *  @brief         Define pointer to function type
          *
          *  @param         Sink11Features_Support will be used to control if
          *                 RX support 1.1 features
          *  @param         bShortRead will be use to indicated if from RX 's point of view
          *                 is one short read from TX(TE here), but it will be override if
          *                 Cap.Sink 11 features feature support is enabled
          *  @param         b128FrameRead use to indicate RX do one 128 bytes frame
          *                 read to receive messaage from TX(TE)
          **/
        private delegate uint pFunc(
                             uint Sink11Features_Support = 0,
                             uint bShortRead = 0,
                             uint b128FrameRead = 0
                                     );
   }
}
