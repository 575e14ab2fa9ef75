using ComputerHardware;
using Math_Algorithm;
using Measure_Process;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace WindowsFormsApplication2
{
    public partial class Form1 : System.Windows.Forms.Form
    {

		#region ------------------------Function-----------------

        #endregion
    }
}
