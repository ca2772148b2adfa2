/*
 * Checks DataProcess by wiring instances together. One instance builds a frame or AT command into
 * CmdBuf/CmdLen or TxBuf, and another decodes it with DataDecoding, so each test checks both the
 * encoding and decoding sides plus the state they set. Module text replies go in through Decode,
 * and queued AT commands are read back through Sent. The file test runs a full exchange in order:
 * header packet, data packets with one dropped, resend request, resend, then the all-received
 * acknowledgement.
 */
using System;
using System.Linq;
using System.Text;
using UsbLora;
using Xunit;
using static UsbLora.DataProcess;

namespace UsbLora.Tests
{
    public class DataProcessTests
    {
        //模块返回的文本
        private static string Decode(DataProcess d, string str)
        {
            // The buffer is never smaller than BUF_MAX_LEN. The length passed is str.Length, which
            // equals the byte count only for ASCII text, and every reply used here is ASCII.
            byte[] buf = new byte[Math.Max(str.Length, BUF_MAX_LEN)];
            Encoding.UTF8.GetBytes(str, 0, str.Length, buf, 0);
            return d.DataDecoding(buf, str.Length);
        }

        //DataProcess排队发给模块的命令
        private static string Sent(DataProcess d)
        {
            return Encoding.UTF8.GetString(d.CmdBuf, 0, d.CmdLen);
        }

        [Theory]
        [InlineData("SGW V1.0\r\n", false)]
        [InlineData("Bootloader V1.0\r\n", true)]
        public void AtVersionAnswerSetsRunStatus(string answer, bool boot)
        {
            var d = new DataProcess();
            // The instance is put in the waiting-for-version state first, and the answer text then
            // decides between S_BOOTLOADER and S_APPLICATION.
            d.RunStatus = RunStatus_S.S_WAIT_VER_RETURN;
            d.AtAskVersion();
            Assert.Equal("AT+VERSION=?\r", Sent(d));
            Decode(d, answer);
            Assert.Equal(boot ? RunStatus_S.S_BOOTLOADER : RunStatus_S.S_APPLICATION, d.RunStatus);
        }

        [Theory]
        [InlineData(OTA_NFLAG)]
        [InlineData(OTA_FLAG)]
        public void VersionRequestIsWellFormedFrame(byte ota)
        {
            var a = new DataProcess();
            a.AskVersion(ota);
            Assert.Equal(7, a.CmdLen);
            Assert.Equal(CMD_VER | ota, a.CmdBuf[INDEX_CMD]);
            // A well-formed request decodes to an empty string, while the broken frames in the
            // next test give "DATA ERROR".
            Assert.Equal("", new DataProcess().DataDecoding(a.CmdBuf, a.CmdLen));
        }

        [Fact]
        public void BrokenFrameGivesDataError()
        {
            var a = new DataProcess();
            a.SendMessage(CMD_MESSAGE + OTA_FLAG, Encoding.UTF8.GetBytes("hi"), 2);
            var d = new DataProcess();
            // The same frame is damaged three ways: one byte short, last byte zeroed, and the low
            // bit of the second-to-last byte flipped. Each must be rejected.
            Assert.Equal("DATA ERROR", d.DataDecoding(a.CmdBuf, a.CmdLen - 1));
            byte[] buf = (byte[])a.CmdBuf.Clone();
            buf[a.CmdLen - 1] = 0;
            Assert.Equal("DATA ERROR", d.DataDecoding(buf, a.CmdLen));
            buf = (byte[])a.CmdBuf.Clone();
            buf[a.CmdLen - 2] ^= 1;
            Assert.Equal("DATA ERROR", d.DataDecoding(buf, a.CmdLen));
        }

