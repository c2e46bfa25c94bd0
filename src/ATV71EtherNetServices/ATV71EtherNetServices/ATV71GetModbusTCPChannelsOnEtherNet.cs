/*
 * Builds an XML description of a drive's Modbus TCP process-data channels from its Ethernet
 * configuration and returns it as the service's single string result. DoExecute reads the ten IOAI
 * input and ten IOAO output assignment parameters. When at least one is assigned, it writes a
 * reserved channel at address 0 for each direction, then one channel per address up to the last
 * assigned slot, filling gaps with not-assigned placeholders. UpdateChannelAttributes writes each
 * Channel element and picks a signed or unsigned type using the parameters manager, which
 * DoExecute looks up from the kernel and keeps once found.
 */
using ArchitectureLayer.Errors;
using ArchitectureLayer.Services;
using ATV71EtherNetServices.Properties;
using DD.SysDev.Architecture;
using DD.SysDev.Errors;
using Ps2ParametersManager;
using ParametersManager.Models;
using ParametersManager.Modules;
using ParametersManager.Parameters;
using ParametersManager.Plugins;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Keys;
using ParametersManager.Valorizations.Typing;
using System;
using System.Text;
using System.Xml;

namespace ATV71EtherNetServices
{
    public class ATV71GetModbusTCPChannelsOnEtherNet : SynchronousService
    {
        private const string SERVICE_ID = "GetModbusTCPChannels";
        /// <summary>
        /// Composite-format id of the drive's device brick; the {0} placeholder is filled with the
        /// kernel's DomainId when the brick is looked up.
        /// </summary>
        public const string ATV71DeviceBrickId = "{0}#DEV#Drive#DeviceModule.DD.Device";
        private const string input = "input";
        private const string output = "output";
        /// <summary>
        /// Id prefixes joined with the address, so slot 3 of the inputs gives the channel id
        /// "input_3".
        /// </summary>
        private const string input_id = "input_";     //particule d'id pour le channel d'entrées
        private const string output_id = "output_";   //particule d'id pour le channel de sorties

        /// <summary>
        /// Owner of this service, cast in the constructor; its parameters manager supplies the
        /// Ethernet configuration read on each call.
        /// </summary>
        private IDeviceBrick deviceBrick;
        private DeviceBrick atv71DeviceBrick;

        /// <summary>
        /// Used only to ask whether a mapped parameter is signed; it stays null if the brick's
        /// manager is not a Ps2ParametersManagerPort, and the lookup is then repeated on the next
        /// call.
        /// </summary>
        Ps2ParametersManagerPort m_ParametersManager;
        
        public ATV71GetModbusTCPChannelsOnEtherNet(IServiceOwner serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
            // The cast throws InvalidCastException when the owner does not implement IDeviceBrick,
            // so only a device brick can own this service.
            deviceBrick = (IDeviceBrick)serviceOwner;
        }
        
        /// <summary>
        /// Returns a one-element array holding the XML text, or an empty string when the device has
        /// no Ethernet configuration.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] results = new object[1];
            results[0] = string.Empty;
            StringBuilder stringBuilder = new StringBuilder();
            
            // Read on every call, so the channel list reflects the current Ethernet settings
            // rather than a cached copy.
            IConfiguration deviceConfiguration = deviceBrick.ParametersManager.GetModel("DeviceParameters").GetConfiguration("Ethernet");

            if (m_ParametersManager == null)
            {
                if (atv71DeviceBrick == null && this.kernel != null)
                {
                    atv71DeviceBrick = this.kernel.ElementsProvider.GetElement<DeviceBrick>(string.Format(ATV71DeviceBrickId, this.kernel.DomainId));
                }
                m_ParametersManager = atv71DeviceBrick.ParametersManager as Ps2ParametersManagerPort;
            }

