/*
 * Holds buffers and section layouts for a user-defined scale. SCALE_DEFINE groups raw parameter,
 * scale and ATC byte blocks. CustomerScale_Tab, nested in Form1, owns an 8192-byte transfer buffer
 * with a table of step lengths and two counters. It also nests three classes for the PARAMETER:,
 * SCALE: and ATC: sections.
 */
using System;
using Math_Algorithm;
using Measure_Process;

namespace WindowsFormsApplication2
{
    public struct SCALE_DEFINE
    {
        public byte[] bParameters;
        public byte[] bScaleData;
        public byte[] bATCData;
    }

    public partial class Form1 : System.Windows.Forms.Form
    {
        #region ------------------------Function- and struct-Scale-----------------
        public class CustomerScale_Tab
        {
          
            public byte[] bTransToMeter = new byte[8192];
            /// <summary>
            /// Up to 1024 step lengths can be recorded; uiTTM_Length and uiTTM_PointToCurrent both
            /// start at zero.
            /// </summary>
            public UInt32[] uiTTM_StepLength = new UInt32[1024];
            public UInt32 uiTTM_Length = 0;
            public UInt32 uiTTM_PointToCurrent = 0;
            public void LoadFileToScale()
            {
                
            }           
            
            public void LoadDataToBuffer()
            {
            }

            

            #region Scale_Description_Instance
            public class Scale_Parameter
            {
                public const string strPara_Head = "PARAMETER:";
                //parameter
                public string strScale_Name = "UnDefined UserScale";
                public byte bScale_Number = 0;
                public byte bLCD0_Define = 0;
                public byte bLCD1_Define = 0;
                public byte bDcimal_Point = 0;
                public byte bMultiple = 0;
                public Int32 iRange = 0;
                public Int32 iLow_Boundary = 0;
                public Int32 iLow_LimitAlarm = 0;
                public Int32 iHigh_LimitAlarm = 0;
                public byte bScale_Status = 0;
            }
            public class Scale_Data
            {

                public const string strPara_Head = "SCALE:";
                public const UInt32 uiAddr_offset_start = 0;
                public const UInt32 uiAddr_offset_step = 2;
                public const UInt32 uiData_Number = 128;//16*8
                /// <summary>
                /// iData holds 129 entries, one more than uiData_Number, so indices 0 through 128
                /// are valid.
                /// </summary>
                public Int32[] iData = new Int32[129];
       
            }
            public class Scale_ATC_Data
            {

                public const string strPara_Head = "ATC:";
                public const UInt32 uiAddr_offset_start = 0;
                public const UInt32 uiAddr_offset_step = 2;
                public const UInt32 uiData_Number = 128;
                /// <summary>
                /// Sized like Scale_Data.iData: 129 entries against a declared count of 128.
                /// </summary>
                public Int32[] iData = new Int32[129];
            }
        }
        #endregion
        #endregion

    }
}
