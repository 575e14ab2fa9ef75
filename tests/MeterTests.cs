/*
 * Runs Measure_Process against MeterStandIn over a pseudo-terminal. xUnit builds a new instance
 * for each test, so each test gets its own random COM_PORTS folder, where the port classes look
 * for ports. Each test also gets its own MeterStandIn, started as COM3 with reading 1250,
 * temperature 25.00 and status bits 40, and is connected to it before the test body runs. Dispose
 * then disposes the meter, kills MeterStandIn and deletes the folder.
 */
using System;
using System.Diagnostics;
using Measure_Process;
using System.IO;
using System.Linq;
using Xunit;
using Status = Measure_Process.Measure_Process.RefrPro_SendRev_ErrStat;

namespace WindowsFormsApplication2.Tests
{
    public class MeterTests : IDisposable
    {
        readonly string ports = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly Process meterStandIn;
        readonly Measure_Process.Measure_Process meter = new Measure_Process.Measure_Process();

        public MeterTests()
        {
            Directory.CreateDirectory(ports);
            Environment.SetEnvironmentVariable("COM_PORTS", ports);
            meterStandIn = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MeterStandIn.exe") + " COM3 1250 25.00 40")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // MeterStandIn prints its first line only once the COM3 link exists, so the connect
            // below never looks for a missing port.
            meterStandIn.StandardOutput.ReadLine();
            Assert.Equal(Status.Normal, meter.RefrProtocol_Init("COM3", 0));
        }

        public void Dispose()
        {
            meter.Dispose();
            meterStandIn.Kill();
            meterStandIn.WaitForExit();
            Directory.Delete(ports, true);
        }

        /// <summary>
        /// The slot of the scale the meter is on; bCurrent_Index counts from 1.
        /// </summary>
        MEAS_SCALE_PARAMETER Current
        {
            get { return meter.SCALE[meter.ScaleManager.bCurrent_Index - 1]; }
        }

        [Fact]
        public void ConnectReadsTheScaleTableAndCurrentScale()
        {
            Assert.Equal(5, meter.ScaleManager.bScaleQuality);
            Assert.Equal(new byte[] { 4, 1, 2, 3, 5, 0xFF, 0xFF }, meter.ScaleManager.bScale_Number_InMeter.Take(7));
            Assert.Equal(new[] { true, true, true, true, true, false, false }, meter.SCALE.Select(s => s.IsThisScaleActive));
            Assert.Equal(4, meter.ScaleManager.bCurrent_PC_Scale_Number);
            // MeterStandIn's raw limits 500 and 3000 arrive as 5.0 and 30.0; only its high alarm
            // starts on.
            Assert.Equal(new object[] { 1u, 5.0, 30.0, false, true, false }, new object[] { Current.DecimalPoint, Current.Alarm_Low_Limit, Current.Alarm_High_Limit, Current.Alarm_Low_On, Current.Alarm_High_On, Current.ATC_On });

            // The port's Open throws for a name not beginning with COM, which RefrProtocol_Init
            // reports as UARTOPENFAILED.
            Assert.Equal(Status.UARTOPENFAILED, new Measure_Process.Measure_Process().RefrProtocol_Init("tty3", 0));
            // /dev/null opens but never answers, so connecting to COM5 gives NoRev.
            Process.Start("ln", "-s /dev/null " + Path.Combine(ports, "COM5")).WaitForExit();
            TimeSpan cpu = Process.GetCurrentProcess().TotalProcessorTime;
            Stopwatch wait = Stopwatch.StartNew();
            using (var silent = new Measure_Process.Measure_Process())
                Assert.Equal(Status.NoRev, silent.RefrProtocol_Init("COM5", 0));
            // CPU time below half the elapsed time shows the wait for a reply blocks or sleeps
            // rather than spinning.
            Assert.True((Process.GetCurrentProcess().TotalProcessorTime - cpu).TotalMilliseconds < wait.ElapsedMilliseconds / 2);
        }

