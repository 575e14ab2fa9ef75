/*
 * Tests the reading of scale-setting files and GetTheScaleIndex without a meter. Block builds one
 * scale's bracketed sections between a number-BEGIN line and END. Load writes the parts to a
 * temporary file, runs ScaleInit on it and returns ErrorEventCode, and Loaded collects the fields
 * the tests compare.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace WindowsFormsApplication2.Tests
{
    public class ScaleTests
    {
        static string[] Block(string number, string name, string unit, int point, int low, int high, int lowOn, int highOn)
        {
            return new[]
            {
                number + "-BEGIN", "[NAME]", "NAME=" + name, "[UNIT]", "UNIT=" + unit, "[DECIMAL]", "DECIMAL=" + point,
                "[LOW_BOUNDARY]", "LOW_BOUNDARY=0", "[RANGE]", "RANGE=100", "[LOW_LIMIT]", "LOW_LIMIT=" + low,
                "[HIGH_LIMIT]", "HIGH_LIMIT=" + high, "[LOW_ALARM]", "LOW_ALARM=" + lowOn, "[HIGH_ALARM]", "HIGH_ALARM=" + highOn, "END"
            };
        }

        static int Load(Measure_Process.Measure_Process meter, params string[][] parts)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, parts.SelectMany(p => p));
            meter.ScaleInit(path);
            File.Delete(path);
            return meter.ErrorEventCode;
        }

        static object[] Loaded(Measure_Process.MEAS_SCALE_PARAMETER scale)
        {
            return new object[] { scale.Scale_Number_InMeter, scale.Scale_Name, scale.Scale_Unit, scale.DecimalPoint,
                scale.Alarm_Low_Limit, scale.Alarm_High_Limit, scale.Alarm_Low_On, scale.Alarm_High_On };
        }

        [Fact]
        public void ScaleInitLoadsEachBlockIntoItsSlot()
        {
            var meter = new Measure_Process.Measure_Process();
            // Blocks fill slots in file order, not by their number: block 4 lands in SCALE[0] and
            // block 1 in SCALE[1]; 1 and 0 in the alarm lines become true and false.
            Assert.Equal(0, Load(meter, new[] { "SCALE_SETTING:" }, Block("4", "Brix", "%", 1, 10, 50, 1, 0), Block("1", "Salt", "g", 2, 5, 20, 0, 1)));
            Assert.Equal(new object[] { "4", "Brix", "%", 1u, 10.0, 50.0, true, false }, Loaded(meter.SCALE[0]));
            Assert.Equal(new object[] { "1", "Salt", "g", 2u, 5.0, 20.0, false, true }, Loaded(meter.SCALE[1]));
        }

        [Fact]
        public void ScaleInitReportsMissingFileAndBadHeader()
        {
            var meter = new Measure_Process.Measure_Process();
            meter.ScaleInit(Path.Combine(Path.GetTempPath(), "no-such-scale-file.txt"));
            Assert.Equal(1000, meter.ErrorEventCode);
            // A first line other than SCALE_SETTING: gives 1001 and loads no block, so the slot's
            // name stays empty.
            Assert.Equal(1001, Load(meter, new[] { "SETTING" }, Block("4", "Brix", "%", 1, 10, 50, 1, 0)));
            Assert.Equal("", meter.SCALE[0].Scale_Name);
        }

        [Fact]
        public void GetTheScaleIndexSearchesTheTableOrMapsPcNumbers()
        {
            var meter = new Measure_Process.Measure_Process();
            // Only the first three table entries count, so 6, at position four, is not found and
            // gives 0xFF.
            meter.ScaleManager.bScaleQuality = 3;
            meter.ScaleManager.bScale_Number_InMeter = new byte[] { 7, 9, 4, 6, 0xFF, 0xFF, 0xFF };
            // Positions count from 1: 9 is second, so the result is 2.
            Assert.Equal(2, meter.GetTheScaleIndex(9, "ScaleNumberInMeter"));
            Assert.Equal(0xFF, meter.GetTheScaleIndex(6, "ScaleNumberInMeter"));
            // PCScaleNumberInMeter gives 4, 1, 2, 3, 5 the numbers 1 to 5, the order of
            // MeterStandIn's table rather than of the table set here.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, new[] { 4, 1, 2, 3, 5 }.Select(n => meter.GetTheScaleIndex((byte)n, "PCScaleNumberInMeter")));
            Assert.Equal(1, meter.GetTheScaleIndex(7, "PCScaleNumberInMeter"));
            Assert.Equal(0xFF, meter.GetTheScaleIndex(6, "PCScaleNumberInMeter"));
        }
    }
}
