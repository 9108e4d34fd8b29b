// Example of DalleRex.CommonLib: a phone number in local and international form, a value kept in the settings file,
// and a file name escaped and restored.
using System;
using DalleRex.CommonLib;
using Valmebex.Utilities;

class Program
{
    static void Main(string[] args)
    {
        string local = args.Length > 0 ? args[0] : "07700900123";
        PhoneNumber number = new PhoneNumber();
        number.SelectedDialingCode = PhoneNumber.DialingCodesList.GetDialingCode("United_Kingdom");
        number.SetNumber(local);
        Console.WriteLine("{0}: local {1}, international {2}", number.SelectedDialingCode, number.LocalNumber, number.InternationalNumber);

        ConfigFile settings = new ConfigFile();
        settings.SetInteger("Example", "Runs", settings.GetInteger("Example", "Runs", 0) + 1);
        Console.WriteLine("Run {0}, settings in {1}", settings.GetInteger("Example", "Runs", 0), settings.FileName);

        string escaped = StringUtilities.Escape("Site: North/East 100%");
        Console.WriteLine("{0} -> {1}", escaped, StringUtilities.Unescape(escaped));
    }
}
