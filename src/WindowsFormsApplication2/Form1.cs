/*
 * DB_TCustomerScale, nested in Form1, is a flat record of one customer scale. It holds the name,
 * number, limits and alarms, dimension text, decimal and display settings, status, ATC switches
 * and two double arrays, all starting empty or zero.
 */
using System;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;


namespace WindowsFormsApplication2
{
    public partial class Form1 : Form
    {        
        
        public class DB_TCustomerScale
        {
            //Parameter
            public string strSCALE_NAME = "";      
            public UInt32 SCALE_NUMBER = 0;
            public double HLIMIT_nD = 0;
            public double LLIMIT_nD = 0;
            public double HLIMIT_ALARM = 0;
            public double LLIMIT_ALARM = 0;
            public double HLIMIT = 0;
            public double LLIMIT = 0;
            public string DEMENSION = "";
            public UInt32 DECIAML = 0;
            public UInt32 DISPPOSITION = 0;
            public UInt32 LCD0_DISPINFO = 0;
            public UInt32 LCD1_DISPINFO = 0;
            public UInt32 SCALE_STATUS = 0;

            //ATC PARAMETER
            public UInt32 UNIT = 0;
            public UInt32 SWITCH_LLA = 0;
            public UInt32 SWITCH_HLA = 0;
            public UInt32 SWITCH_ATC = 0;
            public UInt32 MEASURE_UNIT_EQS_TEMPUNIT = 0;
            public UInt32 ATC_RANGE = 0;
            public UInt32 MULTI_NUMBER = 0;

            /// <summary>
            /// Both arrays take their length from Scale_Data.uiData_Number, so each holds 128
            /// doubles, one fewer than Scale_Data.iData; changing that constant resizes them.
            /// </summary>
            public double[] dData_nD = new double[CustomerScale_Tab.Scale_Data.uiData_Number];
            public double[] dData = new double[CustomerScale_Tab.Scale_Data.uiData_Number];

        }
    }
}
