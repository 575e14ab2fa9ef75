/*
 * Declares data-only structs for a meter: reading alarm flags, status with scale selection and
 * calibration values, a parameter group of bounds and alarm limits, and a block of loaded data
 * with a start address. Because they are structs, assignment copies every field, but the array
 * fields ScaleIndex and DataLoad copy only the reference, so copies share one array. Those arrays
 * are null in a default instance.
 */
using System;
using ComputerHardware;
using Math_Algorithm;
using Measure_Process;
using System.Windows.Forms;
using System.Data.OleDb;
using Excel = Microsoft.Office.Interop.Excel;


namespace Measure_Process
{
    public struct METER_READING
    {
        public bool IsBatLow;
        public bool IsMeasureOverBandAlarm;
        public bool IsValueUplover;
        public bool IsMeasureOverCCDLimit;
        public bool IsCCDUplover;
        public bool IsTempratureOverLimit;
        public bool IsTempratureUplover;
    }

    /// <summary>
    /// Calibration stores zero, mid and high points, each paired with its own temperature value,
    /// plus a separate zero-check pair.
    /// </summary>
    public struct METER_STATUS
    {
        public bool IsMeasureMultitime;
        public bool IsTempUnitIsC;
        public bool IsSoundAlarm;
        public byte CurrentScaleNo;
        public byte ScaleQuality;
        public byte[] ScaleIndex;
        public int Cal_Zero;
        public int Cal_Zero_Temp;
        public int Cal_Mid;
        public int Cal_Mid_Temp;
        public int Cal_High;
        public int Cal_High_Temp;
        public bool IsZeroOK;
        public int Check_Zero;
        public int Check_Zero_Temp;
    }
    /// <summary>
    /// Each alarm limit is a double with its own on/off switch.
    /// </summary>
    public struct METER_PARAMETER_GROUP
    {
        public double RI_Lower_Bound;
        public double RI_Range;
        public double HighLimit_Alarm_Value;
        public double LowLimit_Alarm_Value;
        public bool HighLimit_Alarm_on_off;
        public bool LowLimit_Alarm_on_off;

      
    }
    public struct METER_DATALOADING
    {
        public UInt32 FirstAddr;
        public byte[] DataLoad;    //read metered parameters
        public char CheckPage;
    }
}

namespace WindowsFormsApplication2
{
    public partial class Form1 : System.Windows.Forms.Form
    {
		#region ------------------------Function-----------------
		#endregion
    }
}
