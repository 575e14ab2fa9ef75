// Runs the meter parts through their public calls against the meter on the port given on the
// command line, e.g. mono MeterExample.exe COM3, and prints what each call gives.
using System;
using System.IO;
using System.Linq;
using ComputerHardware;
using Math_Algorithm;

namespace MeterExample
{
    class Program
    {
        static void Main(string[] args)
        {
            // Lists each serial port's DeviceID; off Windows these names come from the folder that
            // COM_PORTS names.
            Console.WriteLine("Serial ports: " + string.Join(", ", new SerialPortInfo().MulGetHardwareInfo(HardwareEnum.Win32_SerialPort, "DeviceID")));
            // The using block disposes the meter when the run ends, also when a call throws.
            using (Measure_Process.Measure_Process meter = new Measure_Process.Measure_Process())
            {
                // ScaleSetting.txt is looked up beside the executable; ErrorEventCode then holds 0
                // on success, 1000 for a missing file and 1001 for a bad header.
                meter.ScaleInit(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScaleSetting.txt"));
                Console.WriteLine("ScaleInit: " + meter.ErrorEventCode + ", scales: " + string.Join(", ", meter.SCALE.Select(s => s.Scale_Name).Where(n => n != "")));

                // args[0] is the port name, e.g. COM3.
                Console.WriteLine("RefrProtocol_Init: " + meter.RefrProtocol_Init(args[0], 0));
                Console.WriteLine("Scale table: " + string.Join(" ", meter.ScaleManager.bScale_Number_InMeter.Take(meter.ScaleManager.bScaleQuality)));
                Measure_Process.MEAS_SCALE_PARAMETER scale = meter.SCALE[meter.ScaleManager.bCurrent_Index - 1];
                Console.WriteLine("Scale " + meter.ScaleManager.bCurrent_PC_Scale_Number + " alarm limits: " + scale.Alarm_Low_Limit + " to " + scale.Alarm_High_Limit);

                // Operands are evaluated left to right, so Reading_Scale fills the current slot
                // before Reading prints it.
                Console.WriteLine("Reading_Scale: " + meter.Reading_Scale() + ", " + Reading(meter));
                Console.WriteLine("Switch_Scale: " + meter.Switch_Scale());
                Console.WriteLine("Reading_Scale: " + meter.Reading_Scale() + ", " + Reading(meter));
                // Before any Zero_Calibration, MeterStandIn reports the whole reading as
                // Check_Zero, so IsZeroOK comes out false.
                Console.WriteLine("Zero_Check: " + meter.Zero_Check() + ", check zero " + meter.Meter_Status_1.Check_Zero + ", zero OK " + meter.Meter_Status_1.IsZeroOK);

                // Three sample points over 0 to 100: the 128 points lie at x steps of 100/127.
                uPoint[] points = new UserDefinedScaleGenerator().Generate128Point(new[] { new uPoint { x = 0, y = 0 }, new uPoint { x = 50, y = 30 }, new uPoint { x = 100, y = 80 } }, 3, 0, 100);
                Console.WriteLine("128-point scale: " + string.Join(", ", new[] { 0, 32, 64, 127 }.Select(i => "(" + points[i].x.ToString("0.##") + ", " + points[i].y.ToString("0.##") + ")")));

                // Data_DownLoad sends the eight bytes of DataLoad for the address in FirstAddr;
                // MeterStandIn prints them as ED 0100 and the bytes.
                meter.Meter_DataLoading_1.FirstAddr = 0x0100;
                meter.Meter_DataLoading_1.DataLoad = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
                Console.WriteLine("Data_DownLoad: " + meter.Data_DownLoad());
            }
        }

        /// <summary>
        /// Formats what the last reading stored in the current scale's slot; it sends nothing to
        /// the meter.
        /// </summary>
        static string Reading(Measure_Process.Measure_Process meter)
        {
            Measure_Process.MEAS_SCALE_PARAMETER scale = meter.SCALE[meter.ScaleManager.bCurrent_Index - 1];
            return "scale " + meter.ScaleManager.bCurrent_PC_Scale_Number + ": " + scale.Scale_Reading + " " + scale.Scale_Unit + " at " + scale.Temperature_Reading + " " + scale.Temperature_Unit;
        }
    }
}