        [Fact]
        public void SettingParaIsReadBack()
        {
            int index = meter.ScaleManager.bCurrent_Index - 1;
            meter.SCALE[index].Alarm_Low_Limit = 10.5;
            meter.SCALE[index].Alarm_High_Limit = 40.25;
            meter.SCALE[index].Alarm_Low_On = true;
            meter.SCALE[index].Alarm_High_On = false;
            meter.SCALE[index].ATC_On = true;
            Assert.Equal(Status.Normal, meter.Setting_Para());
            meter.SCALE[index] = new MEAS_SCALE_PARAMETER();
            Assert.Equal(Status.Normal, meter.Reading_Para());
            Assert.Equal(new object[] { 10.5, 40.25, true, false, true }, new object[] { Current.Alarm_Low_Limit, Current.Alarm_High_Limit, Current.Alarm_Low_On, Current.Alarm_High_On, Current.ATC_On });
        }

        [Fact]
        public void SwitchScaleMovesToTheNextNumberAndWraps()
        {
            Assert.Equal(Status.Normal, meter.Switch_Scale());
            // The scale number is checked only after Reading_Para asks the meter for its current
            // scale.
            meter.Reading_Para();
            Assert.Equal(2, meter.ScaleManager.bCurrent_PC_Scale_Number);

            Assert.Equal(Status.Normal, meter.Switch_Scale(5));
            meter.Reading_Scale();
            // From 5, the last entry of the table, the next switch wraps to number 1.
            Assert.Equal(Status.Normal, meter.Switch_Scale());
            meter.Reading_Para();
            Assert.Equal(1, meter.ScaleManager.bCurrent_PC_Scale_Number);

            Assert.Equal(Status.RevParaLimit, meter.Switch_Scale(6));
        }

        [Fact]
        public void ReadingScaleGivesReadingTemperatureAndAlarm()
        {
            Assert.Equal(Status.Normal, meter.Reading_Scale());
            Assert.Equal(12.5, Current.Scale_Reading);
            Assert.Equal(25.0, Current.Temperature_Reading);
            Assert.False(meter.Meter_Reading_1.IsMeasureOverBandAlarm);
            // Status bits 40 from the constructor show as IsTempratureUplover; the over-limit bit
            // stays clear while 12.5 lies within 5 to 30.
            Assert.Equal(new[] { false, true }, new[] { meter.Meter_Reading_1.IsMeasureOverCCDLimit, meter.Meter_Reading_1.IsTempratureUplover });

            // A high limit of 10, below the reading, written with Setting_Para makes MeterStandIn
            // set its over-limit bit.
            meter.SCALE[meter.ScaleManager.bCurrent_Index - 1].Alarm_High_Limit = 10;
            meter.Setting_Para();
            meter.Reading_Scale();
            Assert.True(meter.Meter_Reading_1.IsMeasureOverBandAlarm);
        }

        [Fact]
        public void ZeroCalibrationThenZeroCheck()
        {
            Assert.Equal(Status.Normal, meter.Zero_Check());
            Assert.Equal(1250, meter.Meter_Status_1.Check_Zero);
            // MeterStandIn's zero starts at 0, so the check reports the whole reading.
            Assert.False(meter.Meter_Status_1.IsZeroOK);

            Assert.Equal(Status.Normal, meter.Zero_Calibration());
            // Calibration takes the current reading and temperature as zero, so the next check
            // gives 0.
            Assert.Equal(1250, meter.Meter_Status_1.Cal_Zero);
            Assert.Equal(2500, meter.Meter_Status_1.Cal_Zero_Temp);
            Assert.Equal(Status.Normal, meter.Zero_Check());
            Assert.Equal(0, meter.Meter_Status_1.Check_Zero);
            Assert.True(meter.Meter_Status_1.IsZeroOK);
        }

        [Fact]
        public void DataDownLoadReachesTheMeter()
        {
            meter.Meter_DataLoading_1.FirstAddr = 0x0120;
            meter.Meter_DataLoading_1.DataLoad = new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF };
            Assert.Equal(Status.Normal, meter.Data_DownLoad());
            // MeterStandIn prints each ED write, so its next output line shows the address and
            // eight bytes it got.
            Assert.Equal("ED 0120: 01 23 45 67 89 AB CD EF", meterStandIn.StandardOutput.ReadLine());
        }
    }
}
