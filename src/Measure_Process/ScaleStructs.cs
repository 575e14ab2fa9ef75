/*
 * Defines two data-only structs. One describes a single scale: its names, units, readings, decimal
 * places and alarms, plus its number in the meter, its LCD position and its PC number. The other
 * lists a meter's scales and tracks the current and next scale. Copying either struct duplicates
 * its value fields but shares its byte arrays.
 */
using System;
using Math_Algorithm;
using Measure_Process;

namespace Measure_Process
{
    #region ------------------------Function-Description_Sheet-----------------
    public struct MEAS_SCALE_PARAMETER
    {
        public string Scale_Name;
        public string Scale_Unit;
        public string Temperature_Unit;
        public double Scale_Reading;
        public double Temperature_Reading;
        public bool ATC_On;
        public uint DecimalPoint;//9999,999 = 3
        private double LowBoundery;
        private double Range;
        public double Alarm_High_Limit;
        public double Alarm_Low_Limit;
        public bool Alarm_High_On;
        public bool Alarm_Low_On;
        public bool IsScaleUserDefined;

        /// <summary>
        /// The in-meter scale number is held both as this string and as the byte below; the struct
        /// itself does not keep the two in step.
        /// </summary>
        public string Scale_Number_InMeter;

        public byte bScale_Number_InMeter;
        public byte bLCD_DisplayPosition;
        public byte bPC_Scale_Number;
        public bool IsThisScaleActive;
        public uint DecimalPoint_ForAlgorithm;
    };

    public struct SCALE_MANAGER
    {
        public byte bScaleQuality;                  // Scale Quality

        /// <summary>
        /// Both arrays are null in a default SCALE_MANAGER and must be allocated before indexing.
        /// </summary>
        public byte[] bScale_Number_InMeter;        // Scale Number in Meter

        public byte[] bPC_Scale_Number;             // PC Scale Number

        public byte bCurrent_PC_Scale_Number;

        public byte bCurrent_Scale_Number_InMeter;

        public byte bCurrent_Index;                 // Scale Index

        public byte bNext_PC_Scale_Number;

        public byte bNext_Scale_Number_InMeter;

        public byte bNext_Index;
    };
    #endregion
}

namespace WindowsFormsApplication2
{
    public partial class Form1 : System.Windows.Forms.Form
    {
		#region ------------------------Function-----------------

        #endregion
    }
}