            if (deviceConfiguration != null)
            {
                // Index iopdx-1 holds the parameter name assigned to IOAI/IOAO slot iopdx;
                // unassigned slots stay null.
                string[] iOAInputs = new string[10];
                string[] iOAOutputs = new string[10];

                bool isPDIAssigned = false;
                bool isPDOAssigned = false;

                #region PDI / PDO

                //Affection des "Process Data"

                for (int iopdx = 1; iopdx <= 10; iopdx++)
                {
                    //iopdx indice de 1 à 10
                    IAttribute iOAI = deviceConfiguration.GetParameter("IOAI" + iopdx).GetAttribute("Value");
                    if (iOAI != null)
                    {
                        string stringiOAI = iOAI.AsString();
                        // A single space marks an unassigned slot; an empty string still sets the
                        // assigned flag here but is skipped by the mapping loops below.
                        if (stringiOAI != null && stringiOAI != " ")
                        {
                            iOAInputs[iopdx - 1] = stringiOAI;
                            isPDIAssigned = true; //Au moins 1 PDI est affecté
                        }
                    }
                    IAttribute iOAO = deviceConfiguration.GetParameter("IOAO" + iopdx).GetAttribute("Value");
                    if (iOAO != null)
                    {
                        string stringiOAO = iOAO.AsString();
                        if (stringiOAO != null && stringiOAO != " ")
                        {
                            iOAOutputs[iopdx - 1] = stringiOAO;
                            isPDOAssigned = true; //Au moins 1 PDO est affecté
                        }
                    }
                }
                #endregion

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.UTF8;
                settings.ConformanceLevel = ConformanceLevel.Auto;
                settings.OmitXmlDeclaration = true;
                settings.CloseOutput = false;

                // CloseOutput is false so closing the writer leaves the StringBuilder usable for
                // ToString; with OmitXmlDeclaration, WriteStartDocument emits no declaration.
                XmlWriter xmlWriter = XmlWriter.Create(stringBuilder, settings);
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("ModbusTCPChannels");

                // Both sections are written as soon as either direction has an assignment, so a
                // device with only inputs still gets the reserved output channel at address 0.
                if (isPDOAssigned || isPDIAssigned)//Si au moins un PDI ou PDO est affecté on gère le "mapping" de ces variables
                {
                    string currentTag = "";
                    ushort currentAddress = 0;
                    ushort firstEmptyAddress = 0;
                    bool isParameterSigned = false;

                    #region Input
                    // Address 0 is always a reserved channel, written before the slot loop; its
                    // code makes UpdateChannelAttributes choose UInt whatever isParameterSigned
                    // holds.
                    this.UpdateChannelAttributes(input, 0, xmlWriter, Resource.CHANNEL_RESERVED, input_id + 0, isParameterSigned);
                    //Gestion des input
                    for (ushort i = 1; i <= iOAInputs.Length; i++)
                    {
                        // firstEmptyAddress is 0 while no gap is open, otherwise the first unused
                        // slot since the last assigned one. Example: inputs at slots 1 and 4 write
                        // address 1, set firstEmptyAddress to 2 at slot 2, keep it at slot 3, then
                        // at slot 4 write placeholders for 2 and 3 before address 4. Empty slots
                        // after the last assigned one open a gap that is never closed, so no
                        // channel is written for them.
                        if (iOAInputs[i - 1] != " " && iOAInputs[i - 1] != null && iOAInputs[i-1] != string.Empty)
                        {							
                            // Gap placeholders pass the previous isParameterSigned, which is
                            // ignored because their tag starts with CHANNEL_NOT_ASSIGNED.
                            while (firstEmptyAddress > 0 && firstEmptyAddress < i)
                            {
                                //Trou dans le mapping
                                currentTag = Resource.CHANNEL_NOT_ASSIGNED + "_" + firstEmptyAddress;
                                currentAddress = firstEmptyAddress;
                                this.UpdateChannelAttributes(input, currentAddress, xmlWriter, currentTag, input_id + firstEmptyAddress, isParameterSigned);
                                firstEmptyAddress++;
                            }

                            //Mot valide
                            currentTag = iOAInputs[i - 1];

                            // Without a parameters manager isParameterSigned keeps its earlier
                            // value, which stays false since nothing else sets it.
                            if (m_ParametersManager != null)
                            {
                                isParameterSigned = m_ParametersManager.GetParameterSignedStatus(currentTag);
                            }
                            currentAddress = i;
                            this.UpdateChannelAttributes(input, currentAddress, xmlWriter, currentTag, input_id + i, isParameterSigned);
                            // Closes the gap so the next empty slot starts a new one.
                            firstEmptyAddress = 0;
                        }
                        else if (firstEmptyAddress == 0)
                        {
                            firstEmptyAddress = i; //on initialise la variable avec la premiere adresse inutilisée
                        }
                    }
                    #endregion

                    #region Output
                    // isParameterSigned is not reset between sections; the reserved code makes it
                    // irrelevant here, and each assigned output sets it again when the manager
                    // exists.
                    this.UpdateChannelAttributes(output, 0, xmlWriter, Resource.CHANNEL_RESERVED, output_id + 0, isParameterSigned);

                    // Reset so a gap left open after the last input does not carry into the output
                    // addresses.
                    firstEmptyAddress = 0;
                    for (ushort i = 1; i <= iOAOutputs.Length; i++)
                    {
                        if (iOAOutputs[i - 1] != " " && iOAOutputs[i - 1] != null && iOAOutputs[i - 1] != string.Empty)
                        {							
                            while (firstEmptyAddress > 0 && firstEmptyAddress < i)
                            {	
                                //Trou dans le mapping
                                currentTag = Resource.CHANNEL_NOT_ASSIGNED + "_" + firstEmptyAddress;
                                currentAddress = firstEmptyAddress;
                                this.UpdateChannelAttributes(output, currentAddress, xmlWriter, currentTag, output_id + firstEmptyAddress, isParameterSigned);
                                firstEmptyAddress++;
                            }							

                            //Mot valide
                            currentTag = iOAOutputs[i - 1];

                            if (m_ParametersManager != null)
                            {
                                isParameterSigned = m_ParametersManager.GetParameterSignedStatus(currentTag);
                            }
                            currentAddress = i;
                            this.UpdateChannelAttributes(output, currentAddress, xmlWriter, currentTag, output_id + i, isParameterSigned);
                            firstEmptyAddress = 0;
                        }
                        else if (firstEmptyAddress == 0)
                        {	
                            firstEmptyAddress = i; //on initialise la variable avec la premiere adresse inutilisée
                        }
                    }
                    #endregion
                }

                // WriteEndDocument closes the still-open ModbusTCPChannels element; Flush pushes
                // buffered text into the StringBuilder before it is read.
                xmlWriter.WriteEndDocument();
                xmlWriter.Flush();
                xmlWriter.Close();
            }
            results[0] = stringBuilder.ToString();
            return results;
        }
        
