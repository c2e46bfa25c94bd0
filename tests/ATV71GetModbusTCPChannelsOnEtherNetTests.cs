/*
 * Runs the service through Program.Run and Program.Execute, as the host does, and compares its XML
 * with strings built by Channel. The expected text carries the rules under test: input and output
 * words are numbered separately, address 0 is a Reserved channel, a gap before an assigned word
 * becomes NotAssigned_n, trailing unassigned words give nothing, and a signed code gets Int rather
 * than UInt.
 */
using ATV71EtherNetServices.Example;
using ParametersManager.Models;
using Xunit;

namespace ATV71EtherNetServices.Tests
{
    //Le service est joint comme par le programme hôte (example/Program.cs)
    public class ATV71GetModbusTCPChannelsOnEtherNetTests
    {
        [Fact]
        public void ReturnsInputAndOutputChannelsWithHolesAndSignedParameters()
        {
            string xml = Program.Run(new string[] { "IOAI1=ETA", "IOAI2=RFR", "IOAI4=LFR", "IOAO1=CMD", "IOAO3=LFR", "signed=RFR,LFR" });

            Assert.Equal("<ModbusTCPChannels>"
                + Channel("input", 0, "Reserved", "UInt") + Channel("input", 1, "ETA", "UInt") + Channel("input", 2, "RFR", "Int")
                + Channel("input", 3, "NotAssigned_3", "UInt") + Channel("input", 4, "LFR", "Int")
                + Channel("output", 0, "Reserved", "UInt") + Channel("output", 1, "CMD", "UInt")
                + Channel("output", 2, "NotAssigned_2", "UInt") + Channel("output", 3, "LFR", "Int")
                + "</ModbusTCPChannels>", xml);
        }

        [Fact]
        public void UnassignedWordsGiveNoChannelUnlessAWordFollows()
        {
            Assert.Equal("<ModbusTCPChannels />", Program.Run(new string[0]));
            // A model with no "Ethernet" configuration gives an empty string, not even the empty
            // element of the line above.
            Assert.Equal(string.Empty, Program.Execute(new Model(), new string[0]));

            // Example: only IOAO2 is set, yet the input side still gets its Reserved channel, and
            // output word 1 becomes NotAssigned_1 because word 2 follows it.
            string xml = Program.Run(new string[] { "IOAO2=CMD" });

            Assert.Equal("<ModbusTCPChannels>"
                + Channel("input", 0, "Reserved", "UInt")
                + Channel("output", 0, "Reserved", "UInt") + Channel("output", 1, "NotAssigned_1", "UInt") + Channel("output", 2, "CMD", "UInt")
                + "</ModbusTCPChannels>", xml);
        }

        /// <summary>
        /// Example: Channel("input", 2, "RFR", "Int") gives id "input_2", address "2" and
        /// iecDataType "INT", and the other attributes are fixed.
        /// </summary>
        private static string Channel(string signalType, int address, string tag, string dataType)
        {
            return string.Format("<Channel id=\"{0}_{1}\" tag=\"{2}\" signalType=\"{0}\" quantity=\"1\" address=\"{1}\" modbusDataTypes=\"holdingRegister\" dataType=\"{3}\" iecDataType=\"{4}\" protectedByChannelAssignment=\"1\" />",
                signalType, address, tag, dataType, dataType.ToUpper());
        }
    }
}
