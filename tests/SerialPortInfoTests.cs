/*
 * Checks SerialPortInfo on the COM_PORTS folder: of the entries COM3, COM7 and ttyUSB0, only the
 * two COM names are listed, and an unknown property name gives null.
 */
using System;
using System.IO;
using System.Linq;
using ComputerHardware;
using Xunit;

namespace WindowsFormsApplication2.Tests
{
    public class SerialPortInfoTests
    {
        [Fact]
        public void SerialPortNamesComeFromTheComPortsFolder()
        {
            string ports = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(ports);
            foreach (string name in new[] { "COM3", "COM7", "ttyUSB0" })
                File.WriteAllText(Path.Combine(ports, name), "");
            Environment.SetEnvironmentVariable("COM_PORTS", ports);
            SerialPortInfo info = new SerialPortInfo();
            // Sorting makes the check independent of the folder's listing order.
            Assert.Equal(new[] { "COM3", "COM7" }, info.MulGetHardwareInfo(HardwareEnum.Win32_SerialPort, "DeviceID").OrderBy(n => n));
            Assert.Null(info.MulGetHardwareInfo(HardwareEnum.Win32_SerialPort, "NoSuchProperty"));
            Directory.Delete(ports, true);
        }
    }
}