        /// <summary>
        /// Writes one Channel element with fixed quantity 1, holding-register type and
        /// protectedByChannelAssignment 1; only id, tag, direction, address and signedness vary
        /// between calls.
        /// </summary>
        private void UpdateChannelAttributes(string ioType, ushort address, XmlWriter channelsDocumentWriter, string code, string id, bool isParameterSigned)
        {
            channelsDocumentWriter.WriteStartElement("Channel");
            channelsDocumentWriter.WriteAttributeString("id", id);							//"input_0", ect...
            channelsDocumentWriter.WriteAttributeString("tag", code);						//"nom du parametre"
            channelsDocumentWriter.WriteAttributeString("signalType", ioType);				//"input" ou "output"
            channelsDocumentWriter.WriteAttributeString("quantity", "1");					//"1"
            channelsDocumentWriter.WriteAttributeString("address", address.ToString());		//addresse en sring
            channelsDocumentWriter.WriteAttributeString("modbusDataTypes", "holdingRegister"); //"holdingRegister"
            // Only a real parameter whose manager reports it signed gets Int/INT; reserved and
            // not-assigned placeholders always get UInt/UINT.
            if(!code.StartsWith(Resource.CHANNEL_NOT_ASSIGNED) && !code.StartsWith(Resource.CHANNEL_RESERVED) && isParameterSigned == true)
            {
                channelsDocumentWriter.WriteAttributeString("dataType", "Int");					//"UInt" ou "Int"
                channelsDocumentWriter.WriteAttributeString("iecDataType", "INT");				//"UINT" ou "INT"
            }
            else
            {
                channelsDocumentWriter.WriteAttributeString("dataType", "UInt");					//"UInt" ou "Int"
                channelsDocumentWriter.WriteAttributeString("iecDataType", "UINT");				//"UINT" ou "INT"
            }           
            channelsDocumentWriter.WriteAttributeString("protectedByChannelAssignment", "1"); //"1"
            channelsDocumentWriter.WriteEndElement();
        }
    }
}
