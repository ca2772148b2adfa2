namespace UsbLora
{
    partial class Form1
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.comboBoxPort = new System.Windows.Forms.ComboBox();
            this.comboBoxBaud = new System.Windows.Forms.ComboBox();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.checkBoxAt = new System.Windows.Forms.CheckBox();
            this.checkBoxRemote = new System.Windows.Forms.CheckBox();
            this.buttonVersion = new System.Windows.Forms.Button();
            this.buttonLed1 = new System.Windows.Forms.Button();
            this.buttonLed2 = new System.Windows.Forms.Button();
            this.checkBoxRssi = new System.Windows.Forms.CheckBox();
            this.checkBoxPair = new System.Windows.Forms.CheckBox();
            this.buttonGetId = new System.Windows.Forms.Button();
            this.labelDestId = new System.Windows.Forms.Label();
            this.textBoxDestId = new System.Windows.Forms.TextBox();
            this.labelPreamble = new System.Windows.Forms.Label();
            this.labelBandWidth = new System.Windows.Forms.Label();
            this.labelCodeRate = new System.Windows.Forms.Label();
            this.labelSpreadFactor = new System.Windows.Forms.Label();
            this.labelHopPeriod = new System.Windows.Forms.Label();
            this.labelChannel = new System.Windows.Forms.Label();
            this.labelTxPow = new System.Windows.Forms.Label();
            this.numericUpDownPreamble = new System.Windows.Forms.NumericUpDown();
            this.comboBoxBandWidth = new System.Windows.Forms.ComboBox();
            this.numericUpDownCodeRate = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownSpreadFactor = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownHopPeriod = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownChannel = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownTxPow = new System.Windows.Forms.NumericUpDown();
            this.buttonReadRf = new System.Windows.Forms.Button();
            this.buttonWriteRf = new System.Windows.Forms.Button();
            this.buttonSendFile = new System.Windows.Forms.Button();
            this.buttonUpgrade = new System.Windows.Forms.Button();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.checkBoxHex = new System.Windows.Forms.CheckBox();
            this.buttonSend = new System.Windows.Forms.Button();
            this.textBoxLog = new System.Windows.Forms.TextBox();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPreamble)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCodeRate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSpreadFactor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHopPeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownChannel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTxPow)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBoxPort
            // 
            this.comboBoxPort.FormattingEnabled = true;
            this.comboBoxPort.Location = new System.Drawing.Point(12, 12);
            this.comboBoxPort.Name = "comboBoxPort";
            this.comboBoxPort.Size = new System.Drawing.Size(200, 21);
            this.comboBoxPort.TabIndex = 0;
            // 
            // comboBoxBaud
            // 
            this.comboBoxBaud.FormattingEnabled = true;
            this.comboBoxBaud.Location = new System.Drawing.Point(218, 12);
            this.comboBoxBaud.Name = "comboBoxBaud";
            this.comboBoxBaud.Size = new System.Drawing.Size(80, 21);
            this.comboBoxBaud.TabIndex = 1;
            this.comboBoxBaud.Text = "115200";
            // 
            // buttonOpen
            // 
            this.buttonOpen.Location = new System.Drawing.Point(304, 11);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(75, 23);
            this.buttonOpen.TabIndex = 2;
            this.buttonOpen.Text = "Open";
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // checkBoxAt
            // 
            this.checkBoxAt.AutoSize = true;
            this.checkBoxAt.Location = new System.Drawing.Point(390, 14);
            this.checkBoxAt.Name = "checkBoxAt";
            this.checkBoxAt.Size = new System.Drawing.Size(45, 17);
            this.checkBoxAt.TabIndex = 3;
            this.checkBoxAt.Text = "AT";
            // 
            // checkBoxRemote
            // 
            this.checkBoxRemote.AutoSize = true;
            this.checkBoxRemote.Location = new System.Drawing.Point(440, 14);
            this.checkBoxRemote.Name = "checkBoxRemote";
            this.checkBoxRemote.Size = new System.Drawing.Size(63, 17);
            this.checkBoxRemote.TabIndex = 4;
            this.checkBoxRemote.Text = "Remote";
            // 
            // buttonVersion
            // 
            this.buttonVersion.Location = new System.Drawing.Point(520, 11);
            this.buttonVersion.Name = "buttonVersion";
            this.buttonVersion.Size = new System.Drawing.Size(75, 23);
            this.buttonVersion.TabIndex = 5;
            this.buttonVersion.Text = "Version";
            this.buttonVersion.Click += new System.EventHandler(this.buttonVersion_Click);
            // 
            // buttonLed1
            // 
            this.buttonLed1.Location = new System.Drawing.Point(12, 43);
            this.buttonLed1.Name = "buttonLed1";
            this.buttonLed1.Size = new System.Drawing.Size(75, 23);
            this.buttonLed1.TabIndex = 6;
            this.buttonLed1.Text = "LED1";
            this.buttonLed1.Click += new System.EventHandler(this.buttonLed1_Click);
            // 
            // buttonLed2
            // 
            this.buttonLed2.Location = new System.Drawing.Point(93, 43);
            this.buttonLed2.Name = "buttonLed2";
            this.buttonLed2.Size = new System.Drawing.Size(75, 23);
            this.buttonLed2.TabIndex = 7;
            this.buttonLed2.Text = "LED2";
            this.buttonLed2.Click += new System.EventHandler(this.buttonLed2_Click);
            // 
            // checkBoxRssi
            // 
            this.checkBoxRssi.AutoSize = true;
            this.checkBoxRssi.Location = new System.Drawing.Point(174, 46);
            this.checkBoxRssi.Name = "checkBoxRssi";
            this.checkBoxRssi.Size = new System.Drawing.Size(88, 17);
            this.checkBoxRssi.TabIndex = 8;
            this.checkBoxRssi.Text = "Return RSSI";
            // 
            // checkBoxPair
            // 
            this.checkBoxPair.AutoSize = true;
            this.checkBoxPair.Location = new System.Drawing.Point(280, 46);
            this.checkBoxPair.Name = "checkBoxPair";
            this.checkBoxPair.Size = new System.Drawing.Size(44, 17);
            this.checkBoxPair.TabIndex = 9;
            this.checkBoxPair.Text = "Pair";
            this.checkBoxPair.CheckedChanged += new System.EventHandler(this.checkBoxPair_CheckedChanged);
            // 
            // buttonGetId
            // 
            this.buttonGetId.Location = new System.Drawing.Point(330, 43);
            this.buttonGetId.Name = "buttonGetId";
            this.buttonGetId.Size = new System.Drawing.Size(75, 23);
            this.buttonGetId.TabIndex = 10;
            this.buttonGetId.Text = "Get ID";
            this.buttonGetId.Click += new System.EventHandler(this.buttonGetId_Click);
            // 
            // labelDestId
            // 
            this.labelDestId.AutoSize = true;
            this.labelDestId.Location = new System.Drawing.Point(420, 48);
            this.labelDestId.Name = "labelDestId";
            this.labelDestId.Size = new System.Drawing.Size(44, 13);
            this.labelDestId.TabIndex = 11;
            this.labelDestId.Text = "Dest ID";
            // 
            // textBoxDestId
            // 
            this.textBoxDestId.Location = new System.Drawing.Point(470, 45);
            this.textBoxDestId.Name = "textBoxDestId";
            this.textBoxDestId.Size = new System.Drawing.Size(178, 20);
            this.textBoxDestId.TabIndex = 12;
            this.textBoxDestId.TextChanged += new System.EventHandler(this.textBoxDestId_TextChanged);
            // 
            // labelPreamble
            // 
            this.labelPreamble.AutoSize = true;
            this.labelPreamble.Location = new System.Drawing.Point(12, 76);
            this.labelPreamble.Name = "labelPreamble";
            this.labelPreamble.Size = new System.Drawing.Size(80, 13);
            this.labelPreamble.TabIndex = 13;
            this.labelPreamble.Text = "Preamble";
            // 
            // labelBandWidth
            // 
            this.labelBandWidth.AutoSize = true;
            this.labelBandWidth.Location = new System.Drawing.Point(102, 76);
            this.labelBandWidth.Name = "labelBandWidth";
            this.labelBandWidth.Size = new System.Drawing.Size(80, 13);
            this.labelBandWidth.TabIndex = 14;
            this.labelBandWidth.Text = "BandWidth";
            // 
            // labelCodeRate
            // 
            this.labelCodeRate.AutoSize = true;
            this.labelCodeRate.Location = new System.Drawing.Point(192, 76);
            this.labelCodeRate.Name = "labelCodeRate";
            this.labelCodeRate.Size = new System.Drawing.Size(80, 13);
            this.labelCodeRate.TabIndex = 15;
            this.labelCodeRate.Text = "CodeRate";
            // 
            // labelSpreadFactor
            // 
            this.labelSpreadFactor.AutoSize = true;
            this.labelSpreadFactor.Location = new System.Drawing.Point(282, 76);
            this.labelSpreadFactor.Name = "labelSpreadFactor";
            this.labelSpreadFactor.Size = new System.Drawing.Size(80, 13);
            this.labelSpreadFactor.TabIndex = 16;
            this.labelSpreadFactor.Text = "SpreadFactor";
            // 
            // labelHopPeriod
            // 
            this.labelHopPeriod.AutoSize = true;
            this.labelHopPeriod.Location = new System.Drawing.Point(372, 76);
            this.labelHopPeriod.Name = "labelHopPeriod";
            this.labelHopPeriod.Size = new System.Drawing.Size(80, 13);
            this.labelHopPeriod.TabIndex = 17;
            this.labelHopPeriod.Text = "HopPeriod";
            // 
            // labelChannel
            // 
            this.labelChannel.AutoSize = true;
            this.labelChannel.Location = new System.Drawing.Point(462, 76);
            this.labelChannel.Name = "labelChannel";
            this.labelChannel.Size = new System.Drawing.Size(80, 13);
            this.labelChannel.TabIndex = 18;
            this.labelChannel.Text = "Channel";
            // 
            // labelTxPow
            // 
            this.labelTxPow.AutoSize = true;
            this.labelTxPow.Location = new System.Drawing.Point(552, 76);
            this.labelTxPow.Name = "labelTxPow";
            this.labelTxPow.Size = new System.Drawing.Size(80, 13);
            this.labelTxPow.TabIndex = 19;
            this.labelTxPow.Text = "TxPow(dB)";
            // 
            // numericUpDownPreamble
            // 
            this.numericUpDownPreamble.Location = new System.Drawing.Point(12, 94);
            this.numericUpDownPreamble.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numericUpDownPreamble.Name = "numericUpDownPreamble";
            this.numericUpDownPreamble.Size = new System.Drawing.Size(84, 20);
            this.numericUpDownPreamble.TabIndex = 20;
            // 
            // comboBoxBandWidth
            // 
            this.comboBoxBandWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBandWidth.FormattingEnabled = true;
            this.comboBoxBandWidth.Items.AddRange(new object[] {
            "125kHz",
            "250kHz",
            "500kHz"});
            this.comboBoxBandWidth.Location = new System.Drawing.Point(102, 94);
            this.comboBoxBandWidth.Name = "comboBoxBandWidth";
            this.comboBoxBandWidth.Size = new System.Drawing.Size(84, 21);
            this.comboBoxBandWidth.TabIndex = 21;
            // 
            // numericUpDownCodeRate
            // 
            this.numericUpDownCodeRate.Location = new System.Drawing.Point(192, 94);
            this.numericUpDownCodeRate.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownCodeRate.Name = "numericUpDownCodeRate";
            this.numericUpDownCodeRate.Size = new System.Drawing.Size(84, 20);
            this.numericUpDownCodeRate.TabIndex = 22;
            // 
            // numericUpDownSpreadFactor
            // 
            this.numericUpDownSpreadFactor.Location = new System.Drawing.Point(282, 94);
            this.numericUpDownSpreadFactor.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownSpreadFactor.Name = "numericUpDownSpreadFactor";
            this.numericUpDownSpreadFactor.Size = new System.Drawing.Size(84, 20);
            this.numericUpDownSpreadFactor.TabIndex = 23;
            // 
            // numericUpDownHopPeriod
            // 
            this.numericUpDownHopPeriod.Location = new System.Drawing.Point(372, 94);
            this.numericUpDownHopPeriod.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownHopPeriod.Name = "numericUpDownHopPeriod";
            this.numericUpDownHopPeriod.Size = new System.Drawing.Size(84, 20);
            this.numericUpDownHopPeriod.TabIndex = 24;
            // 
            // numericUpDownChannel
            // 
            this.numericUpDownChannel.Location = new System.Drawing.Point(462, 94);
            this.numericUpDownChannel.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownChannel.Name = "numericUpDownChannel";
            this.numericUpDownChannel.Size = new System.Drawing.Size(84, 20);
            this.numericUpDownChannel.TabIndex = 25;
            // 
            // numericUpDownTxPow
            // 
            this.numericUpDownTxPow.Location = new System.Drawing.Point(552, 94);
            this.numericUpDownTxPow.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownTxPow.Minimum = new decimal(new int[] {
            4,
            0,
            0,
            -2147483648});
            this.numericUpDownTxPow.Name = "numericUpDownTxPow";
            this.numericUpDownTxPow.Size = new System.Drawing.Size(84, 20);
            this.numericUpDownTxPow.TabIndex = 26;
            // 
            // buttonReadRf
            // 
            this.buttonReadRf.Location = new System.Drawing.Point(12, 122);
            this.buttonReadRf.Name = "buttonReadRf";
            this.buttonReadRf.Size = new System.Drawing.Size(75, 23);
            this.buttonReadRf.TabIndex = 27;
            this.buttonReadRf.Text = "Read RF";
            this.buttonReadRf.Click += new System.EventHandler(this.buttonReadRf_Click);
            // 
            // buttonWriteRf
            // 
            this.buttonWriteRf.Location = new System.Drawing.Point(93, 122);
            this.buttonWriteRf.Name = "buttonWriteRf";
            this.buttonWriteRf.Size = new System.Drawing.Size(75, 23);
            this.buttonWriteRf.TabIndex = 28;
            this.buttonWriteRf.Text = "Write RF";
            this.buttonWriteRf.Click += new System.EventHandler(this.buttonWriteRf_Click);
            // 
            // buttonSendFile
            // 
            this.buttonSendFile.Location = new System.Drawing.Point(174, 122);
            this.buttonSendFile.Name = "buttonSendFile";
            this.buttonSendFile.Size = new System.Drawing.Size(75, 23);
            this.buttonSendFile.TabIndex = 29;
            this.buttonSendFile.Text = "Send File";
            this.buttonSendFile.Click += new System.EventHandler(this.buttonSendFile_Click);
            // 
            // buttonUpgrade
            // 
            this.buttonUpgrade.Location = new System.Drawing.Point(255, 122);
            this.buttonUpgrade.Name = "buttonUpgrade";
            this.buttonUpgrade.Size = new System.Drawing.Size(75, 23);
            this.buttonUpgrade.TabIndex = 30;
            this.buttonUpgrade.Text = "Upgrade";
            this.buttonUpgrade.Click += new System.EventHandler(this.buttonUpgrade_Click);
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.Location = new System.Drawing.Point(12, 155);
            this.textBoxMessage.MaxLength = 60;
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.Size = new System.Drawing.Size(400, 20);
            this.textBoxMessage.TabIndex = 31;
            // 
            // checkBoxHex
            // 
            this.checkBoxHex.AutoSize = true;
            this.checkBoxHex.Location = new System.Drawing.Point(420, 157);
            this.checkBoxHex.Name = "checkBoxHex";
            this.checkBoxHex.Size = new System.Drawing.Size(45, 17);
            this.checkBoxHex.TabIndex = 32;
            this.checkBoxHex.Text = "Hex";
            // 
            // buttonSend
            // 
            this.buttonSend.Location = new System.Drawing.Point(480, 153);
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.Size = new System.Drawing.Size(75, 23);
            this.buttonSend.TabIndex = 33;
            this.buttonSend.Text = "Send";
            this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
            // 
            // textBoxLog
            // 
            this.textBoxLog.Location = new System.Drawing.Point(12, 186);
            this.textBoxLog.Multiline = true;
            this.textBoxLog.Name = "textBoxLog";
            this.textBoxLog.ReadOnly = true;
            this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxLog.Size = new System.Drawing.Size(636, 362);
            this.textBoxLog.TabIndex = 34;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 10;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialog1_FileOk);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(660, 560);
            this.Controls.Add(this.textBoxLog);
            this.Controls.Add(this.buttonSend);
            this.Controls.Add(this.checkBoxHex);
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.buttonUpgrade);
            this.Controls.Add(this.buttonSendFile);
            this.Controls.Add(this.buttonWriteRf);
            this.Controls.Add(this.buttonReadRf);
            this.Controls.Add(this.numericUpDownTxPow);
            this.Controls.Add(this.numericUpDownChannel);
            this.Controls.Add(this.numericUpDownHopPeriod);
            this.Controls.Add(this.numericUpDownSpreadFactor);
            this.Controls.Add(this.numericUpDownCodeRate);
            this.Controls.Add(this.comboBoxBandWidth);
            this.Controls.Add(this.numericUpDownPreamble);
            this.Controls.Add(this.labelTxPow);
            this.Controls.Add(this.labelChannel);
            this.Controls.Add(this.labelHopPeriod);
            this.Controls.Add(this.labelSpreadFactor);
            this.Controls.Add(this.labelCodeRate);
            this.Controls.Add(this.labelBandWidth);
            this.Controls.Add(this.labelPreamble);
            this.Controls.Add(this.textBoxDestId);
            this.Controls.Add(this.labelDestId);
            this.Controls.Add(this.buttonGetId);
            this.Controls.Add(this.checkBoxPair);
            this.Controls.Add(this.checkBoxRssi);
            this.Controls.Add(this.buttonLed2);
            this.Controls.Add(this.buttonLed1);
            this.Controls.Add(this.buttonVersion);
            this.Controls.Add(this.checkBoxRemote);
            this.Controls.Add(this.checkBoxAt);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.comboBoxBaud);
            this.Controls.Add(this.comboBoxPort);
            this.Name = "Form1";
            this.Text = "UsbLora";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPreamble)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCodeRate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSpreadFactor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHopPeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownChannel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTxPow)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox comboBoxPort;
        private System.Windows.Forms.ComboBox comboBoxBaud;
        private System.Windows.Forms.Button buttonOpen;
        private System.Windows.Forms.CheckBox checkBoxAt;
        private System.Windows.Forms.CheckBox checkBoxRemote;
        private System.Windows.Forms.Button buttonVersion;
        private System.Windows.Forms.Button buttonLed1;
        private System.Windows.Forms.Button buttonLed2;
        private System.Windows.Forms.CheckBox checkBoxRssi;
        private System.Windows.Forms.CheckBox checkBoxPair;
        private System.Windows.Forms.Button buttonGetId;
        private System.Windows.Forms.Label labelDestId;
        private System.Windows.Forms.TextBox textBoxDestId;
        private System.Windows.Forms.Label labelPreamble;
        private System.Windows.Forms.Label labelBandWidth;
        private System.Windows.Forms.Label labelCodeRate;
        private System.Windows.Forms.Label labelSpreadFactor;
        private System.Windows.Forms.Label labelHopPeriod;
        private System.Windows.Forms.Label labelChannel;
        private System.Windows.Forms.Label labelTxPow;
        private System.Windows.Forms.NumericUpDown numericUpDownPreamble;
        private System.Windows.Forms.ComboBox comboBoxBandWidth;
        private System.Windows.Forms.NumericUpDown numericUpDownCodeRate;
        private System.Windows.Forms.NumericUpDown numericUpDownSpreadFactor;
        private System.Windows.Forms.NumericUpDown numericUpDownHopPeriod;
        private System.Windows.Forms.NumericUpDown numericUpDownChannel;
        private System.Windows.Forms.NumericUpDown numericUpDownTxPow;
        private System.Windows.Forms.Button buttonReadRf;
        private System.Windows.Forms.Button buttonWriteRf;
        private System.Windows.Forms.Button buttonSendFile;
        private System.Windows.Forms.Button buttonUpgrade;
        private System.Windows.Forms.TextBox textBoxMessage;
        private System.Windows.Forms.CheckBox checkBoxHex;
        private System.Windows.Forms.Button buttonSend;
        private System.Windows.Forms.TextBox textBoxLog;
        private System.IO.Ports.SerialPort serialPort1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
    }
}
