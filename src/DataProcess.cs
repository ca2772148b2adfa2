/*
 * Builds, checks and parses the framed packets and AT command text exchanged over a serial link
 * with a radio module, and splits files into numbered packets with per-packet acknowledgement
 * bitmaps. Outgoing frames are assembled by DataAddHeader, into CmdBuf for a single command or
 * into TxBuf rows for a file. Flags such as SingleCmdFlag, USB2LoraReady and Usb2LoraEn then tell
 * the caller's send loop what to transmit. DataDecoding takes every received chunk: one that
 * starts with COMM_STX is handled as a checked frame, anything else as AT reply text, and
 * RunStatus advances as replies arrive. Sender and receiver each keep one bit per packet;
 * ResendRequest sends a slice of the receiver's bitmap back, and SaveResendBit loads it into the
 * sender's bitmap so that IfNeedSend only picks packets still missing.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using System.Text;

namespace UsbLora
{
    /// <summary>
    /// Holds all link state in public fields that the caller reads and sets directly; InitBuf must
    /// run before any file transfer, because the TxBuf and RxBuf rows start out null.
    /// </summary>
    class DataProcess
    {
        /// <summary>
        /// Byte count of reassembled file data in BufData, set by GetAllData.
        /// </summary>
        public int BufLen;//有用数据长度
        /// <summary>
        /// Number of HexBuf bytes that DataDecoding sends raw when the module shows its input
        /// prompt in S_WAIT_HEX.
        /// </summary>
        public int HexBufLen;//接收Hex数据长度
        /// <summary>
        /// Bytes of CmdBuf to transmit: the whole frame length SIZE+3 after SendCmd, or the raw
        /// byte count after AtByteSend.
        /// </summary>
        public byte CmdLen;
        /// <summary>
        /// Set only when packet 0 of an incoming transfer carries CMD_UPGRADE.
        /// </summary>
        public bool NeedUpdateFlag = false;
        /// <summary>
        /// Text sent with SendStr when OK arrives in S_WAIT_MESSAGE.
        /// </summary>
        public string BufStr;//返回数据

        /// <summary>
        /// Includes packet 0, the file info header, so a file of n data packets gives n+1.
        /// </summary>
        public ushort TxPacketNum;//需发送的数据包总数
        /// <summary>
        /// Taken from the packet count in a received packet 0, so it also includes that header
        /// packet.
        /// </summary>
        public ushort RxPacketNum;//需接收的数据包总数
        /// <summary>
        /// Set to 1 when packet 0 arrives and incremented for each data frame stored afterwards.
        /// </summary>
        public ushort StatisticalNum;//记录收到的数据包个数
        public string ReceiveFileName;//发送或接收的文件名

        /// <summary>
        /// Reassembled payload of a received file; GetAllData stops before writing past its 1 MiB.
        /// </summary>
        public byte[] BufData = new byte[1048576];//有用数据buf
        public byte[] HexBuf = new byte[128];//Hex数据buf

        /// <summary>
        /// SrcID is filled by SaveInfo from the 8 bytes after the RF settings; DestID is filled
        /// from a CMD_PAIR reply, and only while PairFlag is set.
        /// </summary>
        public byte[] SrcID = new byte[ID_LEN];
        public byte[] DestID = new byte[ID_LEN];
        public byte[][] ListID = new byte[ID_MAX_NUM][];
        public bool AddIdFlag = false;
        public bool PairFlag = false;

        /// <summary>
        /// Frame counter shared by all instances: DataAddHeader writes it into each header and then
        /// increments it.
        /// </summary>
        public static volatile ushort DataIndex;
        public static ushort LastDataIndex;
        public volatile byte CmdType;
        /// <summary>
        /// Command byte of the last packet 0 received, with its OTA_FLAG bit kept.
        /// </summary>
        public volatile byte LoraRecStatus;
        /// <summary>
        /// Frame count of the last received frame, used as the packet number.
        /// </summary>
        private int RxIndex;

        /// <summary>
        /// One row of BUF_MAX_LEN bytes per packet once InitBuf has run; row 0 holds either the
        /// file info header or a resend request.
        /// </summary>
        public byte[][] TxBuf = new byte[MAX_PACKET_LEN][];
        byte[][] RxBuf = new byte[MAX_PACKET_LEN][];

        /// <summary>
        /// Sized for the largest SIZE value plus the three outer bytes.
        /// </summary>
        public byte[] CmdBuf = new byte[byte.MaxValue + OUTER_ADD_LEN];//长度字节最大255，加STX、SIZE、ETX
        /// <summary>
        /// One bit per packet, MAX_PACKET_LEN / 8 = 2304 bytes; a set sender bit means the packet
        /// was acknowledged, and a set receiver bit means the packet was received.
        /// </summary>
        private byte[] TxPacketBitBuf = new byte[MAX_PACKET_LEN / 8];
        private byte[] RxPacketBitBuf = new byte[MAX_PACKET_LEN / 8];
        /// <summary>
        /// Scratch payload for SendCmd, and the buffer where RF settings parsed from text are laid
        /// out like a CMD_INFO frame.
        /// </summary>
        public byte[] TmpBuf = new byte[BUF_MAX_LEN];
        /// <summary>
        /// Next packet to send; it moves forward on OK in S_SENDING, on ACK in S_OTA, and past set
        /// bits in IfNeedSend.
        /// </summary>
        public volatile ushort TxIndex = 0;
        public RunStatus_S RunStatus = RunStatus_S.S_NULL;

        public const int LORA_TIMEOUT = 300;//数据包超时时间设置
        public const int LORA_TIMES = 3;//数据包超时次数设置
        /// <summary>
        /// Reset to FILE_TIMEOUT on every received file packet and on CMD_ENTT.
        /// </summary>
        public int FileTimeOut;//文件传输过程数据包间隔
        public const int FILE_TIMEOUT = 500;//文件传输超时

        /// <summary>
        /// States of the command sequences that DataDecoding advances as OK texts and ACK frames
        /// arrive.
        /// </summary>
        public enum RunStatus_S
        {
            S_NULL, S_SENDING, S_PAIR, S_OTA, S_CHANGE_SLAVE_ENTT, S_MASTER_WAIT_ENTT_ACK,
            S_MASTER_GET_ENTT_ACK, S_SLAVE_WAIT_OK, S_SLAVE_GET_OK, S_WAIT_MESSAGE, S_WAIT_HEX,
            S_WAIT_LED1, S_WAIT_LED2, S_EXIT_ENTT, S_WAIT_RSSI, S_GET_RSSI, S_RETURN_RSSI, S_UPGRADE,S_GET_APP_VER,
            S_WAIT_VER_RETURN,S_AUTO_CONNECT, S_GET_BOOT_VER, S_BOOTLOADER, S_APPLICATION, S_AUTO_UPGRADE,S_RESEND
        };
        private enum BufStaType { DATA_OK, DATA_ERR };
        public enum Led_Type { LED1 = 1, LED2 };

        /// <summary>
        /// Armed with LORA_TIMEOUT by LoraTimeoutSet each time a file or upgrade packet is
        /// received.
        /// </summary>
        public volatile bool LoraTimeoutCheck = false;
        public int LoraTime = 0;
        public int LoraTimes = 0;
        public bool SendFileTimeOutCheck = false;
        public bool GetRfInfoFlag = false;
        public bool NeedSetRf = false;

        public char[] hexArray = "0123456789ABCDEF".ToArray();
        /// <summary>
        /// Turns the first Len bytes into uppercase hex digits followed by CRLF; for example {0x1A,
        /// 0xF0} gives "1AF0\r\n".
        /// </summary>
        public string BytesToHex(byte[] bytes, int Len)
        {
            // Two characters per byte, plus two for the CR and LF.
            char[] hexChars = new char[Len * 2 + 2];
            int j;
            for (j = 0; j < Len; j++)
            {
                int v = bytes[j] & 0xFF;
                hexChars[j * 2] = hexArray[v >> 4];
                hexChars[j * 2 + 1] = hexArray[v & 0x0F];
            }
            // After the loop j equals Len, so the line ending goes right after the last digit
            // pair.
            hexChars[j * 2] = '\r';
            hexChars[j * 2 + 1] = '\n';
            return new string(hexChars);
        }
        /// <summary>
        /// Parses up to 16 hex digits into the first 8 bytes of buf (ID_LEN); characters that are
        /// not hex add a zero nibble.
        /// </summary>
        public void StringToHex(string str, byte[] buf)
        {
            int i, j, n, maxlen;
            byte[] convertStr = Encoding.UTF8.GetBytes(str.ToUpper());

            maxlen = convertStr.Length;
            for (i = 0; i < 8; i++)
            {
                buf[i] = 0;
                for (j = 0; j < 2; j++)
                {
                    n = i * 2 + j;
                    // The shift comes before the end-of-string check, so an odd final digit ends
                    // up in the high nibble: "1a2" gives 0x1A, 0x20, and later bytes of buf are
                    // left untouched.
                    buf[i] <<= 4;
                    if (n >= maxlen)
                    {
                        return;
                    }
                    if (convertStr[n] >= '0' && convertStr[n] <= '9')
                    {
                        buf[i] |= (byte)(convertStr[n] - '0');
                    }
                    else if (convertStr[n] >= 'A' && convertStr[n] <= 'F')
                    {
                        buf[i] |= (byte)(convertStr[n] - 'A' + 10);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the retry count and sets the timeout length together, so a new period never
        /// inherits the old count.
        /// </summary>
        private void LoraTimeoutSet(bool flag, int t)
        {
            LoraTime = t;
            LoraTimes = 0;
            LoraTimeoutCheck = flag;
        }
        public bool Usb2LoraEn = false;
        public bool ReceiveLenFlag = false;
        public bool SingleCmdFlag = false;
        /// <summary>
        /// 67 = OUTER_ADD_LEN 3 + INNER_ADD_LEN 4 + DAT_LEN 60, the largest frame a TxBuf or RxBuf
        /// row holds.
        /// </summary>
        public const int BUF_MAX_LEN = 67;
        public const int DAT_LEN = 60;
        public const byte ADDITIONAL_LEN = 5;//额外值，cmd_length+cmd+index(2byte)+check_num+etx
        /// <summary>
        /// STX, SIZE and ETX, which are not counted in SIZE.
        /// </summary>
        public const byte OUTER_ADD_LEN = 3;
        /// <summary>
        /// CMD, two frame-count bytes and the checksum, which are counted in SIZE together with the
        /// payload.
        /// </summary>
        public const byte INNER_ADD_LEN = 4;
        private const string BootStr = "Bootloader";
        private const string AppStr = "SGW";
        private const string RSSI = "RSSI";
        //AT命令字符
        private const string AT_VERSION = "AT+VERSION=?\r";
        private const string AT_UPDATE = "AT+UPDATE\r";
        private const string AT_RSSI = "AT+RF_RSSI=?\r";
        public const string AT_LED1_TOGGLE = "AT+GPIO=8,2\r";
        public const string AT_LED2_TOGGLE = "AT+GPIO=16,2\r";
        private const string AT_RF_CONFIG = "AT+rf_config=";//AT+rf_config=1,2,3,4,5,6,7
        private const string AT_RF_INFO = "Preamble";//AT+rf_config=?返回
        public const string AT_SEND = "AT+rf_send=1,1000,";
        private const string AT_INPUT_DAT = ">";
        public const string AT_ENTM = "AT+ENTM\r";
        public const string AT_CMD = "+++";
        public const string OK = "OK";

        /// <summary>
        /// Packet limit for one transfer; packet 0 is the header, so at most 18431 * 60 bytes of
        /// file data fit.
        /// </summary>
        public const int MAX_PACKET_LEN = 18432;

        public const byte ID_LEN = 8;//本机和远端ID字符串长度
        public const int ID_MAX_NUM = 100;
        public const byte COMM_STX = 170; //0xAA
        public const byte COMM_ETX = 85;  //0x55

        public const byte INDEX_STX = 0;  //在缓冲区中的起始下标：STX，此下标对应的值为0xAA
        public const byte INDEX_SIZE = 1; //在缓冲区中的起始下标： SIZE，此下标对应的值为计数值

        public const byte INDEX_CMD = 2; //在缓冲区中的起始下标：CMD
        public const byte INDEX_FRAMECOUNT_H = 3; //在缓冲区中的起始下标：FrameCount_Hi
        public const byte INDEX_FRAMECOUNT_L = 4; //在缓冲区中的起始下标：FrameCount_Lo
        //注意下面就不是HEADER里的了，已经是DAT BUF里了
        public const byte INDEX_DAT = 5; //数据缓冲区的起始下标
        /// <summary>
        /// Packet 0 payload holds a 2-byte packet count and a 3-byte file length before the name,
        /// so the name starts at 5 + 5 = 10.
        /// </summary>
        public const byte INDEX_FILENAME = INDEX_DAT + 5; //文件名的起始下标
        /// <summary>
        /// High bit of the command byte; handlers strip it with OTA_MASK, and SendCmd sets
        /// AddIdFlag when it is present.
        /// </summary>
        public const byte OTA_FLAG = 0x80;
        public const byte OTA_NFLAG = 0X00;
        public const byte OTA_MASK = 0X7F;
        public const byte CMD_ENTT = 0x15;  
        public const byte CMD_INFO = 0x16;  
        public const byte CMD_RF_SET = 0X17;
        public const byte CMD_LED = 0x18;  
        public const byte CMD_ACK = 0x19;
        public const byte CMD_PAIR = 0x1A;
        public const byte CMD_VER = 0x1B;
        public const byte CMD_UPGRADE = 0x1C;
        public const byte CMD_OTA_UPGRADE = 0X9C;
        public const byte CMD_ALL_REC = 0x1D;
        public const byte CMD_RESEND = 0x1E;
        public const byte CMD_MESSAGE = 0x1F;
        public const byte CMD_FILE = 0x20;
        public const int LORA_TIME_OUT = 500;//lora通信超时，PC发送升级协议，等待设备应答超时
        /// <summary>
        /// RF settings filled by SaveInfo; TxPow is kept offset by +4 and shown as TxPow - 4 dB.
        /// </summary>
        public ushort Preamble;
        public byte BandWidth;
        public byte CodeRate;
        public byte SpreadFactor;
        public byte HopPeriod;
        public byte Channel;
        public byte TxPow;

        public byte S_TxPow;
        public byte S_BandWidth;
        public byte S_SpreadFactor;
        public byte S_HopPeriod;

        /// <summary>
        /// Step marker: 1 when a file starts or a flagged CMD_ENTT arrives, 2 after leaving through
        /// AT_CMD, 4 after a flagged LED command, 5 once that LED command's OK is taken.
        /// </summary>
        public byte DBS = 0;
        public byte DBS_T = 0;
        /// <summary>
        /// Sent as the second LED2 payload byte; a nonzero value makes the receiving side enter
        /// S_WAIT_RSSI.
        /// </summary>
        public byte RssiBackFlag = 0;
        /// <summary>
        /// RSSI reply text prefixed with "Return ", held until the module's input prompt arrives.
        /// </summary>
        public string ReadRssi = "";
        /// <summary>
        /// Allocates 2 * 18432 rows of 67 bytes; it must run before UsbBufTx, ResendRequest or
        /// receiving file frames.
        /// </summary>
        public void InitBuf()
        {
            for (int i = 0; i < MAX_PACKET_LEN; i++)
            {
                TxBuf[i] = new byte[BUF_MAX_LEN];
                RxBuf[i] = new byte[BUF_MAX_LEN];
            }
        }

        public bool AllRecFlag = false;
        /// <summary>
        /// Sets bit n % 8 of byte n / 8 with no range check; ClearBufBit below ignores n beyond the
        /// packet limit.
        /// </summary>
        private void SetBufBit(byte[] buf, int n)
        {
            buf[n / 8] |= (byte)(1 << (n % 8));
        }
        private void ClearBufBit(byte[] buf, int n)
        {
            if (n < MAX_PACKET_LEN)
                buf[n / 8] &= (byte)(~(1 << (n % 8)));
        }
        private void ClearAllBuf(byte[] buf, int len)
        {
            Array.Clear(buf, 0, len);
        }

        /// <summary>
        /// BufData为提取后的数据
        /// 数据包0有效数据长度固定，无需变量
        /// </summary>
        public void GetAllData()
        {
            int i;
            int Len;
            BufLen = 0;
            for (i = 1; i < RxPacketNum; i++)
            {
                // SIZE minus the four inner bytes gives the payload length; an empty row gives -4
                // and is skipped.
                Len = RxBuf[i][INDEX_SIZE] - INNER_ADD_LEN;
                if (Len <= 0)
                    continue;
                if (Len > BufData.Length - BufLen)
                    break;
                Array.Copy(RxBuf[i], INDEX_DAT, BufData, BufLen, Len);
                BufLen += Len;
            }
        }

        public bool USB2LoraReady = true;   //PC_SLAVE缓冲区可以发送数据
        /// <summary>
        /// 判断是否需要发送数据
        /// </summary>
        /// <returns></returns>
        public bool IfNeedSend()
        {
            while (TxIndex < TxPacketNum)
            {
                if ((TxPacketBitBuf[TxIndex / 8] & (1 << (TxIndex % 8))) == 0)
                {
                    return true;
                }
                TxIndex++;
            }
            return false;
        }

        /// <summary>
        /// The frame count n of a resend frame is a chunk number; its 60-byte payload is the
        /// receiver's bitmap for packets n*480 to n*480+479, copied over the sender's bitmap.
        /// </summary>
        private void SaveResendBit(byte[] Buf, ushort n)
        {
            int len;
            // Each chunk covers DAT_LEN bitmap bytes, so chunk 2 lands at byte offset 120.
            int offset = n * DAT_LEN;
            len = Buf[INDEX_SIZE] - INNER_ADD_LEN;
            if (len < 0 || offset >= TxPacketBitBuf.Length)
                return;
            len = Math.Min(len, TxPacketBitBuf.Length - offset);
            Array.Copy(Buf, INDEX_DAT, TxPacketBitBuf, offset, len);
            RunStatus = RunStatus_S.S_SENDING;
            // TxIndex goes back to 0, so IfNeedSend rescans from the start and picks only packets
            // the receiver lacks.
            ResendParaInit(false);
        }
        /// <summary>
        /// Passing true clears every acknowledgement bit, so all packets count as unsent.
        /// </summary>
        public void ResendParaInit(bool IfClear)
        {
            if (IfClear)
                ClearAllBuf(TxPacketBitBuf, TxPacketBitBuf.Length);
            TxIndex = 0;
            if (RunStatus == RunStatus_S.S_UPGRADE)
                RunStatus = RunStatus_S.S_SENDING;
            USB2LoraReady = true;
            Usb2LoraEn = true;
        }
        /// <summary>
        /// Finds the first 480-packet bitmap chunk with a missing packet, puts it into TxBuf[0] as
        /// a flagged CMD_RESEND frame numbered by chunk, and returns false; returns true when all
        /// RxPacketNum packets have arrived.
        /// </summary>
        public bool ResendRequest()
        {
            int n, i, j;
            int ByteNum = 0, BitNum = 0, ChunkNum;
            // One chunk is DAT_LEN * 8 = 480 packet bits; RxPacketNum 1000 gives 1000 / 480 + 1 =
            // 3 chunks.
            ChunkNum = RxPacketNum / (DAT_LEN * 8) + 1;
            DataIndex = 1;
            for (i = 0; i < ChunkNum; i++)
            {
                n = i * DAT_LEN;
                int avail = Math.Min(DAT_LEN, RxPacketBitBuf.Length - n);
                for (ByteNum = 0; ByteNum < avail; ByteNum++)
                {
                    // A byte of 0xFF means all eight of its packets arrived; the first other byte
                    // and its first clear bit mark the earliest missing packet.
                    if (RxPacketBitBuf[n + ByteNum] != 0xFF)
                    {
                        for (BitNum = 0; BitNum < 8; BitNum++)
                        {
                            if ((RxPacketBitBuf[n + ByteNum] & (1 << BitNum)) == 0)
                            {
                                break;
                            }
                        }
                        break;
                    }
                }
                // Only a chunk with a gap is sent; the search stops at the first one.
                if (ByteNum < avail)
                {
                    Array.Clear(TxBuf[0], INDEX_DAT, DAT_LEN);
                    Array.Copy(RxPacketBitBuf, n, TxBuf[0], INDEX_DAT, avail);
                    // Set just before DataAddHeader so the frame count carries the chunk number.
                    DataIndex = (ushort)i;
                    CmdType = CMD_RESEND + OTA_FLAG;
                    AddIdFlag = false;
                    DataAddHeader(TxBuf[0], DAT_LEN);
                    break;
                }
            }
            // Index of the first missing packet; with RxPacketNum 1000 and packets 0 to 999 all
            // present, chunk 2 byte 5 bit 0 gives 960 + 40 = 1000, which is not below 1000, so the
            // transfer counts as complete.
            j = i * DAT_LEN * 8 + ByteNum * 8 + BitNum;
            if (j < RxPacketNum)
            {
                // The resend request goes out as a one-packet transfer: TxBuf[0] with its bit
                // cleared.
                TxPacketNum = 1;
                ClearBufBit(TxPacketBitBuf, 0);
                RunStatus = RunStatus_S.S_SENDING;
                ResendParaInit(false);
                return false;
            }
            else
            {
                // An empty transfer, with RxPacketNum 0, is never reported as complete.
                if (RxPacketNum > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Frames Len payload bytes into CmdBuf and marks it as a single pending command; the OTA
        /// bit of cmd decides AddIdFlag.
        /// </summary>
        private void SendCmd(byte cmd, byte[] Buf, int Len)
        {
            CmdType = cmd;
            if (Len != 0)
            {
                Array.Copy(Buf, 0, CmdBuf, INDEX_DAT, Len);
            }
            if ((cmd & OTA_FLAG) != 0)
                AddIdFlag = true;
            else
                AddIdFlag = false;
            DataAddHeader(CmdBuf, Len);
            // Full frame length: SIZE plus STX, SIZE and ETX.
            CmdLen = (byte)(CmdBuf[INDEX_SIZE] + OUTER_ADD_LEN);
            USB2LoraReady = true;
            Usb2LoraEn = true;
            SingleCmdFlag = true;
        }
        /// <summary>
        /// Queues raw bytes with no framing; the byte length limits it to 255, which CmdBuf holds.
        /// </summary>
        public void AtByteSend(byte[] Buf, byte Len)
        {
            CmdLen = Len;
            Array.Copy(Buf, CmdBuf, CmdLen);
            SingleCmdFlag = true;
            USB2LoraReady = true;
            Usb2LoraEn = true;
        }
        public void SendStr(string str)
        {
            byte[] buf = Encoding.UTF8.GetBytes(str);
            AtByteSend(buf, (byte)buf.Length);
        }
        public void AllReceived()
        {
            SendCmd(CMD_ALL_REC + OTA_FLAG, TmpBuf, 0);
        }
        public void SendAck()
        {
            SendCmd(CMD_ACK + OTA_FLAG, TmpBuf, 0);
        }
        public void AskVersion(byte OtaFlag)
        {
            SendCmd((byte)(CMD_VER | OtaFlag), TmpBuf, 0);
        }
        public void AtAskVersion()
        {
            SendStr(AT_VERSION);
        }
        /// <summary>
        /// Two-byte payload: the LED number, then the value the receiver checks to decide whether
        /// RSSI is wanted.
        /// </summary>
        public void LedToggle(byte cmd, Led_Type led_n,byte ret)
        {
            TmpBuf[0] = (byte)led_n;
            TmpBuf[1] = ret;
            SendCmd(cmd, TmpBuf, 2);
        }
        public void AtLedToggle(byte cmd, Led_Type led_n)
        {
            // Flagged commands are not sent as AT text, so the call does nothing.
            if((cmd & OTA_FLAG)!=0)
            {
                return;
            }

            if(led_n == Led_Type.LED1)
            {
                SendStr(AT_LED1_TOGGLE);
            }
            else
            {
                SendStr(AT_LED2_TOGGLE);
            }
        }
        public void ReadInfo(bool AtCmd)
        {
            if(AtCmd)
                SendStr(AT_RF_CONFIG+"?\r");
            else
                SendCmd(CMD_INFO,TmpBuf,0);
        }

        /// <summary>
        /// AT form: preamble from TmpBuf[0..1] big-endian, TmpBuf[2..6] as they are, TmpBuf[7]
        /// minus the +4 offset; {0,8,0,1,7,0,5,6} gives "AT+rf_config=8,0,1,7,0,5,2\r". The framed
        /// form sends the same 8 bytes.
        /// </summary>
        public void WriteRf(bool AtCmd)
        {
            if (AtCmd)
            {
                string str;
                byte n;

                ushort preamble = (ushort)((TmpBuf[0] << 8) | TmpBuf[1]);
                str = AT_RF_CONFIG + preamble + ",";
                for (n = 2; n < 7; n++)
                    str = str + TmpBuf[n] + ",";
                SendStr(str + (TmpBuf[7] - 4) + "\r");
            }
            else
                SendCmd(CMD_RF_SET, TmpBuf, 8);
        }
        private void RfSetLargeData()
        {
        }
        public void SendMessage(byte cmd, byte[] buf, int len)
        {
            SendCmd(cmd, buf, len);
        }
        public void AtSendMessage(string str)
        {
            SendStr(str);
        }
        public void SetPairStatus(bool flag)
        {
            TmpBuf[0] = (byte)(flag? 1 : 0);
            SendCmd(CMD_PAIR, TmpBuf, 1);
        }
        //请求基站ID
        public void SendID()
        {
            SendCmd(CMD_PAIR + OTA_FLAG, TmpBuf, 0);
        }
        public void AtUpdateCmd()
        {
            SendStr(AT_UPDATE);
        }
        public void UpdateCmd()//板子必须为升级模式
        {
            SendCmd(CMD_UPGRADE, TmpBuf, 0);
        }
        /// <summary>
        /// XOR of len bytes starting at bufIndex.
        /// </summary>
        private byte GetCheckNum(byte[] inBuffer, int bufIndex, int len)
        {
            byte n;
            byte CheckSum = inBuffer[bufIndex];
            for (n = 1; n < len; n++)
            {
                CheckSum ^= inBuffer[bufIndex + n];
            }
            return CheckSum;
        }
        /// <summary>
        /// Accepts a frame only if SIZE + 3 equals the received byte count, the last byte is ETX,
        /// and CMD through the checksum XOR to zero, which holds when the stored checksum is the
        /// XOR of the bytes before it.
        /// </summary>
        private BufStaType CheckBuf(byte[] Buf, int Size)
        {
            int len = Buf[INDEX_SIZE];
            if (len + OUTER_ADD_LEN == Size)
            {
                if (Buf[Size - 1] == COMM_ETX)
                {
                    if (GetCheckNum(Buf, INDEX_CMD, len) == 0)
                    {
                        return BufStaType.DATA_OK;
                    }
                }
            }
            return BufStaType.DATA_ERR;
        }
        /// <summary>
        /// Writes STX, SIZE = len + 4, CMD, the frame count and, after the payload, the checksum
        /// and ETX; for len 2 this gives SIZE 6, the checksum at index 7, ETX at 8, and 9 bytes in
        /// all.
        /// </summary>
        private void DataAddHeader(byte[] buf, int len)
        {
            buf[INDEX_STX] = COMM_STX;
            buf[INDEX_SIZE] = (byte)(len + INNER_ADD_LEN);
            buf[INDEX_CMD] = CmdType;

            buf[INDEX_FRAMECOUNT_H] = (byte)((DataIndex >> 8) & 0xFF);
            buf[INDEX_FRAMECOUNT_L] = (byte)(DataIndex & 0xFF);
            // The checksum covers CMD, both frame-count bytes and the payload: SIZE - 1 bytes
            // starting at INDEX_CMD.
            buf[buf[INDEX_SIZE] + OUTER_ADD_LEN - 2] = GetCheckNum(buf, INDEX_CMD, buf[INDEX_SIZE] - 1);
            buf[buf[INDEX_SIZE] + OUTER_ADD_LEN - 1] = COMM_ETX;
            // Incremented after use, so packet 0 built with DataIndex 0 leaves 1 for the first
            // data packet.
            DataIndex++;
        }
        /// <summary>
        /// Packet 0 payload: packet count in 2 bytes, file length in 3 bytes big-endian, then the
        /// file name bytes.
        /// </summary>
        private void FileInfoCoding(int n, int Len, string Filename)
        {
            // 67 - 10 - 2 = 55 bytes of name at most, leaving room for the checksum and ETX in one
            // row.
            int FilenameLen = Math.Min(Encoding.UTF8.GetBytes(Filename).Length, BUF_MAX_LEN - INDEX_FILENAME - 2);//过长的文件名截短，包0放得下
            DataIndex = 0;
            TxPacketNum = (ushort)n;
            TxBuf[0][INDEX_DAT] = (byte)((TxPacketNum >> 8) & 0xFF);
            TxBuf[0][INDEX_DAT + 1] = (byte)(TxPacketNum & 0xFF);
            TxBuf[0][INDEX_DAT + 2] = (byte)((Len >> 16) & 0xFF);
            TxBuf[0][INDEX_DAT + 3] = (byte)((Len >> 8) & 0xFF);
            TxBuf[0][INDEX_DAT + 4] = (byte)((Len & 0xFF));
            Array.Copy(Encoding.UTF8.GetBytes(Filename), 0, TxBuf[0], INDEX_FILENAME, FilenameLen);
            DataAddHeader(TxBuf[0], INDEX_FILENAME - INDEX_DAT + FilenameLen);
            AddIdFlag = false;
        }
        /// <summary>
        /// Splits Len bytes into 60-byte packets numbered from 1 after the header packet; Len 130
        /// gives 3 data packets of 60, 60 and 10 bytes, so TxPacketNum is 4. The packet count must
        /// stay below MAX_PACKET_LEN.
        /// </summary>
        public void UsbBufTx(byte[] Buf, int Len, string Filename)
        {
            int n;
            int i;
            n = Len / DAT_LEN;
            if (Len % DAT_LEN != 0)
                n++;
            FileInfoCoding(n + 1, Len, Filename);
            n = 0;
            i = 1;
            // The do-while builds packet 1 even when Len is 0, as an empty frame.
            do
            {
                int TmpLen;

                if ((Len - n) > DAT_LEN)
                    TmpLen = DAT_LEN;
                else
                    TmpLen = Len - n;
                Array.Copy(Buf, n, TxBuf[i], INDEX_DAT, TmpLen);

                DataAddHeader(TxBuf[i], TmpLen);
                i++;
                n += DAT_LEN;
            } while (n < Len);
        }

        private readonly string[] BandWidthStr = new string[]{"125kHz", "250kHz", "500kHz"};
        /// <summary>
        /// Reads the decimal number after each ':' of an AT RF info reply into seven fields, packs
        /// them like a CMD_INFO payload in TmpBuf, and validates them through SaveInfo.
        /// </summary>
        public string CheckAtRfInfo(byte[] Buf,int Len)
        {
            byte i,n;
            byte j = 0;
            int[] TmpWordBuf = new int[7];
            int TxPowSign = 1;
            for (i = 0; i < Len; i++)
            {
                if (Buf[i] == 0x3a)
                {
                    i++;
                    n = 0;
                    // Only the seventh field, the transmit power, may have a leading '-'.
                    if (j == 6)
                    {
                        if (Buf[i] == 0x2d)
                        {
                            TxPowSign = -1;
                            i++;
                        }
                    }
                    while ((Buf[i + n] >= 48) && (Buf[i + n] <= 57))
                    {
                        n++;
                    }
                    int.TryParse(Encoding.UTF8.GetString(Buf, i, n), out TmpWordBuf[j]);
                    if (j == 1)
                    {
                        // Bandwidth text in kHz becomes an index: 125/250 = 0, 250/250 = 1,
                        // 500/250 = 2, matching BandWidthStr.
                        TmpWordBuf[1] /= 250;
                    }
                    i = (byte)(i + n);
                    j++;
                }
            }
            TmpBuf[INDEX_DAT] = (byte)(((TmpWordBuf[0] >> 8) % 256));
            TmpBuf[INDEX_DAT + 1] = (byte)(TmpWordBuf[0] % 256);
            for (i = 2; i < 7; i++)
                TmpBuf[INDEX_DAT + i] = (byte)(TmpWordBuf[i - 1] % 256);
            // Power gets the same +4 offset as framed data; "-3" becomes 3 * -1 + 4 = 1.
            TmpBuf[INDEX_DAT + i] = (byte)(TmpWordBuf[i - 1] * TxPowSign+4);
            return SaveInfo(TmpBuf);
        }
        /// <summary>
        /// Loads RF settings from a CMD_INFO-style payload and returns a readable summary; on the
        /// first invalid value it returns an error text, keeping the fields set before it.
        /// </summary>
        private string SaveInfo(byte[] buf)
        {
            ushort band = 0;
            Preamble = (ushort)((buf[INDEX_DAT] << 8) | buf[INDEX_DAT + 1]);
            if (buf[INDEX_DAT + 2] < 3)
                BandWidth = buf[INDEX_DAT + 2];
            else
                return "BandWidth err";
            // A code rate outside 1 to 4 leaves the previous CodeRate in place instead of failing.
            if (buf[INDEX_DAT + 3] > 0 && buf[INDEX_DAT + 3] < 5)
                CodeRate = buf[INDEX_DAT + 3];
            if (buf[INDEX_DAT + 4] >= 7 && buf[INDEX_DAT + 4] <= 12)
                SpreadFactor = buf[INDEX_DAT + 4];
            else
                return "SF err";
            HopPeriod = buf[INDEX_DAT + 5];
            // The allowed channel count depends on bandwidth: 128, 77 or 33 channels.
            switch (BandWidth)
            {
                case 0: band = 128; break;
                case 1: band = 77; break;
                case 2: band = 33; break;
            }
            Channel = buf[INDEX_DAT + 6];
            if (Channel >= band)
            {
                return "channel out of range";
            }
            if (buf[INDEX_DAT + 7] < 10)
                TxPow = buf[INDEX_DAT + 7];
            else
                return "Tx pow err";
            Array.Copy(buf, INDEX_DAT + 8, SrcID, 0, ID_LEN);
            GetRfInfoFlag = true;
            return "Preamble:" + Preamble + ",BandWidth:" + BandWidthStr[BandWidth] +
                    ",CodeRate" + CodeRate + ",SF:" + SpreadFactor + ",HopPeriod:" + HopPeriod+ 
                    "TxPow:"+(TxPow-4)+"dB";
        }
        /// <summary>
        /// Handles one received chunk: text goes through the AT reply branch, frames starting with
        /// STX through checked command dispatch; the string returned is meant for display.
        /// </summary>
        public string DataDecoding(byte[] Buf, int Len)
        {
           
            if (Buf[0] != COMM_STX)
            {
                string str = Encoding.UTF8.GetString(Buf, 0, Len);
                // A short reply containing the input prompt releases the data held for the current
                // state, such as ReadRssi or HexBuf, and always drops back to S_NULL.
                if (Len < 5 && str.Contains(AT_INPUT_DAT))
                {
                    switch (RunStatus)
                    {
                        case RunStatus_S.S_RETURN_RSSI:SendStr(ReadRssi);break;
                        case RunStatus_S.S_WAIT_HEX:AtByteSend(HexBuf, (byte)HexBufLen);break;
                    }
                    RunStatus = RunStatus_S.S_NULL;
                    return "Input data";
                }else
                {
                    // Checks run in a fixed order, so text that matches an earlier pattern never
                    // reaches the OK handling.
                    if (str.Contains(AppStr))
                    {
                        if (RunStatus == RunStatus_S.S_WAIT_VER_RETURN)
                            RunStatus = RunStatus_S.S_APPLICATION;
                    }
                    else if(str.Contains(BootStr))
                    {
                        if (RunStatus == RunStatus_S.S_WAIT_VER_RETURN)
                            RunStatus = RunStatus_S.S_BOOTLOADER;
                    }else if(str.Contains(RSSI))
                    {
                        ReadRssi = "Return " + str;
                        // Step one of returning RSSI: announce the length with AT_SEND; the
                        // module's prompt then sends ReadRssi.
                        if (RunStatus == RunStatus_S.S_GET_RSSI)
                        {
                            SendStr(AT_SEND + ReadRssi.Length + "\r");
                            RunStatus = RunStatus_S.S_RETURN_RSSI;
                        }
                    }
                    else if (str.Contains(AT_RF_INFO))
                    {
                        CheckAtRfInfo(Buf, Len);
                    }
                    else if (str.Contains(OK))
                    {
                        // The OK after a flagged LED command is taken here and leaves RunStatus
                        // unchanged; S_WAIT_RSSI is excluded so the RSSI query can still start.
                        if (DBS == 4 && RunStatus != RunStatus_S.S_WAIT_RSSI)//son
                        {
                            DBS = 5;
                            return "Led Toggle";
                        }
                        switch (RunStatus)
                            {
                                case RunStatus_S.S_WAIT_LED1: LedToggle(CMD_LED + OTA_FLAG, Led_Type.LED1, 0); RunStatus = RunStatus_S.S_EXIT_ENTT; break;
                                case RunStatus_S.S_WAIT_LED2: LedToggle(CMD_LED + OTA_FLAG, Led_Type.LED2, RssiBackFlag); RunStatus = RunStatus_S.S_EXIT_ENTT; break;
                                case RunStatus_S.S_WAIT_MESSAGE: SendStr(BufStr); RunStatus = RunStatus_S.S_EXIT_ENTT; break;
                                case RunStatus_S.S_EXIT_ENTT: AtSendMessage(AT_CMD); RunStatus = RunStatus_S.S_NULL; DBS = 2; break;
                                case RunStatus_S.S_CHANGE_SLAVE_ENTT: SendMessage(CMD_ENTT + OTA_FLAG, TmpBuf, 0); RunStatus = RunStatus_S.S_MASTER_WAIT_ENTT_ACK; break;
                                case RunStatus_S.S_SLAVE_WAIT_OK: 
                                    RunStatus = RunStatus_S.S_SLAVE_GET_OK; 
                                    SendAck(); 
                                    break;
                                case RunStatus_S.S_WAIT_RSSI:AtSendMessage(AT_RSSI);RunStatus = RunStatus_S.S_GET_RSSI;break;
                                // While a file is being sent, each OK marks the current packet as
                                // acknowledged and lets the next one go.
                                case RunStatus_S.S_SENDING:SetBufBit(TxPacketBitBuf, TxIndex);TxIndex++;USB2LoraReady = true;break;
                            }
                            if(NeedSetRf)
                            {
                                NeedSetRf = false;
                                RfSetLargeData();
                            }
                    }
                    return str;
                }
            }
            // Frame count read before validation; it is used only after the frame passes CheckBuf.
            RxIndex = ((Buf[INDEX_FRAMECOUNT_H] & 0xFF) << 8) | (Buf[INDEX_FRAMECOUNT_L] & 0xff);
            switch (CheckBuf(Buf, Len))
            {
                case BufStaType.DATA_OK:
                    // Masking drops OTA_FLAG, so flagged and plain commands share one handler.
                    switch (Buf[INDEX_CMD] & OTA_MASK)
                    {
                        case CMD_UPGRADE:  //特殊命令，基站收到时需先传给MCU
                        case CMD_FILE:
                            LoraTimeoutSet(true, LORA_TIMEOUT);
                            FileTimeOut = FILE_TIMEOUT;
                            // Packet 0 starts a new transfer: it clears the receive bitmap,
                            // records the count and name, and acknowledges at once.
                            if (RxIndex == 0)
                            {
                                ushort packetNum = (ushort)((Buf[INDEX_DAT + 0] << 8) | Buf[INDEX_DAT + 1]);
                                // Rejects counts above the packet limit and payloads shorter than
                                // the 5 header bytes.
                                if (packetNum > MAX_PACKET_LEN || (Buf[INDEX_SIZE] - INNER_ADD_LEN) - 5 < 0)
                                    return "DATA ERROR";
                                DBS = 1;
                                if ((Buf[INDEX_CMD] & OTA_MASK) == CMD_UPGRADE)
                                    NeedUpdateFlag = true;
                                LoraRecStatus = Buf[INDEX_CMD];
                                RxPacketNum = packetNum;
                                // Name length is the payload length minus the 5 count and length
                                // bytes.
                                ReceiveFileName = Encoding.UTF8.GetString(Buf, INDEX_FILENAME, (Buf[INDEX_SIZE] - INNER_ADD_LEN) - 5);
                                ReceiveLenFlag = true;
                                ClearAllBuf(RxPacketBitBuf, RxPacketBitBuf.Length);
                                SetBufBit(RxPacketBitBuf, RxIndex);
                                StatisticalNum = 1;
                                SendAck();
                                return "MaxPacket:" + RxPacketNum;
                            }
                            if (RxIndex >= MAX_PACKET_LEN || Len > BUF_MAX_LEN)
                                return "DATA ERROR";
                            // The whole frame is stored, header included; GetAllData later reads
                            // the payload from INDEX_DAT.
                            Array.Copy(Buf, 0, RxBuf[RxIndex], 0, Len);
                            SetBufBit(RxPacketBitBuf, RxIndex);
                            StatisticalNum++;
                            return "Num" + RxIndex + ",Received " + StatisticalNum;
                        case CMD_RESEND:
                            SaveResendBit(Buf, (ushort)RxIndex);
                            break;
                        case CMD_ACK:
                            RfSetLargeData();
                            switch (RunStatus)
                            {
                                case RunStatus_S.S_MASTER_WAIT_ENTT_ACK: RunStatus = RunStatus_S.S_MASTER_GET_ENTT_ACK; break;
                                // In S_OTA each ACK acknowledges the current packet, like OK does
                                // in S_SENDING.
                                case RunStatus_S.S_OTA: RunStatus = RunStatus_S.S_SENDING; SetBufBit(TxPacketBitBuf, TxIndex); TxIndex++; USB2LoraReady = true; break;
                            }
                            return "Lora ACK OK\r\n";
                        // Toggles the local LED via AT; LED2 with a nonzero second byte moves to
                        // S_WAIT_RSSI, whose OK then asks the module for RSSI.
                        case CMD_LED://on board
                            if((Buf[INDEX_CMD]&OTA_FLAG)!=0)
                                DBS = 4;
                            if (Buf[INDEX_DAT] == (byte)Led_Type.LED1)
                            {
                                SendStr(AT_LED1_TOGGLE);                                
                            }
                            else
                            {
                                SendStr(AT_LED2_TOGGLE);
                                if(Buf[INDEX_DAT+1]!=0)
                                {
                                    RunStatus = RunStatus_S.S_WAIT_RSSI;
                                    return "";
                                }
                                    
                            }
                            return "Do not return RSSI";
                        case CMD_INFO:
                            return SaveInfo(Buf);
                            
                        case CMD_MESSAGE:
                            // Payload length is SIZE minus 4, never below zero.
                            return Encoding.UTF8.GetString(Buf, INDEX_DAT, Math.Max(0, Buf[INDEX_SIZE] - INNER_ADD_LEN));

                        case CMD_PAIR:
                            if (PairFlag)
                            {
                                Array.Copy(Buf, INDEX_DAT, DestID, 0, ID_LEN);
                            }
                            return "RecID:" + BytesToHex(DestID, ID_LEN);
                        // Acknowledges first and only sets NeedSetRf; the rest happens when the
                        // next OK arrives.
                        case CMD_RF_SET:
                            SendAck();
                            NeedSetRf = true;
                            break;
                        // Sends AT_ENTM and waits for its OK, whose handler sends the ACK in
                        // S_SLAVE_WAIT_OK.
                        case CMD_ENTT:
                            if((Buf[INDEX_CMD]&OTA_FLAG)!=0)
                                DBS = 1;
                            AtSendMessage(AT_ENTM);
                            RunStatus = RunStatus_S.S_SLAVE_WAIT_OK;
                            SendFileTimeOutCheck = true;
                            FileTimeOut = FILE_TIMEOUT;
                            break;
                        case CMD_ALL_REC:
                            AllRecFlag = true;
                            break;
                    }
                    
                    break;
                case BufStaType.DATA_ERR:
                    return "DATA ERROR";
            }
            // Valid frames handled without display text end here with an empty string.
            return "";
        }
    }
}