        [Fact]
        public void RemoteLed2WithRssiReturnsRssi()
        {
            var a = new DataProcess();
            var b = new DataProcess();
            // With the RSSI flag at 1, b chains three steps: AT toggle, then on OK an RSSI query,
            // then on the RSSI answer a send of 17 bytes. That is the length of "Return
            // RSSI:-55\r\n" (6+1+5+3+2).
            a.LedToggle(CMD_LED + OTA_FLAG, Led_Type.LED2, 1);
            b.DataDecoding(a.CmdBuf, a.CmdLen);
            Assert.Equal(AT_LED2_TOGGLE, Sent(b));
            Decode(b, "OK\r\n");
            Assert.Equal("AT+RF_RSSI=?\r", Sent(b));
            Decode(b, "RSSI:-55\r\n");
            Assert.Equal(AT_SEND + "17\r", Sent(b));
            Assert.Equal("Input data", Decode(b, ">"));
            Assert.Equal("Return RSSI:-55\r\n", Sent(b));
        }

        [Fact]
        public void RfSettingsReadAndWritten()
        {
            var d = new DataProcess();
            Decode(d, "Preamble:8,BandWidth:250,CodeRate:1,SF:9,HopPeriod:0,Channel:10,TxPower:-2\r\n");
            Assert.True(d.GetRfInfoFlag);
            // As asserted, BandWidth 250 is stored as 1 and TxPower -2 as 2.
            Assert.Equal(new[] { 8, 1, 1, 9, 0, 10, 2 }, new int[] { d.Preamble, d.BandWidth, d.CodeRate, d.SpreadFactor, d.HopPeriod, d.Channel, d.TxPow });

            var refused = new DataProcess();
            // SF 13 is refused, so GetRfInfoFlag stays false.
            Decode(refused, "Preamble:8,BandWidth:250,CodeRate:1,SF:13,HopPeriod:0,Channel:10,TxPower:-2\r\n");
            Assert.False(refused.GetRfInfoFlag);

            // WriteRf(true) renders TmpBuf as text, with the first two bytes combined as 1*256+2 =
            // 258 and the last byte 9 shown as 5. WriteRf(false) copies the eight bytes unchanged
            // into a frame.
            new byte[] { 1, 2, 2, 1, 12, 0, 20, 9 }.CopyTo(d.TmpBuf, 0);
            d.WriteRf(true);
            Assert.Equal("AT+rf_config=258,2,1,12,0,20,5\r", Sent(d));
            d.WriteRf(false);
            // Here the size byte minus 4 gives the eight settings bytes.
            Assert.Equal(new byte[] { 1, 2, 2, 1, 12, 0, 20, 9 }, d.CmdBuf.Skip(INDEX_DAT).Take(d.CmdBuf[INDEX_SIZE] - 4));

            var module = new DataProcess();
            module.SendMessage(CMD_INFO, new byte[] { 0, 8, 0, 1, 13, 0, 10, 9 }, 8);
            // An info frame with SF byte 13 gives "SF err". With SF 9 and eight ID bytes appended,
            // those bytes land in SrcID.
            Assert.Equal("SF err", d.DataDecoding(module.CmdBuf, module.CmdLen));
            byte[] id = { 0x4C, 0x4F, 0x52, 0x41, 0, 0, 0, 0x41 };
            module.SendMessage(CMD_INFO, new byte[] { 0, 8, 0, 1, 9, 0, 10, 9 }.Concat(id).ToArray(), 16);
            d.DataDecoding(module.CmdBuf, module.CmdLen);
            Assert.Equal(id, d.SrcID);
        }

        [Fact]
        public void MessageSentWhole()
        {
            var a = new DataProcess();
            a.SendMessage(CMD_MESSAGE + OTA_FLAG, Encoding.UTF8.GetBytes("hello"), 5);
            Assert.Equal("hello", new DataProcess().DataDecoding(a.CmdBuf, a.CmdLen));
            string text = new string('长', 60);
            a.SendMessage(CMD_MESSAGE + OTA_FLAG, Encoding.UTF8.GetBytes(text), 180);
            Assert.Equal(text, new DataProcess().DataDecoding(a.CmdBuf, a.CmdLen));
            a.AtSendMessage(text);
            Assert.Equal(text, Sent(a));
        }

