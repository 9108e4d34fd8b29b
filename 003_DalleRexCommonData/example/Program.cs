// Example of DalleRex.CommonData: a logger configuration and a logged data series, saved as XML, loaded back,
// and the readings printed in other units.
using System;
using System.Xml;
using DalleRex.CommonData;

class Program
{
    static void Main()
    {
        LoggerConfig config = new LoggerConfig("Reservoir");
        config.SerialNumber = "A100";
        // The config makes a round trip: GetXMLData returns a string, which is parsed into an
        // XmlDocument for LoadXMLData to read into a fresh object.
        LoggerConfig loadedConfig = new LoggerConfig();
        XmlDocument configXml = new XmlDocument();
        configXml.LoadXml(config.GetXMLData());
        loadedConfig.LoadXMLData(configXml);
        Console.WriteLine("Logger {0} at {1}", loadedConfig.SerialNumber, loadedConfig.SiteName);

        LoggingFunction flow = new LoggingFunction("Flow", "Reservoir", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Average,
                                                   DataUnitsEnum.LitresPerSecond, TimeSpan.FromMinutes(15));
        flow.AddLoggedDataBlock(new DateTime(2024, 3, 1, 9, 0, 0), new double[] { 1.5, 2.25, 3.0 }, DataUnitsEnum.LitresPerSecond);
        LoggingFunction loaded = new LoggingFunction();
        // Unlike the config, LoggingFunction's LoadXMLData takes GetXMLData's result directly.
        loaded.LoadXMLData(flow.GetXMLData());

        Console.WriteLine("{0} of {1} every {2}:", loaded.Name, loaded.SiteName, new ReadingInterval(loaded.DataInterval));
        double reading;
        DateTime time;
        // The do-while prints the first reading before asking for the next, and ends when
        // GetNextReading returns false.
        if (loaded.GetFirstReading(out reading, out time, DataUnitsEnum.CubicMetresPerHour))
        {
            do
            {
                Console.WriteLine("  {0:HH:mm}  {1,8:F3} {2}", time, reading, DataUnitsType.GetDescription(DataUnitsEnum.CubicMetresPerHour));
            }
            while (loaded.GetNextReading(out reading, out time));
        }
    }
}
