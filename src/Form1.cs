/*
 * Drives a serial-attached radio module from a WinForms form, with all protocol state kept in one
 * shared DataProcess instance. Button handlers only set Dp fields or queue commands and packets.
 * The 10 ms timer tick is the only code that writes to or reads from the port: it sends what is
 * queued, appends new bytes to RxData, splits them into frames or text pieces for DataDecoding and
 * copies decoded results into the controls. Each tick then advances file transfers by counting
 * down timeouts, saving a received file, leaving transparent mode, and starting a local upgrade
 * once nothing else is pending.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace UsbLora
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shared by every handler and the tick; the form reads and sets its flags directly.
        /// </summary>
        private DataProcess Dp = new DataProcess();
        /// <summary>
        /// A partial frame stays here across ticks until the rest of its bytes arrive.
        /// </summary>
        private byte[] RxData = new byte[0];//串口收到但未处理的数据

        public Form1()
        {
            InitializeComponent();
            Dp.InitBuf();
            comboBoxPort.Items.AddRange(SerialPort.GetPortNames());
            // Selecting the first entry keeps SelectedIndex from being -1 when Write RF is pressed
            // before any Read RF.
            comboBoxBandWidth.SelectedIndex = 0;
        }

        /// <summary>
        /// Closes an open port, otherwise opens it. A bad port name or non-numeric baud text
        /// throws; the error is shown in a message box and the button keeps the text "Open".
        /// </summary>
        private void buttonOpen_Click(object sender, EventArgs e)
        {
            if (serialPort1.IsOpen)
            {
                serialPort1.Close();
                buttonOpen.Text = "Open";
                return;
            }
            try
            {
                serialPort1.PortName = comboBoxPort.Text;
                serialPort1.BaudRate = int.Parse(comboBoxBaud.Text);
                serialPort1.Open();
                buttonOpen.Text = "Close";
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot open port \"" + comboBoxPort.Text + "\": " + ex.Message, "UsbLora");
            }
        }

        private void Log(string str)
        {
            // Trailing CR/LF are stripped, so each piece gets exactly one line break whether or
            // not the decoded text ended with one.
            textBoxLog.AppendText(str.TrimEnd('\r', '\n') + Environment.NewLine);
        }

        //发送DataProcess排队的命令或数据包
        private void SendQueued()
        {
            // Called at the start of the tick and after every decoded piece, so the next item goes
            // out as soon as Dp reports ready again.
            if (!Dp.Usb2LoraEn || !Dp.USB2LoraReady)
                return;
            if (Dp.SingleCmdFlag)
            {
                serialPort1.Write(Dp.CmdBuf, 0, Dp.CmdLen);
                Dp.SingleCmdFlag = false;
            }
            //命令之后紧接着发数据包：升级命令的OK不能把包0记成已发送
            if (Dp.IfNeedSend())
            {
                byte[] buf = Dp.TxBuf[Dp.TxIndex];
                serialPort1.Write(buf, 0, buf[DataProcess.INDEX_SIZE] + DataProcess.OUTER_ADD_LEN);
                // Only one packet is in flight at a time. When nothing is left to send, Usb2LoraEn
                // is cleared instead.
                Dp.USB2LoraReady = false;
            }
            else
                Dp.Usb2LoraEn = false;
        }

        //下一段的长度：帧以0xAA开头，长度byte[1]+3，不完整时等待；文本到'\n'、下一个0xAA或末尾为止
        private int PieceLen()
        {
            // Returns 0 to wait. Example: AA 05 with 6 bytes buffered needs 5+3=8 and returns 0;
            // with 8 or more it returns 8. "OK\r\n" followed by AA returns 4, because the loop
            // stops once the previous byte is '\n'. Text with no '\n' or STX returns the whole
            // buffer, so a line split across ticks is decoded in two pieces.
            if (RxData.Length == 0)
                return 0;
            if (RxData[0] == DataProcess.COMM_STX)
                return (RxData.Length > 1 && RxData.Length >= RxData[1] + 3) ? RxData[1] + 3 : 0;
            int n = 1;
            while (n < RxData.Length && RxData[n - 1] != '\n' && RxData[n] != DataProcess.COMM_STX)
                n++;
            return n;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // While the port is closed, nothing is sent or read and no timeout counts down.
            if (!serialPort1.IsOpen)
                return;
            SendQueued();
            // Only bytes already buffered are read, so the tick never blocks.
            int len = serialPort1.BytesToRead;
            if (len > 0)
            {
                byte[] buf = new byte[len];
                len = serialPort1.Read(buf, 0, len);
                RxData = RxData.Concat(buf.Take(len)).ToArray();
            }
            while ((len = PieceLen()) > 0)
            {
                // The piece is allocated at least BUF_MAX_LEN long. Bytes past len stay zero, and
                // only len is passed as the length.
                byte[] piece = new byte[Math.Max(len, DataProcess.BUF_MAX_LEN)];
                Array.Copy(RxData, piece, len);
                RxData = RxData.Skip(len).ToArray();
                string str = Dp.DataDecoding(piece, len);
                if (str != "")
                    Log(str);
                // Writing the box raises textBoxDestId_TextChanged, which parses the text back
                // into DestID.
                if (str.StartsWith("RecID:"))
                    textBoxDestId.Text = Dp.BytesToHex(Dp.DestID, DataProcess.ID_LEN).Trim();
                if (Dp.GetRfInfoFlag)
                {
                    // The flag is consumed so the controls are filled once per reply. TxPow is
                    // shown minus 4, the inverse of the +4 in buttonWriteRf_Click.
                    Dp.GetRfInfoFlag = false;
                    numericUpDownPreamble.Value = Dp.Preamble;
                    comboBoxBandWidth.SelectedIndex = Dp.BandWidth;
                    numericUpDownCodeRate.Value = Dp.CodeRate;
                    numericUpDownSpreadFactor.Value = Dp.SpreadFactor;
                    numericUpDownHopPeriod.Value = Dp.HopPeriod;
                    numericUpDownChannel.Value = Dp.Channel;
                    numericUpDownTxPow.Value = Dp.TxPow - 4;
                }
                SendQueued();
            }
            //对端已进入透传，开始发送数据包
            if (Dp.RunStatus == DataProcess.RunStatus_S.S_MASTER_GET_ENTT_ACK)
            {
                // Performs the same reset and state change that the non-AT path of SendFile does
                // immediately.
                Dp.ResendParaInit(true);
                Dp.RunStatus = DataProcess.RunStatus_S.S_OTA;
            }
            if (Dp.AllRecFlag)
            {
                Dp.AllRecFlag = false;
                Log("File sent");
                if (checkBoxAt.Checked)
                    Dp.SendStr(DataProcess.AT_CMD);
            }
            //接收超时：请求重发或保存文件
            if (Dp.LoraTimeoutCheck && --Dp.LoraTime <= 0)
            {
                // The counters count ticks of about 10 ms each. If ResendRequest returns true, the
                // file is assembled and written. Otherwise the timer is rearmed until LoraTimes
                // reaches LORA_TIMES; after that, receiving stops and NeedUpdateFlag is cleared,
                // so the upgrade step below is skipped.
                if (Dp.ResendRequest())
                {
                    Dp.LoraTimeoutCheck = false;
                    Dp.AllReceived();
                    Dp.GetAllData();
                    // Only the file-name part is kept, so the file lands in the current working
                    // directory. An existing file with that name is overwritten.
                    string path = Path.GetFullPath(Path.GetFileName(Dp.ReceiveFileName));
                    File.WriteAllBytes(path, Dp.BufData.Take(Dp.BufLen).ToArray());
                    Log("File saved: " + path);
                }
                else if (++Dp.LoraTimes < DataProcess.LORA_TIMES)
                    Dp.LoraTime = DataProcess.LORA_TIMEOUT;
                else
                    Dp.LoraTimeoutCheck = Dp.NeedUpdateFlag = false;
            }
            //文件传输结束后退出透传
            if (Dp.SendFileTimeOutCheck && --Dp.FileTimeOut <= 0)
            {
                // Cleared first so AT_CMD is queued exactly once per transfer.
                Dp.SendFileTimeOutCheck = false;
                Dp.SendStr(DataProcess.AT_CMD);
            }
            //收到的固件在模块回到命令模式后升级本地模块
            if (Dp.NeedUpdateFlag && !Dp.LoraTimeoutCheck && !Dp.SendFileTimeOutCheck && !Dp.SingleCmdFlag)
            {
                // Waits until receiving, the post-send timeout and any single command have
                // finished. The flag is cleared first so the upgrade starts once.
                Dp.NeedUpdateFlag = false;
                UpgradeLocal(Dp.BufData.Take(Dp.BufLen).ToArray(), Dp.ReceiveFileName);
            }
        }

        private void buttonVersion_Click(object sender, EventArgs e)
        {
            if (checkBoxAt.Checked)
            {
                // The Remote box is consulted only in non-AT mode; the AT path ignores it.
                Dp.RunStatus = DataProcess.RunStatus_S.S_WAIT_VER_RETURN;
                Dp.AtAskVersion();
            }
            else
                Dp.AskVersion(checkBoxRemote.Checked ? DataProcess.OTA_FLAG : DataProcess.OTA_NFLAG);
        }

        private void Led(DataProcess.Led_Type led)
        {
            // Four cases. Local AT uses AtLedToggle. Local non-AT always passes 0 for the RSSI
            // argument. Remote AT only records which LED to toggle and requests transparent mode.
            // Remote non-AT adds OTA_FLAG and passes the RSSI choice.
            Dp.RssiBackFlag = (byte)(checkBoxRssi.Checked ? 1 : 0);
            if (!checkBoxRemote.Checked)
            {
                if (checkBoxAt.Checked)
                    Dp.AtLedToggle(DataProcess.CMD_LED, led);
                else
                    Dp.LedToggle(DataProcess.CMD_LED, led, 0);
            }
            else if (checkBoxAt.Checked)
            {
                Dp.RunStatus = led == DataProcess.Led_Type.LED1 ? DataProcess.RunStatus_S.S_WAIT_LED1 : DataProcess.RunStatus_S.S_WAIT_LED2;
                Dp.SendStr(DataProcess.AT_ENTM);
            }
            else
                Dp.LedToggle(DataProcess.CMD_LED + DataProcess.OTA_FLAG, led, Dp.RssiBackFlag);
        }

        private void buttonLed1_Click(object sender, EventArgs e)
        {
            Led(DataProcess.Led_Type.LED1);
        }

        private void buttonLed2_Click(object sender, EventArgs e)
        {
            Led(DataProcess.Led_Type.LED2);
        }

        private void buttonReadRf_Click(object sender, EventArgs e)
        {
            Dp.ReadInfo(checkBoxAt.Checked);
        }

        private void buttonWriteRf_Click(object sender, EventArgs e)
        {
            // Preamble is stored big-endian: 1000 gives TmpBuf[0]=0x03 and TmpBuf[1]=0xE8. TxPow
            // is shifted from the shown range -4..5 to 0..9, so -4 becomes 0.
            ushort preamble = (ushort)numericUpDownPreamble.Value;
            Dp.TmpBuf[0] = (byte)(preamble >> 8);
            Dp.TmpBuf[1] = (byte)preamble;
            Dp.TmpBuf[2] = (byte)comboBoxBandWidth.SelectedIndex;
            Dp.TmpBuf[3] = (byte)numericUpDownCodeRate.Value;
            Dp.TmpBuf[4] = (byte)numericUpDownSpreadFactor.Value;
            Dp.TmpBuf[5] = (byte)numericUpDownHopPeriod.Value;
            Dp.TmpBuf[6] = (byte)numericUpDownChannel.Value;
            Dp.TmpBuf[7] = (byte)(numericUpDownTxPow.Value + 4);
            Dp.WriteRf(checkBoxAt.Checked);
        }

        private void buttonSend_Click(object sender, EventArgs e)
        {
            string str = textBoxMessage.Text;
            if (checkBoxHex.Checked)
            {
                // Each two characters become one byte: "0A1b" gives 0x0A 0x1B. An odd trailing
                // character is ignored, and non-hex characters make Convert.ToByte throw.
                Dp.HexBufLen = str.Length / 2;
                for (int i = 0; i < Dp.HexBufLen; i++)
                    Dp.HexBuf[i] = Convert.ToByte(str.Substring(i * 2, 2), 16);
            }
            if (!checkBoxAt.Checked)
            {
                // Without AT, text or hex bytes go out as one message. In AT hex mode only the
                // length is sent now and HexBuf waits for S_WAIT_HEX. In AT text mode the text is
                // held in BufStr while transparent mode is requested.
                byte[] buf = checkBoxHex.Checked ? Dp.HexBuf.Take(Dp.HexBufLen).ToArray() : Encoding.UTF8.GetBytes(str);
                Dp.SendMessage(DataProcess.CMD_MESSAGE + DataProcess.OTA_FLAG, buf, buf.Length);
            }
            else if (checkBoxHex.Checked)
            {
                Dp.SendStr(DataProcess.AT_SEND + Dp.HexBufLen + "\r");
                Dp.RunStatus = DataProcess.RunStatus_S.S_WAIT_HEX;
            }
            else
            {
                Dp.BufStr = str;
                Dp.RunStatus = DataProcess.RunStatus_S.S_WAIT_MESSAGE;
                Dp.SendStr(DataProcess.AT_ENTM);
            }
        }

        private void checkBoxPair_CheckedChanged(object sender, EventArgs e)
        {
            Dp.PairFlag = checkBoxPair.Checked;
            // Runs on every change, so unchecking also sends the pair state.
            Dp.SetPairStatus(checkBoxPair.Checked);
        }

        private void buttonGetId_Click(object sender, EventArgs e)
        {
            Dp.SendID();
        }

        private void textBoxDestId_TextChanged(object sender, EventArgs e)
        {
            // Reparses on every edit, including half-typed text and updates from a RecID reply.
            Dp.StringToHex(textBoxDestId.Text, Dp.DestID);
        }

        //通过无线发送文件（cmd为CMD_FILE或CMD_OTA_UPGRADE）
        private void SendFile(byte cmd)
        {
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
                return;
            // Oversize files were already rejected in openFileDialog1_FileOk.
            byte[] data = File.ReadAllBytes(openFileDialog1.FileName);
            Dp.CmdType = cmd;
            Dp.UsbBufTx(data, data.Length, Path.GetFileName(openFileDialog1.FileName));
            if (checkBoxAt.Checked)
            {
                Dp.TxIndex = Dp.TxPacketNum;//对端进入透传之前不发数据包
                Dp.RunStatus = DataProcess.RunStatus_S.S_CHANGE_SLAVE_ENTT;
                Dp.SendStr(DataProcess.AT_ENTM);
            }
            else
            {
                Dp.ResendParaInit(true);
                Dp.RunStatus = DataProcess.RunStatus_S.S_OTA;
            }
        }

        //文件大于接收端缓冲区时不接受
        private void openFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Dp.BufData also collects received files. Cancelling keeps the dialog open, and the
            // check applies to local upgrades too.
            if (new FileInfo(openFileDialog1.FileName).Length > Dp.BufData.Length)
            {
                MessageBox.Show("File too large: more than " + Dp.BufData.Length + " bytes", "UsbLora");
                e.Cancel = true;
            }
        }

        //升级本地模块
        private void UpgradeLocal(byte[] data, string name)
        {
            // Serves both a button-selected file and firmware received over the air. The upgrade
            // command is queued before packet sending is reset in S_UPGRADE.
            Dp.CmdType = DataProcess.CMD_UPGRADE;
            Dp.UsbBufTx(data, data.Length, name);
            if (checkBoxAt.Checked)
                Dp.AtUpdateCmd();
            else
                Dp.UpdateCmd();
            Dp.RunStatus = DataProcess.RunStatus_S.S_UPGRADE;
            Dp.ResendParaInit(true);
        }

        private void buttonSendFile_Click(object sender, EventArgs e)
        {
            // Send File always sets OTA_FLAG. Upgrade with Remote checked uses CMD_OTA_UPGRADE as
            // it stands; otherwise it upgrades the attached module.
            SendFile(DataProcess.CMD_FILE + DataProcess.OTA_FLAG);
        }

        private void buttonUpgrade_Click(object sender, EventArgs e)
        {
            if (checkBoxRemote.Checked)
                SendFile(DataProcess.CMD_OTA_UPGRADE);
            else if (openFileDialog1.ShowDialog() == DialogResult.OK)
                UpgradeLocal(File.ReadAllBytes(openFileDialog1.FileName), Path.GetFileName(openFileDialog1.FileName));
        }
    }
}
