// Start: does the host program's part, then runs the GetModbusTCPChannels service and prints its XML.
// dotnet run --project example -- IOAI1=ETA IOAI2=RFR IOAI4=LFR IOAO1=CMD IOAO3=LFR signed=RFR,LFR
using DD.SysDev.Architecture;
using ParametersManager.Models;
using ParametersManager.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using Ps2ParametersManager;
using System;
using System.Collections.Generic;

namespace ATV71EtherNetServices.Example
{
    /// <summary>
    /// Host-side setup for the example: it turns command-line words into the device's "Ethernet"
    /// configuration, then wires the kernel, parameters manager and device brick around the
    /// service.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine(Program.Run(args));
        }

        //Arguments : NAME=CODE (IOAI1=ETA, IOAO1=CMD, ...) et signed=CODE,CODE
        public static string Run(string[] args)
        {
            Dictionary<string, string> assignments = new Dictionary<string, string>();
            string[] signedParameters = new string[0];
            foreach (string arg in args)
            {
                // Each argument must contain '=': without it pair has one element and pair[1]
                // throws IndexOutOfRangeException, and with two or more '=' the text after the
                // second one is dropped.
                string[] pair = arg.Split('=');
                // A repeated name or a second "signed" argument replaces the earlier value, so the
                // last one wins.
                if (pair[0] == "signed")
                {
                    signedParameters = pair[1].Split(',');
                }
                else
                {
                    assignments[pair[0]] = pair[1];
                }
            }

            Configuration ethernet = new Configuration();
            // Only IOAI1 to IOAI10 and IOAO1 to IOAO10 are read, so all 20 parameters always
            // exist, and an assignment under any other name, such as IOAI11, is ignored.
            for (int i = 1; i <= 10; i++)
            {
                foreach (string name in new string[] { "IOAI" + i, "IOAO" + i })
                {
                    string code;
                    if (!assignments.TryGetValue(name, out code))
                    {
                        code = " "; //Mot non affecté
                    }
                    ethernet.Add(name, new Parameter { { "Value", new StringAttribute(code) } });
                }
            }
            return Program.Execute(new Model { { "Ethernet", ethernet } }, signedParameters);
        }

        public static string Execute(Model deviceParameters, string[] signedParameters)
        {
            Kernel kernel = new Kernel("Domain1");
            // The signed codes decide what GetParameterSignedStatus answers, and the model is
            // stored under "DeviceParameters".
            Ps2ParametersManagerPort parametersManager = new Ps2ParametersManagerPort(signedParameters) { { "DeviceParameters", deviceParameters } };
            DeviceBrick atv71DeviceBrick = new DeviceBrick(kernel, parametersManager);
            // The brick is registered under ATV71DeviceBrickId formatted with the kernel's domain
            // id, "Domain1" here, and this happens before the service is built.
            kernel.ElementsProvider.Add(string.Format(ATV71GetModbusTCPChannelsOnEtherNet.ATV71DeviceBrickId, kernel.DomainId), atv71DeviceBrick);

            ATV71GetModbusTCPChannelsOnEtherNet service = new ATV71GetModbusTCPChannelsOnEtherNet(atv71DeviceBrick);
            object[] results = service.Execute();
            // Only the first result is used, and it is cast to string.
            return (string)results[0];
        }
    }
}