        [Fact]
        public void PairAnswerSetsDestId()
        {
            byte[] id = { 0x4C, 0x4F, 0x52, 0x41, 0, 0, 0, 0x42 };
            var module = new DataProcess();
            module.SendMessage(CMD_PAIR + OTA_FLAG, id, ID_LEN);
            var d = new DataProcess();
            d.PairFlag = true;
            // With PairFlag set, the pair frame's ID is copied to DestID and echoed as hex.
            Assert.Equal("RecID:4C4F524100000042\r\n", d.DataDecoding(module.CmdBuf, module.CmdLen));
            Assert.Equal(id, d.DestID);
        }

        //发送端的数据包：lost号包在无线中丢失，其余都收到，每包之后模块回OK
        private static void SendPackets(DataProcess a, DataProcess b, int lost)
        {
            // Each OK from the module lets a move on to the next packet until IfNeedSend is false.
            // A packet's full length is its size byte plus 3.
            while (a.IfNeedSend())
            {
                byte[] pkt = a.TxBuf[a.TxIndex];
                if (a.TxIndex != lost)
                    b.DataDecoding(pkt, pkt[INDEX_SIZE] + 3);
                Decode(a, "OK\r\n");
            }
        }

        [Theory]
        [InlineData(150, 2, CMD_FILE + OTA_FLAG, "f.bin")]
        [InlineData(30000, 475, CMD_OTA_UPGRADE, "a_very_long_file_name_for_the_lora_link_test_xxxxxxxxxxxxxxx.txt")]
        public void FileArrivesWithResend(int size, int lost, byte cmd, string name)
        {
            // The i*7 pattern wraps within a byte, so a packet placed at the wrong offset shows up
            // as a mismatch.
            byte[] data = Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray();
            var a = new DataProcess();
            var b = new DataProcess();
            a.InitBuf();
            b.InitBuf();
            a.CmdType = cmd;
            a.UsbBufTx(data, size, name);
            a.ResendParaInit(true);
            a.RunStatus = RunStatus_S.S_OTA;

            //包0等对端ACK
            Assert.Equal("MaxPacket:" + a.TxPacketNum, b.DataDecoding(a.TxBuf[0], a.TxBuf[0][INDEX_SIZE] + 3));
            // Packet 0 announces the packet count and sets NeedUpdateFlag only for
            // CMD_OTA_UPGRADE. b's reply is fed back to a before any data packet goes out.
            Assert.Equal(cmd == CMD_OTA_UPGRADE, b.NeedUpdateFlag);
            a.DataDecoding(b.CmdBuf, b.CmdLen);
            SendPackets(a, b, lost);

            // While a packet is missing, ResendRequest returns false and queues a request in
            // b.TxBuf[0]. After a decodes it and b's module answers OK, a second pass with nothing
            // lost (-1) delivers the gap.
            Assert.False(b.ResendRequest());
            a.DataDecoding(b.TxBuf[0], b.TxBuf[0][INDEX_SIZE] + 3);
            Decode(b, "OK\r\n");
            Assert.False(b.IfNeedSend());
            SendPackets(a, b, -1);

            // Now ResendRequest returns true, and AllReceived builds the acknowledgement that sets
            // a.AllRecFlag.
            Assert.True(b.ResendRequest());
            b.AllReceived();
            a.DataDecoding(b.CmdBuf, b.CmdLen);
            Assert.True(a.AllRecFlag);
            b.GetAllData();
            Assert.Equal(data, b.BufData.Take(b.BufLen).ToArray());
            // The received name keeps at most 55 characters, so the long name in the second case
            // is cut.
            Assert.Equal(name.Substring(0, Math.Min(name.Length, 55)), b.ReceiveFileName);
        }
    }
}
