/*
 * Talks to a measuring meter over a serial port using a framed request and reply protocol, and
 * keeps the meter's scale settings, status flags and latest readings in public fields. Each public
 * command method sets the command kind and calls Comm_Mission. Comm_Mission builds a frame in
 * SendDataFill, writes it, then blocks while the DataReceived handler collects bytes and two 100
 * ms timers track the quiet time after the last byte and the overall wait. A reply that passes
 * RevDataCheck's header, end and checksum tests is parsed by RevDataAnsyle into SCALE,
 * Meter_Status_1, Meter_Reading_1 and ScaleManager, and the outcome is reported through
 * SerialData_ErrStat. RefrProtocol_Init must run first to set up and open the port; ScaleInit
 * separately fills SCALE from a text file without touching the meter.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Timers;





namespace Measure_Process
{  
    public class Measure_Process :IDisposable 
    {        
        /// <summary>
        /// Command kinds an exchange can carry; RefrCommandFill turns each one into the two letters
        /// that are sent. None is 99 so it sits apart from the run that starts with Measure at 0
        /// and counts up by one.
        /// </summary>
        private enum RefrProCommand
        {
            None = 99,
            Measure = 0,
            ReadPara,
            SetPara,
            ReadSacle,
            SetScale,
            CalZero,
            CalMid,
            CalHigh,
            MeasZero,
            Reset,
            DataDown,
            DataRead
        };
        /// <summary>
        /// Outcome of the last exchange or port action. The positive values come from frame checks
        /// and from the meter's own error replies; the negative values come from closing or opening
        /// the port.
        /// </summary>
        public enum RefrPro_SendRev_ErrStat
        {
            Normal = 0,
            SendFormatErr,
            NoRev,
            RevFormatErr,
            RevIllegalCode,
            RevParaLimit,
            RevFrameErr,
            RevConditiongErr,
            UARTOPENFAILED = -1,
            UARTCLOSEFAILED = -2,
            ScaleNumberExT = -3,
        }
        /// <summary>
        /// FirstByte followed by ADByte opens every frame in both directions; a received frame is
        /// only read from the first place this pair appears.
        /// </summary>
        private const byte FirstByte = 123;
        private const byte ADByte = 64;
        /// <summary>
        /// EndByte closes the payload and is followed by exactly one checksum byte.
        /// </summary>
        private const byte EndByte = 125;
        /// <summary>
        /// CR and LF end outgoing frames only and are left out of the checksum.
        /// </summary>
        private const byte CRByte = 13;
        private const byte LFByte = 10;

        public MEAS_SCALE_PARAMETER CurrentSCALE;        
        
        /// <summary>
        /// Holds the PC-side number of the current scale, its 1-based position in SCALE (0xFF when
        /// a lookup fails), and the meter's list of scale numbers with its count.
        /// </summary>
        public SCALE_MANAGER ScaleManager;
        /// <summary>
        /// Reset to Normal at the start of each exchange, then overwritten by the receive handler,
        /// the frame check or the reply parser; every public command method returns it.
        /// </summary>
        public RefrPro_SendRev_ErrStat SerialData_ErrStat;
        /// <summary>
        /// Read by RefrCommandFill while a frame is built, so each command method sets it just
        /// before calling Comm_Mission.
        /// </summary>
        private RefrProCommand Sent_Command;
        /// <summary>
        /// The two letters of the frame being built; SendDataFill picks the payload from them.
        /// </summary>
        private char Command;
        private char Sec_Command;

        /// <summary>
        /// Fills SCALE from a text file whose first line must contain "SCALE_SETTING:". Each block
        /// starts at a line containing "BEGIN", its values sit on every second line after that as
        /// name=value, and a line containing "END" moves on to the next SCALE slot. ErrorEventCode
        /// ends as 1000 if the file cannot be read, 1001 if the header is missing, and 0 otherwise.
        /// </summary>
        public void ScaleInit(string strFilePath)
        {
            int ScaleLineNumber = 0;
            int ScaleIndex = 0;
            // These starting arrays are replaced by the results of ReadAllLines and Split, so
            // their sizes set no limit.
            string[] strTxt = new string[1024];
            string[] strSplit = new string[16];


            ErrorEventCode = 0;
            try
            {
                strTxt = System.IO.File.ReadAllLines(strFilePath);
                ScaleLineNumber = strTxt.Count();
            }
            catch
            {
                ErrorEventCode = 1000;
                return;
            }
            // Only the first line is checked for the header; blocks can start on any later line.
            if (!strTxt[0].Contains("SCALE_SETTING:"))
            {
                ErrorEventCode = 1001;
                return;
            }
            for (int i = 0; i < ScaleLineNumber; i++)
            {                
                // Text before the first '-' on a BEGIN line becomes the scale number, so a line
                // "X-BEGIN" stores "X".
                if (strTxt[i].Contains("BEGIN"))
                {
                    strSplit = strTxt[i].Split(new char[] { '-' });
                    if ((strSplit[0] != "") && (strSplit[0] != null))
                        SCALE[ScaleIndex].Scale_Number_InMeter = strSplit[0];
                    // Offsets from the BEGIN line: +2 name, +4 unit, +6 decimal point, +12 low
                    // limit, +14 high limit, +16 low alarm switch, +18 high alarm switch. Lines +8
                    // and +10 are split but no value is stored from them.
                    strSplit = strTxt[i+2].Split(new char[] { '=' });
                    if ((strSplit[1] != "") && (strSplit[1] != null))
                        SCALE[ScaleIndex].Scale_Name = strSplit[1];
                    strSplit = strTxt[i + 4].Split(new char[] { '=' });
                    if ((strSplit[1] != "") && (strSplit[1] != null))
                        SCALE[ScaleIndex].Scale_Unit = strSplit[1];
                    strSplit = strTxt[i + 6].Split(new char[] { '=' });
                    if ((strSplit[1] != "") && (strSplit[1] != null))
                        SCALE[ScaleIndex].DecimalPoint = Convert.ToUInt32( strSplit[1]);
                    strSplit = strTxt[i + 8].Split(new char[] { '=' });

                    strSplit = strTxt[i + 10].Split(new char[] { '=' });

                    strSplit = strTxt[i + 12].Split(new char[] { '=' });
                    if ((strSplit[1] != "") && (strSplit[1] != null))
                        SCALE[ScaleIndex].Alarm_Low_Limit = Convert.ToDouble(strSplit[1]);
                    strSplit = strTxt[i + 14].Split(new char[] { '=' });
                    if ((strSplit[1] != "") && (strSplit[1] != null))
                        SCALE[ScaleIndex].Alarm_High_Limit = Convert.ToDouble(strSplit[1]);
                    strSplit = strTxt[i + 16].Split(new char[] { '=' });
                    // Any value other than the exact text "0" turns the alarm on, so "1" and "00"
                    // both count as on.
                    if ((strSplit[1] != "") && (strSplit[1] != null))       
                        SCALE[ScaleIndex].Alarm_Low_On = strSplit[1] == "0" ? false : true;
                    strSplit = strTxt[i + 18].Split(new char[] { '=' });
                    if ((strSplit[1] != "") && (strSplit[1] != null))       
                        SCALE[ScaleIndex].Alarm_High_On = strSplit[1] == "0" ? false : true;

                }
                // ScaleIndex advances only on END, so a block's values go to the slot counted by
                // the END lines seen before it.
                if (strTxt[i].Contains("END"))
                {
                    ScaleIndex++;
                }
                
            }
        }
        
        /// <summary>
        /// Seven scale slots; slot k holds the scale that GetTheScaleIndex reports as index k+1.
        /// </summary>
        public MEAS_SCALE_PARAMETER [] SCALE = new MEAS_SCALE_PARAMETER[7];        

        /// <summary>
        /// Set only by ScaleInit: 0 on success, 1000 when the file cannot be read, 1001 when the
        /// header line is missing.
        /// </summary>
        public int ErrorEventCode = 0;
        public uint CurrentScaleIndex = 0;
        public bool AutoRec_On = false;
        
        public METER_STATUS        Meter_Status_1 = new METER_STATUS();
        public METER_READING       Meter_Reading_1 = new METER_READING();
        public METER_DATALOADING   Meter_DataLoading_1 = new METER_DATALOADING();       
        /// <summary>
        /// Receives the raw limit counts and alarm switches from a parameter reply, before they are
        /// scaled into SCALE.
        /// </summary>
        public METER_PARAMETER_GROUP UpLoadMeterPara = new METER_PARAMETER_GROUP();
        public METER_PARAMETER_GROUP DownLoadMeterPara = new METER_PARAMETER_GROUP();        
        
        private bool disposed = false;        

        /// <summary>
        /// Configured and opened by RefrProtocol_Init; its DataReceived handler feeds RevData.
        /// </summary>
        public SerialPort SerialPort1 = new SerialPort();
        /// <summary>
        /// SendData holds one outgoing frame, at most 28 bytes for the frames SendDataFill builds.
        /// RevData collects reply bytes, and DataReceived stops appending once 50 bytes would be
        /// exceeded.
        /// </summary>
        private byte[] SendData = new byte[100];
        private byte[] RevData = new byte[100];
        /// <summary>
        /// Payload of the last reply that passed RevDataCheck, as text; RevDataAnsyle reads fields
        /// from it by position.
        /// </summary>
        private string RevString = "";

        /// <summary>
        /// Both timers tick every 100 ms, but only while an exchange is running. SerialRevTimer
        /// measures the silence after the last received chunk, and SendWaitTimer measures the
        /// overall wait.
        /// </summary>
        private System.Timers.Timer SerialRevTimer = new System.Timers.Timer();
        private System.Timers.Timer SendWaitTimer = new System.Timers.Timer();        
        /// <summary>
        /// 0 means no byte has arrived yet; DataReceived sets it to 1 and each SerialRevTimer tick
        /// adds one.
        /// </summary>
        private byte Readingtime = 0;
        private int RevLength = 0;
        /// <summary>
        /// Volatile because the timer and serial threads write these while Comm_Mission's wait loop
        /// on the calling thread reads them.
        /// </summary>
        private volatile bool RevComplete = false;
        private volatile int SendWaitTime = 0;                   

        /// <summary>
        /// Sets defaults only and does not open the port. The SCALE slots and ScaleManager fields
        /// are written in place, with no new instance created for them.
        /// </summary>
        public Measure_Process()
        {
            
            
            for (int i = 0; i < 7; i++)
            {
                SCALE[i].Scale_Name = "";
                SCALE[i].Scale_Number_InMeter = "";
                SCALE[i].Scale_Unit = "";
                SCALE[i].Temperature_Unit = "";
                SCALE[i].Scale_Reading = 0;
                SCALE[i].Temperature_Reading = 0;
                SCALE[i].Alarm_High_Limit = 0;
                SCALE[i].Alarm_Low_Limit = 0;
                SCALE[i].Alarm_High_On = false;
                SCALE[i].Alarm_Low_On = false;
                SCALE[i].ATC_On = true;
                // The first two slots are marked as not user-defined and the other five as
                // user-defined.
                if(i <2)
                    SCALE[i].IsScaleUserDefined = false;
                else
                    SCALE[i].IsScaleUserDefined = true;
                SCALE[i].Scale_Number_InMeter = "";                
            }

            Meter_Status_1.IsMeasureMultitime = false;
            Meter_Status_1.IsTempUnitIsC = true;
            Meter_Status_1.IsSoundAlarm = false;
            // With CurrentScaleNo 1 and ScaleQuality 2, Switch_Scale alternates between scales 1
            // and 2 until a scale reply reports the real count.
            Meter_Status_1.CurrentScaleNo = 1;
            Meter_Status_1.ScaleQuality = 2;
            // Seven entries, matching the seven scale numbers an "AN" reply carries.
            Meter_Status_1.ScaleIndex = new byte[7];
            Meter_Status_1.Cal_High = 0;
            Meter_Status_1.Cal_High_Temp = 0;
            Meter_Status_1.Cal_Mid = 0;
            Meter_Status_1.Cal_Mid_Temp = 0;
            Meter_Status_1.Cal_Zero = 0;
            Meter_Status_1.Cal_Zero_Temp = 0;
            Meter_Status_1.IsZeroOK = true;
            Meter_Status_1.Check_Zero= 0 ;
            Meter_Status_1.Check_Zero_Temp = 0 ;

            Meter_Reading_1.IsBatLow = false;
            Meter_Reading_1.IsCCDUplover = false;
            Meter_Reading_1.IsMeasureOverBandAlarm = false;
            Meter_Reading_1.IsMeasureOverCCDLimit = false;
            Meter_Reading_1.IsTempratureOverLimit = false;
            Meter_Reading_1.IsTempratureUplover = false;
            Meter_Reading_1.IsValueUplover = false;

            Meter_DataLoading_1.FirstAddr = 0;
            // Eight bytes because a DataDown frame always sends exactly eight; CheckPage becomes
            // the second letter of a DataRead frame.
            Meter_DataLoading_1.DataLoad = new byte[8];
            Meter_DataLoading_1.CheckPage = '0';

            
            
            ScaleManager.bCurrent_PC_Scale_Number = 0;
            ScaleManager.bCurrent_Scale_Number_InMeter = 0;
            // Sixteen slots, of which an "AN" reply fills the first seven.
            ScaleManager.bScale_Number_InMeter = new byte[16];
            ScaleManager.bScaleQuality = 0;
            // Position k holds the PC scale number whose SCALE index is k+1. For numbers 1 to 5
            // this is the same pairing that GetTheScaleIndex hard-codes.
            ScaleManager.bPC_Scale_Number = new byte[]{4,1,2,3,5,6,7};
            

            // No command is chosen until a public method sets one.
            Sent_Command = RefrProCommand.None;
            SerialData_ErrStat = RefrPro_SendRev_ErrStat.Normal;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The disposed flag turns any second call into a no-op. With disposing false, nothing is
        /// released and only the flag is set.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {            
            if (!this.disposed)
            {
                if (disposing)
                {
                    SendWaitTimer.Dispose();
                    SerialRevTimer.Dispose();
                    SerialPort1.Dispose();
                                        
                }
                disposed = true;
            }
        }
        #region -- 與量測機種相關 --

        /// <summary>
        /// Opens the named port and immediately reads the meter's scales and parameters, returning
        /// the status of that read. Pass uiConnectNum 0 on the first connection so the timers and
        /// port settings are configured. Later calls with a nonzero count only reopen the port,
        /// possibly under a new name.
        /// </summary>
        public RefrPro_SendRev_ErrStat RefrProtocol_Init(string strComNumer, uint uiConnectNum)
        {
            RefrPro_SendRev_ErrStat ErrStat = RefrPro_SendRev_ErrStat.Normal;
            
            // The port is closed first because SerialPort refuses a PortName change while it is
            // open.
            if (SerialPort1.IsOpen)
            {
                try
                {
                    SerialPort1.Close();
                }
                catch (System.ArgumentException)
                {
                    ErrStat = RefrPro_SendRev_ErrStat.UARTCLOSEFAILED;
                    return ErrStat;
                }
            }
            // With a nonzero uiConnectNum this block is skipped and the handlers already attached
            // stay in place. Running it again would attach each handler once more, so each tick or
            // chunk would be handled twice.
            if (uiConnectNum == 0)
            {
                SerialRevTimer.Elapsed += new ElapsedEventHandler(RevTimer_Event);
                SerialRevTimer.AutoReset = true;
                SerialRevTimer.Interval = 100;
                SerialRevTimer.Enabled = false;
                SendWaitTimer.Elapsed += new ElapsedEventHandler(SendWaitTimer_Event);
                SendWaitTimer.AutoReset = true;
                SendWaitTimer.Interval = 100;
                SendWaitTimer.Enabled = false;

                SerialPort1.ReadTimeout = 100;// 100毫秒的間隔沒有讀到資料就會丟出Timeout的例外
                SerialPort1.ReadBufferSize = 1000;
                // A threshold of 1 raises DataReceived as soon as any byte arrives, so a reply
                // usually comes in as several chunks that the handler appends.
                SerialPort1.ReceivedBytesThreshold = 1;
                SerialPort1.WriteTimeout = 50; // 50ms內沒有寫出資料就會丟出Timeout例外
                SerialPort1.WriteBufferSize = 1000;

                // 9600 baud, 8 data bits, no parity, two stop bits.
                SerialPort1.BaudRate = 9600;
                SerialPort1.DataBits = 8;
                SerialPort1.Parity = System.IO.Ports.Parity.None;
                SerialPort1.StopBits = System.IO.Ports.StopBits.Two;
                SerialPort1.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(SerialPort1_DataReceived);                
            }
            SerialPort1.PortName = strComNumer;
            try
            {
                SerialPort1.Open();
            }
            catch (System.ArgumentException)
            {
                ErrStat = RefrPro_SendRev_ErrStat.UARTOPENFAILED;
                return ErrStat;
            }
            // Runs two exchanges, scale list then parameters, and returns the status of the
            // second.
            ErrStat =  Reading_Para();
            
            return ErrStat;
        }

        /// <summary>
        /// Runs on a serial-port thread for each chunk of incoming bytes and appends the chunk to
        /// RevData at RevLength.
        /// </summary>
        private void SerialPort1_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int Length =0 ;
            byte[] ReadBuffer = new byte[100];            
            
            // Restarting the quiet-time count on every chunk makes completion depend on the time
            // since the last byte, not the first.
            Readingtime = 1;
            try
            {
                // Read returns whatever is buffered, up to 100 bytes. An exception here leaves
                // Length at 0, so the chunk adds nothing.
                Length = SerialPort1.Read(ReadBuffer, 0, 100);
            }
            catch
            {
            }
            // The total is capped at 50 bytes. A chunk that would pass the cap is dropped whole
            // and flagged, while the bytes already stored stay.
            if (RevLength + Length > 50)
            {
                SerialData_ErrStat = RefrPro_SendRev_ErrStat.RevFormatErr;
            }
            else
            {
                for (int i = 0; i < Length; i++)
                {
                    RevData[RevLength + i] = ReadBuffer[i];
                }
                RevLength = RevLength + Length;
            }
        }
        /// <summary>
        /// Once bytes have arrived, each 100 ms tick counts Readingtime up from 1. At the fifth
        /// tick it reaches 6 (&gt;5), which marks the reply complete, so roughly half a second of
        /// silence after the last chunk ends a reply.
        /// </summary>
        private void RevTimer_Event(object source, EventArgs e)
        {
            if (Readingtime > 0)
            {
                Readingtime++;
                if (Readingtime > 5)
                {
                    Readingtime = 0;
                    RevComplete = true;
                }
            }
        }
        /// <summary>
        /// Parses the text as hexadecimal into a 16-bit signed value and returns 0 when it is not
        /// valid hex. For example, "04D2" gives 1234, while "FFFF" gives -1 because Convert.ToInt16
        /// with base 16 reads it as two's complement.
        /// </summary>
        private static short ASCToValue(string data, int num)
        {
            short value = 0;
            try
            {
                value = Convert.ToInt16(data, 16);
            }
            catch
            {
                value = 0;
            }
            
            return value;
        }
        /// <summary>
        /// Writes the low num hex digits of value into data[0..num-1], most significant first, as
        /// uppercase ASCII. For example, 0x1F4 with num 4 gives "01F4", and 0x12345 with num 4
        /// gives "2345" because higher digits are dropped. When num is below 2, nothing is written.
        /// </summary>
        private static void ValueToASC(byte[] data, uint value, int num)
        {

            uint tempvalue = value;            
            if (num < 2)
            {
                return;
            }

            for (int i = 0; i < num; i++)
            {
                data[num - 1 - i] = Convert.ToByte(tempvalue & 0xF);
                if (data[num - 1 - i] < 0xA)
                {
                    // Digits 0 to 9 map to '0' to '9'; adding 7 more skips the ASCII gap so that
                    // 10 to 15 map to 'A' to 'F'.
                    data[num - 1 - i] = Convert.ToByte(data[num - 1 - i] + 0x30);
                }
                else
                {
                    data[num - 1 - i] = Convert.ToByte(data[num - 1 - i] + 0x30 + 7);
                }
                tempvalue = tempvalue >> 4;
            }
        }
        /// <summary>
        /// Checks the first RevLength bytes for a frame made of FirstByte, ADByte, a payload,
        /// EndByte and a checksum. On success, the payload is moved to the start of Data and copied
        /// into RevString, so positions in both match.
        /// </summary>
        private bool RevDataCheck(byte[] Data)
        {
            bool ValidData = false;
            int FirstPos, EndPos, i;
            byte CheckSum = 0;
            int Checksum = 0;
            int DataLength;

            DataLength = RevLength;
            if (DataLength < 3)
                return ValidData;

            //讓第一個byte在最開始時一定是FirstByte+ ADByte
            for (FirstPos = 0; FirstPos < (DataLength - 1); FirstPos++)
            {
                // The loop stops one byte early so Data[FirstPos + 1] stays inside the received
                // bytes.
                if ((Data[FirstPos] == FirstByte) &&
                   (Data[FirstPos + 1] == ADByte))
                {
                    ValidData = true;
                    break;
                }
            }
            if (ValidData == false)
            {
                return ValidData;
            }
            ValidData = false;
            // The search also stops one byte early, so a found EndByte always has a checksum byte
            // after it within the received data.
            for (EndPos = FirstPos; EndPos < (DataLength - 1); EndPos++)
            {
                if (Data[EndPos] == EndByte)
                {
                    ValidData = true;
                    break;
                }
            }
            // At least one payload byte is required between the header and EndByte.
            if ((ValidData == false) || ((FirstPos + 2) >= EndPos))
            {
                return false;
            }
            
            
            // The checksum sums (byte − 0x20) from FirstByte through EndByte, takes the result mod
            // 95 and adds 0x20. For example, FirstByte, ADByte, 'D', 'M', EndByte give
            // 91+32+36+45+93 = 297, 297 mod 95 = 12, and 12+0x20 = 44. This is the same rule
            // SendDataFill uses.
            for (i = FirstPos; i < EndPos + 1; i++)
            {
                Checksum += Data[i] - 0x20;                
            }
            Checksum = Checksum % 95;
            CheckSum = (byte)Checksum;
            CheckSum += 0x20;

            if(CheckSum != Data[EndPos+1])
            {
                ValidData = false;
            }
            else
            {
                RevString = "";
                for (i = 0; i < (EndPos - FirstPos - 2); i++)
                {
                    // The payload is copied down to index 0 in place, so after this call Data[2]
                    // and Data[12] in RevDataAnsyle are payload positions, not raw frame
                    // positions.
                    Data[i] = Data[i + FirstPos + 2];

                    // Bytes from 0x1B to 0x7F go into RevString as characters and all others
                    // become spaces, so every payload byte keeps its position in the string.
                    if ((Data[i] < 128) && (Data[i] > 0x1A))
                    {
                        RevString += (char)Data[i];
                    }
                    else
                    {
                        RevString += " ";
                    }
                }
                ValidData = true;
            }
            return ValidData;
        }
        /// <summary>
        /// Returns a 1-based SCALE index, or 0xFF when nothing matches. The "ScaleNumberInMeter"
        /// mode searches the meter's scale list up to bScaleQuality entries. The
        /// "PCScaleNumberInMeter" mode uses a fixed table: 4→1, 1→2, 2→3, 3→4 and 5→5.
        /// </summary>
        public byte GetTheScaleIndex(byte bInput, string GetMode)
        {
            byte ReplyIndex = 0xFF;
            if (GetMode.Contains("ScaleNumberInMeter"))
            {
                for (byte i = 0; i < ScaleManager.bScaleQuality; i++)
                {
                    if (ScaleManager.bScale_Number_InMeter[i] == bInput)
                    {
                        ReplyIndex = Convert.ToByte(i + 1);
                        break;
                    }
                }
            }
            // "PCScaleNumberInMeter" also contains "ScaleNumberInMeter", so a PC-mode call runs
            // the list search first. The switch then overwrites the result for inputs 1 to 5; for
            // any other input, the search result or 0xFF stands.
            if (GetMode.Contains("PCScaleNumberInMeter"))
            {
                switch (bInput)
                {
                    case 4:
                        ReplyIndex = 1;
                        break;
                    case 1:
                        ReplyIndex = 2;
                        break;
                    case 2:
                        ReplyIndex = 3;
                        break;
                    case 3:
                        ReplyIndex = 4;
                        break;
                    case 5:
                        ReplyIndex = 5;
                        break;
                    default:
                        break;
                }
            }
            return ReplyIndex;
        }
        /// <summary>
        /// Maps the meter's decimal-point code to the power of ten used to scale values: 0→1, 1→2,
        /// 2→2, 3 to 5 unchanged, and anything else →0. For example, code 1 gives 2, so raw counts
        /// are divided by 100.
        /// </summary>
        private uint GetDecimalPointForAlgorithm(uint uiRealDecimalPoint)
        {
            uint uiReadingChangeDecimalPoint = 0;
            switch (uiRealDecimalPoint)
            {
                case 1:
                    uiReadingChangeDecimalPoint = 2;
                    break;
                case 2:
                    uiReadingChangeDecimalPoint = 2;
                    break;
                case 3:
                    uiReadingChangeDecimalPoint = 3;
                    break;
                case 4:
                    uiReadingChangeDecimalPoint = 4;
                    break;
                case 5:
                    uiReadingChangeDecimalPoint = 5;
                    break;
                case 0:
                    uiReadingChangeDecimalPoint = 1;
                    break;
                default:
                    uiReadingChangeDecimalPoint = 0;
                    break;
            }
            return uiReadingChangeDecimalPoint;
        }
        /// <summary>
        /// Parses a checked reply from RevString and the shifted Data, dispatching on the first
        /// letter and then the second. It stores the results in SCALE, Meter_Status_1,
        /// Meter_Reading_1 and ScaleManager, or sets SerialData_ErrStat for rejections and replies
        /// it does not know.
        /// </summary>
        private void RevDataAnsyle(byte[] Data)
        {
            int i = 0;
            byte Temp = 0;
            string strTemp = "";
            double dTemp = 0;
            double dDecimal = 0;
         
            string sCommand = "";
            string sSecCommand = "";
            
            //不然等一下會有錯誤
            if (RevString.Length == 0)
            {
                SerialData_ErrStat = RefrPro_SendRev_ErrStat.RevFormatErr ; 
                return;
            }
                
            // The first character is the command letter and the second is the sub-letter. A
            // one-character reply leaves sSecCommand empty, so only the default branches can
            // match.
            sCommand = RevString.Substring(0, 1);
            if (RevString.Length > 1)
            {
                sSecCommand = RevString.Substring(1, 1);
            }

            switch (sCommand)
            {
                case "A":       //回復命令
                    switch (sSecCommand)
                    {
                        case "S":   //回復量測設定
                            {
                                // "AS" layout: characters 3–4 hold the PC scale number in hex, 5–8
                                // the low limit, 9–12 the high limit and 13 the decimal-point
                                // code. Data[2] carries the flag bits.
                                strTemp = RevString.Substring(3, 2);
                                ScaleManager.bCurrent_PC_Scale_Number = Convert.ToByte(ASCToValue(strTemp, 2));
                                ScaleManager.bCurrent_Index = GetTheScaleIndex(ScaleManager.bCurrent_PC_Scale_Number, "PCScaleNumberInMeter" );
                                // When the scale number cannot be mapped, parsing stops before any
                                // SCALE slot is touched.
                                if (ScaleManager.bCurrent_Index == 0xFF)
                                { SerialData_ErrStat = RefrPro_SendRev_ErrStat.RevParaLimit; return; }

                                //小數點位置
                                strTemp = RevString.Substring(13, 1);
                                SCALE[ScaleManager.bCurrent_Index - 1].DecimalPoint = Convert.ToUInt32(ASCToValue(strTemp, 1));
                                SCALE[ScaleManager.bCurrent_Index - 1].DecimalPoint_ForAlgorithm = GetDecimalPointForAlgorithm(SCALE[ScaleManager.bCurrent_Index - 1].DecimalPoint);

                                // For example, a low limit "01F4" is 500; with decimal code 1 the
                                // power becomes 2, so Alarm_Low_Limit becomes 5.00. The raw 500
                                // stays in UpLoadMeterPara.
                                dDecimal = Math.Pow(10, SCALE[ScaleManager.bCurrent_Index - 1].DecimalPoint_ForAlgorithm);

                                strTemp = RevString.Substring(5, 4);
                                dTemp = ASCToValue(strTemp, 4);
                                UpLoadMeterPara.LowLimit_Alarm_Value = dTemp;
                                SCALE[ScaleManager.bCurrent_Index - 1].Alarm_Low_Limit = UpLoadMeterPara.LowLimit_Alarm_Value / dDecimal;

                                strTemp = RevString.Substring(9, 4);
                                dTemp = ASCToValue(strTemp, 4);
                                UpLoadMeterPara.HighLimit_Alarm_Value = dTemp;
                                SCALE[ScaleManager.bCurrent_Index - 1].Alarm_High_Limit = UpLoadMeterPara.HighLimit_Alarm_Value / dDecimal;

                                // Bit layout: 0x01 multiple measurement, 0x02 Celsius, 0x04 ATC
                                // for the current scale, 0x08 sound alarm, 0x10 zero OK, 0x20 high
                                // alarm on, 0x40 low alarm on.
                                Temp = Data[2];
                                if ((Temp & 0x1) != 0)
                                    Meter_Status_1.IsMeasureMultitime = true;
                                else
                                    Meter_Status_1.IsMeasureMultitime = false;
                                // The temperature unit is set on all seven slots, not only on the
                                // current scale.
                                if ((Temp & 0x02) != 0)
                                {
                                    Meter_Status_1.IsTempUnitIsC = true;
                                    for (i = 0; i < 7; i++)
                                    {
                                        SCALE[i].Temperature_Unit = "℃";
                                    }
                                }
                                else
                                {
                                    Meter_Status_1.IsTempUnitIsC = false;
                                    for (i = 0; i < 7; i++)
                                    {
                                        SCALE[i].Temperature_Unit = "℉";
                                    }
                                }
                                if ((Temp & 0x04) != 0)
                                    SCALE[ScaleManager.bCurrent_Index - 1].ATC_On = true;
                                else
                                    SCALE[ScaleManager.bCurrent_Index - 1].ATC_On = false;
                                if ((Temp & 0x08) != 0)
                                    Meter_Status_1.IsSoundAlarm = true;
                                else
                                    Meter_Status_1.IsSoundAlarm = false;
                                // Here a set 0x10 bit means zero is OK; the "CZ" reply uses the
                                // opposite sense for its bit.
                                if ((Temp & 0x10) != 0)
                                    Meter_Status_1.IsZeroOK = true;
                                else
                                    Meter_Status_1.IsZeroOK = false;
                                if ((Temp & 0x20) != 0)
                                    SCALE[ScaleManager.bCurrent_Index - 1].Alarm_High_On = true;
                                else
                                    SCALE[ScaleManager.bCurrent_Index - 1].Alarm_High_On = false;
                                UpLoadMeterPara.HighLimit_Alarm_on_off = SCALE[ScaleManager.bCurrent_Index - 1].Alarm_High_On;
                                if ((Temp & 0x040) != 0)
                                    SCALE[ScaleManager.bCurrent_Index - 1].Alarm_Low_On = true;
                                else
                                    SCALE[ScaleManager.bCurrent_Index - 1].Alarm_Low_On = false;
                                UpLoadMeterPara.LowLimit_Alarm_on_off = SCALE[ScaleManager.bCurrent_Index - 1].Alarm_Low_On;

                            }
                            break;
                        case "N":   //回復使用的量程策略
                            {
                                // The scale count is sent as one ASCII digit at Data[2]; any count
                                // above 7 is replaced by 5.
                                Meter_Status_1.ScaleQuality = Convert.ToByte((Data[2] - 0x30));
                                if (Meter_Status_1.ScaleQuality > 7)
                                {
                                    Meter_Status_1.ScaleQuality = 5;
                                }
                                ScaleManager.bScaleQuality = Meter_Status_1.ScaleQuality;
                                for (i = 0; i < 7; i++)
                                {
                                    // Seven two-digit hex scale numbers follow at characters 3–16
                                    // and are copied into three places, so all three stay in step.
                                    strTemp = RevString.Substring(3 + i * 2, 2);
                                    Meter_Status_1.ScaleIndex[i] = Convert.ToByte(ASCToValue(strTemp, 2));
                                    ScaleManager.bScale_Number_InMeter[i] = Meter_Status_1.ScaleIndex[i];
                                    SCALE[i].bScale_Number_InMeter = Meter_Status_1.ScaleIndex[i];
                                    // A scale number of 0xFF marks an empty slot.
                                    if (SCALE[i].bScale_Number_InMeter == 0xFF)
                                    {
                                        SCALE[i].IsThisScaleActive = false;
                                    }
                                    else
                                    {
                                        SCALE[i].IsThisScaleActive = true;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                // Setting replies are accepted without storing anything and leave the status at
                // Normal.
                case "B":       //設定命令
                    switch (sSecCommand)
                    {
                        case "S":
                            break;
                        case "N":
                            break;
                        default:
                            break;
                    }
                    break;
                case "C":       //量測命令
                    switch (sSecCommand)
                    {
                        case "L":   //調零復歸
                            // "CL", "CM" and "CH" all carry a 4-digit hex value at 2–5 and a
                            // 4-digit temperature at 6–9, stored as raw counts without scaling.
                            strTemp = RevString.Substring(2, 4);
                            Meter_Status_1.Cal_Zero = ASCToValue(strTemp, 4);
                            strTemp = RevString.Substring(6, 4);
                            Meter_Status_1.Cal_Zero_Temp = ASCToValue(strTemp, 4);
                            break;
                        case "M":   //中點校正
                            strTemp = RevString.Substring(2, 4);
                            Meter_Status_1.Cal_Mid = ASCToValue(strTemp, 4);
                            strTemp = RevString.Substring(6, 4);
                            Meter_Status_1.Cal_Mid_Temp = ASCToValue(strTemp, 4);
                            break;
                        case "H":   //右端點校正
                            strTemp = RevString.Substring(2, 4);
                            Meter_Status_1.Cal_High = ASCToValue(strTemp, 4);
                            strTemp = RevString.Substring(6, 4);
                            Meter_Status_1.Cal_High_Temp = ASCToValue(strTemp, 4);
                            break;
                        case "R":
                            break;
                        case "Z":
                            // "CZ" layout: scale number at 2–3, zero check value at 4–7, its
                            // temperature at 8–11, and flags at Data[12].
                            strTemp = RevString.Substring(2, 2);
                            Meter_Status_1.CurrentScaleNo = Convert.ToByte(ASCToValue(strTemp, 2));
                            ScaleManager.bCurrent_PC_Scale_Number = Meter_Status_1.CurrentScaleNo;
                            ScaleManager.bCurrent_Index = GetTheScaleIndex(ScaleManager.bCurrent_PC_Scale_Number, "PCScaleNumberInMeter");
                            if (ScaleManager.bCurrent_Index == 0xFF)
                            { SerialData_ErrStat = RefrPro_SendRev_ErrStat.RevParaLimit; return; }
                            strTemp = RevString.Substring(4, 4);
                            Meter_Status_1.Check_Zero = ASCToValue(strTemp, 4);
                            strTemp = RevString.Substring(8, 4);
                            Meter_Status_1.Check_Zero_Temp = ASCToValue(strTemp, 4);

                            Temp = Data[12];
                            if ((Temp & 0x1) != 0)
                                Meter_Reading_1.IsBatLow = true;
                            else
                                Meter_Reading_1.IsBatLow = false;

                            // A clear 0x02 bit means zero is OK, the reverse of bit 0x10 in the
                            // "AS" flags.
                            if ((Temp & 0x2) == 0)
                                Meter_Status_1.IsZeroOK = true;
                            else
                                Meter_Status_1.IsZeroOK = false;
                            break;
                        default:
                            break;
                    }
                    break;
                case "D":       //量測命令
                    switch (sSecCommand)
                    {
                        case "M":   //讀取Reading
                            // "DM" layout: scale number at 2–3, reading at 4–7, temperature at
                            // 8–11, flags at Data[12] and decimal-point code at 13.
                            strTemp = RevString.Substring(2, 2);
                            Meter_Status_1.CurrentScaleNo = Convert.ToByte(ASCToValue(strTemp, 2));
                            ScaleManager.bCurrent_PC_Scale_Number = Meter_Status_1.CurrentScaleNo;
                            ScaleManager.bCurrent_Index = GetTheScaleIndex(ScaleManager.bCurrent_PC_Scale_Number, "PCScaleNumberInMeter");
                            if (ScaleManager.bCurrent_Index == 0xFF)
                            { SerialData_ErrStat = RefrPro_SendRev_ErrStat.RevParaLimit; return; }
                            strTemp = RevString.Substring(13, 1);
                            SCALE[ScaleManager.bCurrent_Index - 1].DecimalPoint = Convert.ToUInt32(ASCToValue(strTemp, 1));
                            SCALE[ScaleManager.bCurrent_Index - 1].DecimalPoint_ForAlgorithm= GetDecimalPointForAlgorithm(SCALE[ScaleManager.bCurrent_Index - 1].DecimalPoint);

                            dDecimal = Math.Pow(10, SCALE[ScaleManager.bCurrent_Index - 1].DecimalPoint_ForAlgorithm);

                            // For example, reading "04D2" is 1234; with decimal code 2 it becomes
                            // 12.34. A raw value above 7FFF comes back negative through
                            // ASCToValue.
                            strTemp = RevString.Substring(4, 4);
                            dTemp = ASCToValue(strTemp, 4);
                            dTemp /= dDecimal;
                            SCALE[ScaleManager.bCurrent_Index - 1].Scale_Reading = dTemp;

                            strTemp = RevString.Substring(8, 4);
                            dTemp = ASCToValue(strTemp, 4);
                            // Temperature is always divided by 100, whatever the decimal code, so
                            // "0992" (2450) gives 24.50.
                            dTemp /= 100;
                            SCALE[ScaleManager.bCurrent_Index - 1].Temperature_Reading = dTemp;

                            // Flag bits 0x01 to 0x40 map, in order, to battery low, band alarm,
                            // value overflow, CCD limit, CCD overflow, temperature limit and
                            // temperature overflow.
                            Temp = Data[12];
                            if ((Temp & 0x1) != 0)
                                Meter_Reading_1.IsBatLow = true;
                            else
                                Meter_Reading_1.IsBatLow = false;
                            if ((Temp & 0x02) != 0)
                                Meter_Reading_1.IsMeasureOverBandAlarm = true;
                            else
                                Meter_Reading_1.IsMeasureOverBandAlarm = false;
                            if ((Temp & 0x04) != 0)
                                Meter_Reading_1.IsValueUplover = true;
                            else
                                Meter_Reading_1.IsValueUplover = false;
                            if ((Temp & 0x08) != 0)
                                Meter_Reading_1.IsMeasureOverCCDLimit = true;
                            else
                                Meter_Reading_1.IsMeasureOverCCDLimit = false;
                            if ((Temp & 0x10) != 0)
                                Meter_Reading_1.IsCCDUplover = true;
                            else
                                Meter_Reading_1.IsCCDUplover = false;
                            if ((Temp & 0x20) != 0)
                                Meter_Reading_1.IsTempratureOverLimit = true;
                            else
                                Meter_Reading_1.IsTempratureOverLimit = false;
                            if ((Temp & 0x40) != 0)
                                Meter_Reading_1.IsTempratureUplover = true;
                            else
                                Meter_Reading_1.IsTempratureUplover = false;
                            break;
                        default:
                            break;
                    }
                    break;
                
                // Data store and read replies are accepted without storing anything.
                case "E":       //存入數據指令
                    break;
                case "F":       //讀出數據指令
                    break;            
                // Lower-case letters are the meter's rejections, each mapped to its own status.
                case "a":       //(系統回復命令)丟棄傳送帳指令碼
                    SerialData_ErrStat = RefrPro_SendRev_ErrStat.RevIllegalCode;
                    break;
                case "b":       //(系統回復命令)值超範圍 
                    SerialData_ErrStat = RefrPro_SendRev_ErrStat.RevParaLimit;
                    break;
                case "c":       //(系統回復命令)傳送幅式出錯
                    SerialData_ErrStat = RefrPro_SendRev_ErrStat.RevFrameErr;
                    break;
                case "e":       //(系統回復命令)雖然接受,但條件不合
                    SerialData_ErrStat = RefrPro_SendRev_ErrStat.RevConditiongErr;
                    break;
                default:
                    SerialData_ErrStat = RefrPro_SendRev_ErrStat.RevFormatErr;
                    break;
            }
        }
        /// <summary>
        /// Sets Command and Sec_Command from Sent_Command. For None, no case matches and the
        /// letters from the previous frame stay.
        /// </summary>
        private void RefrCommandFill()
        {
            switch (Sent_Command) 
            {
                case RefrProCommand.Measure:
                    Command = 'D';
                    Sec_Command = 'M';
                    break;
                case RefrProCommand.ReadPara:
                    Command = 'A';
                    Sec_Command = 'S';
                    break;
                case RefrProCommand.SetPara:
                    Command = 'B';
                    Sec_Command = 'S';
                    break;
                case RefrProCommand.ReadSacle:
                    Command = 'A';
                    Sec_Command = 'N';
                    break;
                case RefrProCommand.SetScale:
                    Command = 'B';
                    Sec_Command = 'N';
                    break;
                case RefrProCommand.CalZero:
                    Command = 'C';
                    Sec_Command = 'L';
                    break;
                case RefrProCommand.CalMid:    
                    Command = 'C';
                    Sec_Command = 'M';
                    break;
                case RefrProCommand.CalHigh:   
                    Command = 'C';
                    Sec_Command = 'H';
                    break;
                case RefrProCommand.MeasZero:  
                    Command = 'C';
                    Sec_Command = 'Z';
                    break;
                case RefrProCommand.Reset:     
                    Command = 'C';
                    Sec_Command = 'R';
                    break;
                case RefrProCommand.DataDown:  
                    Command = 'E';
                    Sec_Command = 'D';
                    break;
                case RefrProCommand.DataRead:
                    Command = 'F';
                    // For a data read, the second letter is the page stored in
                    // Meter_DataLoading_1.CheckPage rather than a fixed letter.
                    Sec_Command = Meter_DataLoading_1.CheckPage ;
                    break;
                default: break;
            }
            
        }
        /// <summary>
        /// Builds the outgoing frame in Data and returns its length: FirstByte, ADByte, two command
        /// letters, a payload for some commands, EndByte, checksum, CR, LF. A Measure frame is 8
        /// bytes, with checksum 44 as traced in RevDataCheck.
        /// </summary>
        private int SendDataFill(byte[] Data)
        {
            int Temp = 0;
            double dTemp = 0;
            int DataLength = 0;
            byte Temp1 = 0;
            int Check = 0;
            byte[] valueasc = new byte[10];
            Data[0] = FirstByte;
            Data[1] = ADByte;
            DataLength += 2;
            RefrCommandFill();
            Data[DataLength] = Convert.ToByte( Command);
            Data[DataLength + 1] = Convert.ToByte(Sec_Command);
            DataLength += 2;

            // Only setting ("B") and data-store ("E") frames carry a payload; every other command
            // sends just its two letters.
            switch (Command)
            {
                case 'B':
                    switch (Sec_Command)
                    {
                        case 'S':   //設定量測設定
                            // This uses the same bit layout as the "AS" reply, except that 0x10 is
                            // never sent and 0x80 is always set.
                            if (Meter_Status_1.IsMeasureMultitime) Temp1 |= 0x01;
                            if (Meter_Status_1.IsTempUnitIsC) Temp1 |= 0x02;
                            // bCurrent_Index must already hold 1 to 7 from an earlier parsed
                            // reply, because the current SCALE slot is read as bCurrent_Index − 1.
                            if (SCALE[ScaleManager.bCurrent_Index - 1].ATC_On) Temp1 |= 0x04;
                            if (Meter_Status_1.IsSoundAlarm) Temp1 |= 0x08;
                            if (SCALE[ScaleManager.bCurrent_Index - 1].Alarm_High_On) Temp1 |= 0x20;
                            if (SCALE[ScaleManager.bCurrent_Index - 1].Alarm_Low_On) Temp1 |= 0x40;
                            Temp1 |= 0x80;
                            Data[DataLength] = Temp1; DataLength++;
                           
                            // The limit is scaled back up to raw counts; for example, 5.00 with
                            // power 2 becomes 500 and is sent as "01F4".
                            dTemp= Math.Pow(10, SCALE[ScaleManager.bCurrent_Index - 1].DecimalPoint_ForAlgorithm);                            
                            dTemp= dTemp* SCALE[ScaleManager.bCurrent_Index - 1].Alarm_Low_Limit;
                            // Convert.ToInt32 rounds to the nearest integer, with ties going to
                            // even. A negative limit makes Convert.ToUInt32 throw
                            // OverflowException, and values above FFFF lose their high digits in
                            // ValueToASC.
                            Temp = Convert.ToInt32(dTemp);
                            ValueToASC(valueasc, Convert.ToUInt32(Temp), 4);
                            Data[DataLength] = valueasc[0];
                            Data[DataLength + 1] = valueasc[1];
                            Data[DataLength + 2] = valueasc[2];
                            Data[DataLength + 3] = valueasc[3];
                            DataLength += 4;

                            
                            dTemp = Math.Pow(10, SCALE[ScaleManager.bCurrent_Index - 1].DecimalPoint_ForAlgorithm);
                            dTemp = dTemp * SCALE[ScaleManager.bCurrent_Index - 1].Alarm_High_Limit;
                            Temp = Convert.ToInt32(dTemp);
                            ValueToASC(valueasc, Convert.ToUInt32(Temp), 4);
                            Data[DataLength] = valueasc[0];
                            Data[DataLength + 1] = valueasc[1];
                            Data[DataLength + 2] = valueasc[2];
                            Data[DataLength + 3] = valueasc[3];
                            DataLength += 4;
                            break;

                        case 'N':   //設定目前量程
                            // Sends the PC scale number as two hex digits; Switch_Scale sets it
                            // just before.
                            ValueToASC(valueasc, ScaleManager.bCurrent_PC_Scale_Number, 2);
                            Data[DataLength] = valueasc[0];
                            Data[DataLength + 1] = valueasc[1];
                            DataLength += 2;
                            break;
                        default:
                            // An unknown setting sub-letter returns 0, so Comm_Mission writes no
                            // bytes and then waits out the timeout.
                            return 0;
                    }
                    break;
                case 'E':
                    // Data-store payload: the 4-digit hex start address followed by eight bytes as
                    // 2-digit hex each, 20 characters in all, for a 28-byte frame.
                    ValueToASC(valueasc, Meter_DataLoading_1.FirstAddr, 4);
                    Data[DataLength] = valueasc[0];
                    Data[DataLength + 1] = valueasc[1];
                    Data[DataLength + 2] = valueasc[2];
                    Data[DataLength + 3] = valueasc[3];
                    DataLength += 4;
                    
                    for (int i = 0; i < 8; i++)
                    {
                        ValueToASC(valueasc, Meter_DataLoading_1.DataLoad[i], 2);
                        Data[DataLength] = valueasc[0];
                        Data[DataLength + 1] = valueasc[1];
                        DataLength += 2;
                    }
                    break;
                default:
                    break;
            }
            Data[DataLength] = EndByte;
            DataLength++;

            // The checksum covers every byte from FirstByte through EndByte; CR and LF are added
            // after it.
            for (int i = 0; i < DataLength; i++)
            {
                Check += Data[i] - 0x20;
            }
            Check %= 95;
            Temp1 = (byte)Check;
            Temp1 += 0x20;

            Data[DataLength] = Temp1;
            DataLength++;
            Data[DataLength] = CRByte;
            Data[DataLength + 1] = LFByte;
            DataLength += 2;

            return DataLength;
        }
       /// <summary>
       /// Once Comm_Mission has set SendWaitTime to 1, each 100 ms tick adds one, which gives the
       /// wait loop its timeout.
       /// </summary>
       void SendWaitTimer_Event(object source, EventArgs e)
        {
           
            if (SendWaitTime > 0)
            {
                SendWaitTime++;
                
            }
        }

        #endregion
        /// <summary>
        /// Runs one blocking exchange for the command in Sent_Command: it clears the receive state,
        /// sends the frame, waits for a quiet reply or the timeout, then checks and parses the
        /// reply. Exchanges share one set of buffers and counters, so calls must not overlap.
        /// </summary>
        private void Comm_Mission()
        {
	        int Length = 0;

	        // Clearing all receive state before sending keeps bytes or counters from a previous
	        // exchange out of this one.
	        for (int i = 0; i < 100; i++)
	        {
		        RevData[i] = 0;
	        }
	        SendWaitTime = 0;
	        RevLength = 0;
	        Readingtime = 0;
	        RevComplete = false;

	        SerialData_ErrStat = RefrPro_SendRev_ErrStat.Normal;
	        // The timers run before the write, but SendWaitTime is still 0, so their ticks do not
	        // count toward the timeout until the write has returned.
	        SerialRevTimer.Enabled = true;
	        SendWaitTimer.Enabled = true;
	        Length = SendDataFill(SendData);	        
            // If the write does not finish within the 50 ms WriteTimeout, SerialPort throws and
            // the exception leaves this method.
            SerialPort1.Write(SendData, 0, Length);
            // The timeout count starts only here, after the frame is fully handed to the port.
            SendWaitTime=1;            
            // Waits on the calling thread until the quiet-time check marks the reply complete or
            // about 1.9 s pass (19 ticks, from 1 to 20). The timer events run on pool threads
            // meanwhile.
            while (RevComplete == false && SendWaitTime < 20)
	        {
                System.Threading.Thread.Sleep(1);
	        }            
	        // Stopping the timers keeps ticks between exchanges from changing the counters.
	        SerialRevTimer.Enabled = false;
	        SendWaitTimer.Enabled = false;
	        // On timeout the status is NoRev, even if some bytes arrived.
	        if(SendWaitTime>=20)
	        {
		        SerialData_ErrStat=RefrPro_SendRev_ErrStat.NoRev;
	        }
	        else
	        {
		        if(RevComplete)
		        {
			        // A reply is parsed only after the header, end and checksum checks pass;
			        // otherwise the status becomes RevFormatErr.
			        if(RevDataCheck(RevData))
			        {
				        RevDataAnsyle(RevData);
			        }
			        else
			        {
				        SerialData_ErrStat=RefrPro_SendRev_ErrStat.RevFormatErr;                        
			        }
		        }
		        else
		        {
			        if(RevData.Length==0)
			        {	
				        SerialData_ErrStat=RefrPro_SendRev_ErrStat.NoRev;			        
			        }
			        else
			        {
				        SerialData_ErrStat=RefrPro_SendRev_ErrStat.RevFormatErr;
			        }
		        }				
		        RevLength = 0;
	        }
	    }

        /// <summary>
        /// Reads the scale list ("AN") before the parameters ("AS"), so the list that
        /// GetTheScaleIndex searches is filled first. Only the status of the second exchange is
        /// returned, because the first one's status is overwritten.
        /// </summary>
        public RefrPro_SendRev_ErrStat Reading_Para()
        {
            Sent_Command = RefrProCommand.ReadSacle;
            Comm_Mission();
            Sent_Command = RefrProCommand.ReadPara;
            Comm_Mission();
            return SerialData_ErrStat;
            
        }
        /// <summary>
        /// Sends the in-memory settings and limits of the current scale to the meter;
        /// ScaleManager.bCurrent_Index must already be set.
        /// </summary>
        public RefrPro_SendRev_ErrStat Setting_Para()
        {
            Sent_Command = RefrProCommand.SetPara;
            Comm_Mission();

            return SerialData_ErrStat;
            
        }
        /// <summary>
        /// Moves to the next scale number, wrapping to 1 after ScaleQuality; 0xFF and 0xFE also
        /// restart at 1. For example, with ScaleQuality 2 and current scale 2, next is 3, which is
        /// above 2, so scale 1 is sent.
        /// </summary>
        public RefrPro_SendRev_ErrStat Switch_Scale()
        {
           byte NextIndex = Meter_Status_1.CurrentScaleNo;
           if (NextIndex == 0xFF || (NextIndex +1)== 0xFF)
               NextIndex = 1;
           else
           {
               NextIndex++;
               if (NextIndex > Meter_Status_1.ScaleQuality) NextIndex = 1;
           }
            Meter_Status_1.CurrentScaleNo = NextIndex;
            ScaleManager.bCurrent_PC_Scale_Number = NextIndex;
            Sent_Command = RefrProCommand.SetScale ;
            Comm_Mission();
            return SerialData_ErrStat;
        }
        /// <summary>
        /// Sends the given PC scale number as is; CurrentScaleNo is left unchanged until a later
        /// reply reports the scale.
        /// </summary>
        public RefrPro_SendRev_ErrStat Switch_Scale(byte ScaleNumber)
        {
            Sent_Command = RefrProCommand.SetScale;
            ScaleManager.bCurrent_PC_Scale_Number = ScaleNumber ;            
            Comm_Mission();
            return SerialData_ErrStat;
        }
        /// <summary>
        /// Requests a reading; the "DM" reply updates the current scale's reading and temperature,
        /// along with the reading flags.
        /// </summary>
        public RefrPro_SendRev_ErrStat Reading_Scale()
        {
            Sent_Command = RefrProCommand.Measure;
            Comm_Mission();
            return SerialData_ErrStat;
        }
        /// <summary>
        /// Sends a zero calibration command; its reply stores Cal_Zero and Cal_Zero_Temp as raw
        /// counts.
        /// </summary>
        public RefrPro_SendRev_ErrStat Zero_Calibration()
        {
            Sent_Command = RefrProCommand.CalZero;
            Comm_Mission();
            return SerialData_ErrStat;
        }
        /// <summary>
        /// Sends a zero check; the reply updates the current scale, Check_Zero, the battery flag
        /// and IsZeroOK.
        /// </summary>
        public RefrPro_SendRev_ErrStat Zero_Check()
        {
            Sent_Command = RefrProCommand.MeasZero;
            Comm_Mission();
            return SerialData_ErrStat;
        }
        /// <summary>
        /// Sends FirstAddr and the eight DataLoad bytes to the meter; the reply is accepted without
        /// storing anything.
        /// </summary>
        public RefrPro_SendRev_ErrStat Data_DownLoad()
        {
            Sent_Command = RefrProCommand.DataDown ;
            Comm_Mission();
            return SerialData_ErrStat;
        }  
    }
}
