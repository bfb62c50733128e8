/*
 * Finds instruments attached to COM ports. port_helpers builds the port list from the Windows
 * registry: each entry under HARDWARE\DEVICEMAP\SERIALCOMM is kept only if its port name also
 * appears among the Bluetooth-related ports or the CurrentVersion ports. Each kept port is tagged
 * Bluetooth, USB, Serial or Unknown, and the list is then filtered by the requested kind.
 * InstrumentFinder uses one shared SerialPort to open each USB or serial port in turn, tries baud
 * rates until the unit answers with an id, and reads its details through the BaseInstrument
 * subclass the Database type selects. Results gather in instruments, which FindInstruments clears
 * at its start.
 */
using System;
using System.Collections;
using System.IO.Ports;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Unit_Updater
{
	/// <summary>
	/// Result of port enumeration; baudrate stays 0 until InstrumentSearch finds a rate at which
	/// the instrument answers.
	/// </summary>
	public class PortDetails
	{
		public string portname;
		public port_type porttype;
		public int baudrate;
	}

	/// <summary>
	/// One registry value name and its value as text; GetPorts treats KeyValue as the port name and
	/// KeyName as the text searched for USB or serial identifiers.
	/// </summary>
	internal class KeyData
	{
		public String KeyName;
		public String KeyValue;
	}

	internal class port_helpers
	{
		/// <summary>
		/// Substrings that CreateOtherPort looks for in a SERIALCOMM value name; the USB list is
		/// tested first, so a name containing both kinds is tagged USB.
		/// </summary>
		ArrayList usb_identifiers = new ArrayList();
		ArrayList serialport_identifiers = new ArrayList();

		/// <summary>
		/// Default identifiers: a name containing VCP or USBSER counts as USB, and one containing
		/// Serial counts as serial. string.Contains is case-sensitive, so "serial" would not match.
		/// </summary>
		public port_helpers()
		{
			usb_identifiers.Add("VCP");
			usb_identifiers.Add("USBSER");
			serialport_identifiers.Add("Serial");
		}

		/// <summary>
		/// Keeps the caller's lists themselves rather than copies, so later changes the caller
		/// makes to them affect port tagging.
		/// </summary>
		public port_helpers(ArrayList USB_IDENTIFIERS, ArrayList SERIALPORT_IDENTIFIERS)
		{
			usb_identifiers = USB_IDENTIFIERS;
			serialport_identifiers = SERIALPORT_IDENTIFIERS;
		}

		/// <summary>
		/// Opens the port if needed, then writes command followed by the port's NewLine. Only a
		/// write timeout gives false; an exception from Open or any other write error reaches the
		/// caller.
		/// </summary>
		public bool SerialWrite(SerialPort port, String command)
		{
			if(!port.IsOpen)
			{
				port.Open();
			}

			try
			{
				port.WriteLine(command);
			}
			catch(System.TimeoutException)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Reads one line, up to the port's NewLine, into buffer. It returns false and closes the
		/// port when the port cannot be opened or no full line arrives within ReadTimeout.
		/// </summary>
		public bool SerialRead(SerialPort port, ref String buffer)
		{
			String response = "";
			// Cleared first so that a failed read never leaves old text in the caller's variable.
			buffer = "";

			if(!port.IsOpen)
			{
				try
				{
					port.Open();
				}
				catch(Exception)
				{
					port.Close();
					return false;
				}
			}

			try
			{
				response = port.ReadLine();
			}
			catch(System.TimeoutException)
			{
				port.Close();
				buffer = "";

				return false;
			}

			buffer = response;

			return true;
		}

		/// <summary>
		/// Empties whatever is waiting in the receive buffer. It returns false, closing the port,
		/// when the port cannot be opened or the read times out.
		/// </summary>
		public bool SerialRead(SerialPort port, ref byte[] buffer)
		{
			if(!port.IsOpen)
			{
				try
				{
					port.Open();
				}
				catch(Exception)
				{
					port.Close();
					return false;
				}
			}

			try
			{
				port.ReadExisting();
			}
			catch(System.TimeoutException)
			{
				port.Close();
				return false;
			}

			return true;
		}

		/// <summary>
		/// Lists every value name under HKEY_LOCAL_MACHINE\SubKey with its value converted to text;
		/// a missing key gives an empty list.
		/// </summary>
		ArrayList GetKeyData(RegistryKey Key, String SubKey)
		{
			ArrayList keydata = new ArrayList();

			RegistryKey tempKey = Registry.LocalMachine.OpenSubKey(SubKey);

			if(tempKey != null)
			{
				String[] valueNames = tempKey.GetValueNames();
				foreach(String valueName in valueNames)
				{
					KeyData data = new KeyData();
					data.KeyName = valueName;
					data.KeyValue = tempKey.GetValue(valueName).ToString();
					keydata.Add(data);
				}

				tempKey.Close();
			}

			return keydata;
		}

		/// <summary>
		/// Collects the FriendlyName of each device key under Enum\Root\PORTS as whole display
		/// names. GetBluetoothPorts later keeps only those containing "(COM" and cuts out the port
		/// name.
		/// </summary>
		ArrayList GetCurrentControlSetPorts()
		{
			ArrayList currentControlSetPorts = new ArrayList();

			RegistryKey tempKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\Root\\PORTS");

			if(tempKey != null)
			{
				String[] subKeyNames = tempKey.GetSubKeyNames();

				foreach(String subKeyName in subKeyNames)
				{
					RegistryKey subKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\Root\\PORTS\\"+subKeyName);

					if(subKey != null)
					{
						String[] valueNames = subKey.GetValueNames();

						foreach(String valueName in valueNames)
						{
							// Value names are scanned rather than read directly, so a device with
							// no FriendlyName is skipped; reading it directly would give null, and
							// ToString on that would throw.
							if(valueName == "FriendlyName")
							{
								String portName = subKey.GetValue("FriendlyName").ToString();
								currentControlSetPorts.Add(portName);
							}
						}

						subKey.Close();
					}
				}

				tempKey.Close();
			}

			return currentControlSetPorts;
		}

		/// <summary>
		/// Walks every key two levels below Enum\BTHENUM and collects each one's FriendlyName, with
		/// the same skip rule as above.
		/// </summary>
		ArrayList GetBluetoothFriendlyNames()
		{
			ArrayList friendlyNames = new ArrayList();

			RegistryKey rootKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\BTHENUM");

			if(rootKey != null)
			{
				String[] subKeyNames = rootKey.GetSubKeyNames();

				foreach(String subKeyName in subKeyNames)
				{
					RegistryKey subRootKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\BTHENUM\\"+subKeyName);

					if(subRootKey != null)
					{
						String[] subSubKeyNames = subRootKey.GetSubKeyNames();

						foreach(String subSubKeyName in subSubKeyNames)
						{
							RegistryKey subSubKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\BTHENUM\\"+subKeyName+"\\"+subSubKeyName);

							if(subSubKey != null)
							{
								String[] valueNames = subSubKey.GetValueNames();

								foreach(String valueName in valueNames)
								{
									if(valueName == "FriendlyName")
									{
										friendlyNames.Add(subSubKey.GetValue("FriendlyName").ToString());
									}
								}

								subSubKey.Close();
							}
						}

						subRootKey.Close();
					}
				}

				rootKey.Close();
			}

			return friendlyNames;
		}

		/// <summary>
		/// Goes one level deeper than GetBluetoothFriendlyNames: for each key two levels below
		/// BTHENUM that has a Device Parameters subkey, it adds that subkey's PortName value
		/// exactly as stored, with no bracket parsing.
		/// </summary>
		ArrayList GetBthenumDeviceParameterPorts()
		{
			ArrayList ports = new ArrayList();

			RegistryKey rootKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\BTHENUM");

			if(rootKey != null)
			{
				String[] subKeyNames = rootKey.GetSubKeyNames();

				foreach(String subKeyName in subKeyNames)
				{
					RegistryKey subRootKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\BTHENUM\\"+subKeyName);

					if(subRootKey != null)
					{
						String[] subSubKeyNames = subRootKey.GetSubKeyNames();

						foreach(String subSubKeyName in subSubKeyNames)
						{
							RegistryKey subSubKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\BTHENUM\\"+subKeyName+"\\"+subSubKeyName);

							if(subSubKey != null)
							{
								String[] subSubSubKeyNames = subSubKey.GetSubKeyNames();

								foreach(String subSubSubKeyName in subSubSubKeyNames)
								{
									if(subSubSubKeyName == "Device Parameters")
									{
										RegistryKey subSubSubKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\BTHENUM\\"+subKeyName+"\\"+subSubKeyName+"\\Device Parameters");

										if(subSubSubKey != null)
										{
											String[] valueNames = subSubSubKey.GetValueNames();

											foreach(String valueName in valueNames)
											{
												if(valueName == "PortName")
												{
													String portName = subSubSubKey.GetValue("PortName").ToString();
													ports.Add(portName);
												}
											}

											subSubSubKey.Close();
										}
									}
								}
								subSubKey.Close();
							}
						}

						subRootKey.Close();
					}
				}

				rootKey.Close();
			}

			return ports;
		}

		/// <summary>
		/// Returns the value names under Windows NT\CurrentVersion\Ports with every colon removed,
		/// so a value named "COM3:" gives "COM3"; GetPorts accepts non-Bluetooth ports only if they
		/// appear here.
		/// </summary>
		ArrayList GetCurrentVersionPorts()
		{
			ArrayList v_ports = new ArrayList();

			RegistryKey v_key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Ports");

			if(v_key != null)
			{
				String[] v_values = v_key.GetValueNames();

				foreach(String val in v_values)
				{
					String port = val.Replace(":","");
					v_ports.Add(port);
				}

				v_key.Close();
			}

			return v_ports;
		}

		/// <summary>
		/// Merges three registry sources into one list without duplicates: Device Parameters names
		/// first, as stored, then bracketed port names from the two FriendlyName lists. A source
		/// that throws shows a message box and adds nothing, while the other sources still run.
		/// </summary>
		ArrayList GetBluetoothPorts()
		{
			ArrayList bluetoothPorts = new ArrayList();
			ArrayList BTP = new ArrayList();
			ArrayList FN = new ArrayList();
			ArrayList CS = new ArrayList();

			try
			{
				BTP = GetBthenumDeviceParameterPorts();
			}
			catch(Exception E)
			{
				// The caption shows the count of the list as it was before the failed call, which
				// is always 0 here.
				MessageBox.Show(E.Message, "BTP " + BTP.Count.ToString());
			}

			try
			{
				FN = GetBluetoothFriendlyNames();
			}
			catch(Exception E)
			{
				MessageBox.Show(E.Message, "FN " + FN.Count.ToString());
			}

			try
			{
				CS = GetCurrentControlSetPorts();
			}
			catch(Exception E)
			{
				MessageBox.Show(E.Message, "CS " + CS.Count.ToString());
			}

			foreach(String port in BTP)
			{
				if(!bluetoothPorts.Contains(port))
				{
					bluetoothPorts.Add(port);
				}
			}

			foreach(String port in FN)
			{
				// Only names carrying a bracketed COM port are used; other friendly names are
				// ignored.
				if(port.Contains("(COM"))
				{
					// Takes the text between the first "(" and the first ")", so "Standard Serial
					// over Bluetooth link (COM5)" gives "COM5".
					String port_name = port.Substring(port.IndexOf('(')+1, port.IndexOf(')')-port.IndexOf('(')-1);

					if(!bluetoothPorts.Contains(port_name))
					{
						bluetoothPorts.Add(port_name);
					}
				}
			}

			foreach(String port in CS)
			{
				if(port.Contains("(COM"))
				{
					// Same cut as for the Bluetooth friendly names; the Contains checks keep a
					// port found in several sources to a single entry.
					String port_name = port.Substring(port.IndexOf('(')+1, port.IndexOf(')')-port.IndexOf('(')-1);

					if(!bluetoothPorts.Contains(port_name))
					{
						bluetoothPorts.Add(port_name);
					}
				}
			}

			return bluetoothPorts;
		}

		/// <summary>
		/// baudrate is left at 0. Bluetooth ports are also dropped by the USB_and_Serial filter
		/// that FindInstruments requests, so they are never searched there.
		/// </summary>
		PortDetails CreateBluetoothPort(string portname)
		{
			PortDetails returnPort = new PortDetails();
			
			returnPort.portname = portname;
			returnPort.porttype = port_type.Bluetooth;

			return returnPort;
		}

		/// <summary>
		/// Tags a non-Bluetooth port by searching portkeyname for each USB identifier, then each
		/// serial identifier; the first match decides, and no match gives Unknown. With the
		/// defaults, a key name containing USBSER is USB and one containing Serial is Serial.
		/// </summary>
		PortDetails CreateOtherPort(string portname, string portkeyname)
		{
			PortDetails otherPort = new PortDetails();
			bool found_match = false;
			otherPort.portname = portname;
			
			// check to see if port is usb
			foreach(String ID in usb_identifiers)
			{
				found_match = false; // reset for each set of identifiers

				if(portkeyname.Contains(ID))
				{
					otherPort.porttype = port_type.USB;
					found_match = true;
					break; // break from for each loop if strings match
				}
			}

			if(found_match == false)
			{
				foreach(String ID in serialport_identifiers)
				{                        
					found_match = false; // reset for each set of identifiers
					if(portkeyname.Contains(ID))
					{
						otherPort.porttype = port_type.Serial;
						found_match = true;
						break; // break from for each loop if strings match
					}
				}
			}

			if(found_match == false)
			{
				otherPort.porttype = port_type.Unknown;
			}

			return otherPort;
		}

		/// <summary>
		/// All returns the same list object it was given. USB_and_Serial keeps USB and Serial
		/// entries, and any other value keeps only exact matches, so requesting None gives an empty
		/// list because GetPorts never adds a port of that type.
		/// </summary>
		ArrayList RemoveUnrequestedPorts(ArrayList ValidPorts, port_type requested_ports)
		{
			ArrayList ReturnPorts =  new ArrayList();

			if(requested_ports == port_type.All)
			{
				return ValidPorts;
			}

			if(requested_ports == port_type.USB_and_Serial)
			{
				foreach (PortDetails Port in ValidPorts)
				{
					if(Port.porttype == port_type.Serial || Port.porttype == port_type.USB)
						ReturnPorts.Add(Port);
				}
			}
			else
			{
				foreach (PortDetails Port in ValidPorts)
				{
					if(Port.porttype == requested_ports)
						ReturnPorts.Add(Port);
				}
			}

			return ReturnPorts;
		}

		/// <summary>
		/// A SERIALCOMM entry is kept only if its value is a Bluetooth port, tagged Bluetooth and
		/// checked first, or a CurrentVersion port, tagged by CreateOtherPort. A registry read that
		/// throws shows a message box and leaves its list empty, so the result can be partial
		/// instead of an exception.
		/// </summary>
		public ArrayList GetPorts(port_type requested_port_types)
		{
			// Returns active bluetooth ports that are usable.  The return wont include any bluetooth devices
			// Registry key references that aren't currently "connected" to anything.
			// Intent is to allow validation of activity, but allow enumeration of all present/reserved/etc

			// serialcomm - List of non-ACPI enumerated serial ports
			// bthenum - BT Hardware Information
			// currentVersion - Currently enabled windows ports

			ArrayList validPorts = new ArrayList();
			// Ports matched only after trimming; they are added after all exact matches so that an
			// exact entry with the same name takes precedence.
			ArrayList deferredPorts = new ArrayList();
			ArrayList serialcomm = new ArrayList();
			ArrayList bluetoothPorts = new ArrayList();
			ArrayList currentVersionPorts = new ArrayList();

			try
			{
				serialcomm = GetKeyData(Registry.LocalMachine, @"HARDWARE\DEVICEMAP\SERIALCOMM");
			}
			catch(Exception E)
			{
				MessageBox.Show(E.Message, "SerialComm " + serialcomm.Count.ToString());
			}

			try
			{
				bluetoothPorts = GetBluetoothPorts();
			}
			catch(Exception E)
			{
				MessageBox.Show(E.Message, "Bluetooth " + bluetoothPorts.Count.ToString());
			}

			try
			{
				currentVersionPorts = GetCurrentVersionPorts(); // seems to miss ones in serialcomm, so this fishes for them
			}
			catch(Exception E)
			{
				MessageBox.Show(E.Message, "Current " + currentVersionPorts.Count.ToString());
			}

			// True when the current entry matched only in its trimmed form, which routes it to
			// deferredPorts instead of validPorts.
			bool trimmed_match = false;
			PortDetails temp_port;

			try
			{
				foreach(KeyData keyD in serialcomm)
				{
					trimmed_match = false; // default condition

					// create empty port
					temp_port = new PortDetails();

					// Exact value first; the trimmed form is tried only when neither list holds
					// the value as stored.
					if(bluetoothPorts.Contains(keyD.KeyValue))
					{
						temp_port = CreateBluetoothPort(keyD.KeyValue);
					}
					else if(currentVersionPorts.Contains(keyD.KeyValue))
					{
						temp_port = CreateOtherPort(keyD.KeyValue, keyD.KeyName);
					}
					else // workaround to deal with whitespace at the end of port names extracted from the registry
					{
						// Trailing whitespace is cut off before matching again, so a value of
						// "COM12 " becomes "COM12".
						String temp_port_name = keyD.KeyValue.TrimEnd();
						if(bluetoothPorts.Contains(temp_port_name))
						{
							temp_port = CreateBluetoothPort(temp_port_name);
							trimmed_match = true;
						}
						else if(currentVersionPorts.Contains(temp_port_name))
						{
							temp_port = CreateOtherPort(temp_port_name, keyD.KeyName);
							trimmed_match = true;
						}

						// If the trimmed value matched nothing, temp_port is still the empty port
						// with a null portname, and it is dropped both here and below.
						if(!string.IsNullOrEmpty(temp_port.portname))
						{
							if(trimmed_match)
								deferredPorts.Add(temp_port);
						}
					}

					// if we now have a valid port, add it to our list
					if(!string.IsNullOrEmpty(temp_port.portname) && !trimmed_match)
					{
						validPorts.Add(temp_port);
					}
				} // end of foreach SerialComm

				// add our deferred ports to the return list
				foreach (PortDetails deferred_port in deferredPorts)
				{
					// A deferred port is dropped if validPorts already has its name. For example,
					// if SERIALCOMM lists both "COM4" and "COM4 ", only one COM4 entry remains,
					// typed from the exact entry.
					bool is_dupe = false;

					foreach(PortDetails p in validPorts)
					{
						if(p.portname == deferred_port.portname)
						{
							is_dupe = true;
							break;
						}
					}

					if(!is_dupe)
					{
						validPorts.Add(deferred_port);
					}
				}
			}
			catch(Exception E)
			{
				// Any exception here keeps whatever validPorts held at that moment, and that
				// partial list still passes through the type filter.
				MessageBox.Show(E.Message, "Port Validation Screw Up");
			}

			try
			{
				validPorts = RemoveUnrequestedPorts(validPorts, requested_port_types);
			}
			catch(Exception E)
			{
				MessageBox.Show(E.Message, "Requested ports trim");
			}

			return validPorts;
		}
	}

	/// <summary>
	/// One row of search results. instrument_port is the number after "COM". In a secondary row,
	/// instrument_version holds the main unit's slave version and is_secondary is true.
	/// </summary>
	internal class instrument_data
	{
		public int instrument_port;
		public string instrument_name;
		public int instrument_id;
		public string instrument_version;
		public string slave_version_string;
		public string instrument_serial;
		public port_type instrument_connection;
		public int instrument_baud;
		public bool is_secondary;
	}

	/// <summary>
	/// Keeps one SerialPort, one current PortDetails and one BaseInstrument across calls.
	/// FindInstruments must set port_details and the port name before InstrumentSearch reads them,
	/// and GetInstrumentInfo replaces instrument_interface.
	/// </summary>
	internal class InstrumentFinder
	{
		private string working_directory;
		/// <summary>
		/// RetreiveInstrumentInfo hands out this same list, so a later FindInstruments also clears
		/// what an earlier caller holds.
		/// </summary>
		private ArrayList instruments = new ArrayList();

		private string_helpers string_helpers = new string_helpers();
		private port_helpers port_helpers = new port_helpers();

		private PortDetails port_details;

		/// <summary>
		/// Starts as a plain BaseInstrument, so the first id query goes through the base class.
		/// After a successful lookup it holds the type-specific subclass, which later searches keep
		/// using.
		/// </summary>
		private BaseInstrument instrument_interface = new BaseInstrument();
		private SerialPort port = new SerialPort();

		public InstrumentFinder (string working_directory)
		{
			this.working_directory = working_directory;
		}

		public ArrayList RetreiveInstrumentInfo()
		{
			return instruments;
		}

        /// <summary>
        /// The instrument class for a type from the Database; null for none.
        /// </summary>
        public static BaseInstrument CreateInstrument(instr_type type)
        {
            BaseInstrument instrument_interface = null;
            // Each instr_type member has a case; a value outside the enum falls through and
            // returns null, as none does.
            switch (type)
            {
                case instr_type.uvdas:
                    instrument_interface = new UVDAS();
                    break;
                case instr_type.u150_vdas:
                    instrument_interface = new U150_VDAS();
                    break;
                case instr_type.u80_vdas:
                    instrument_interface = new U80_VDAS();
                    break;
                case instr_type.copro_board:
                    instrument_interface = new CoPro();
                    break;
                case instr_type.base_board:
                    instrument_interface = new Base();
                    break;
                case instr_type.tes_ic:
                    instrument_interface = new TES_IC();
                    break;
                case instr_type.tes_ui:
                    instrument_interface = new TES_UI();
                    break;
                case instr_type.telvera_ic:
                    instrument_interface = new TELVERA_IC();
                    break;
                case instr_type.telvera_ui:
                    instrument_interface = new TELVERA_UI();
                    break;
                case instr_type.vdas2:
                    instrument_interface = new VDAS2();
                    break;
                case instr_type.none:
                    return null;
            }
            return instrument_interface;
        }

        /// <summary>
        /// Builds the result for an id that InstrumentSearch got from the unit. The Database gives
        /// the name and type; an empty name, or a type with no class, gives null. Otherwise the
        /// type's class queries version, slave version and serial over the already configured port.
        /// </summary>
        public instrument_data GetInstrumentInfo(int id_number)
        {
            Database database = new Database(working_directory);
            instrument_data instrument = new instrument_data();
            string type_name = database.GetName(id_number);

            if (type_name == "")
                return null;

            BaseInstrument found_interface = CreateInstrument(database.GetType(id_number));
            if (found_interface == null)
                return null;
            instrument_interface = found_interface;

            instrument_interface.SetPort(port);

            // Reopens the port if it was closed after the search began.
            if (!port.IsOpen)
                port.Open();

            // Drops the first three characters, so "COM7" gives 7; a port name that is not COM
            // followed by digits makes Convert.ToInt32 throw FormatException.
            instrument.instrument_port = Convert.ToInt32(port_details.portname.Substring(3));
            instrument.instrument_version = instrument_interface.Versionq();
            instrument.slave_version_string = instrument_interface.SlaveVersionq();
            instrument.instrument_serial = instrument_interface.Serialq();
            instrument.instrument_baud = port_details.baudrate;
            instrument.instrument_id = id_number;
            instrument.instrument_name = type_name;
            instrument.instrument_connection = port_details.porttype;

            return instrument;
        }

		/// <summary>
		/// Tries each baud rate for the current port type in order and returns the first unit whose
		/// id query answers with 1 to 9999, or null if no rate does. A Serial port tries 9600,
		/// 19200 and 38400 but never 115200, while USB and Unknown try 115200 first.
		/// </summary>
		public instrument_data InstrumentSearch()
		{			
			int[] baud_rates; 
			int instrument_id = 0;

			if(port_details.porttype == port_type.USB)
				baud_rates = new int[4]{115200, 9600, 19200, 38400};
			else if(port_details.porttype == port_type.Bluetooth)
				baud_rates = new int[1]{115200};
			else if(port_details.porttype == port_type.Serial)
				baud_rates = new int[3]{9600, 19200, 38400};
			else
				baud_rates = new int[4]{115200, 9600, 19200, 38400};

			foreach(int baud_rate in baud_rates)
			{
				port.BaudRate = baud_rate;
				instrument_interface.SetPort(port);

				instrument_id = instrument_interface.Instrumentq();

				// Ids of 0 or less, or 10000 or more, are treated as no answer, and the next rate
				// is tried.
				if(instrument_id != 0 && instrument_id > 0 && instrument_id < 10000)
				{
					// Stored before GetInstrumentInfo, which copies port_details.baudrate into the
					// result.
					port_details.baudrate = baud_rate;
					// If the Database cannot name or build the id, this still returns null without
					// trying the remaining rates.
					return GetInstrumentInfo(instrument_id);
				}
			}
			return null;
		}

		/// <summary>
		/// Clears the list and sets the shared port to 8 data bits, no parity, one stop bit, no
		/// handshake, CRLF lines, and 400 ms read and 10 ms write timeouts. Then, for each USB or
		/// serial port, it opens the port, searches and closes it. An exception from the search
		/// closes the port and is rethrown, leaving instruments with only the units found so far.
		/// </summary>
		public void FindInstruments()
		{
			instruments.Clear();
			// Bluetooth and Unknown ports are excluded, so only USB and Serial ports are searched.
			ArrayList open_ports = port_helpers.GetPorts(port_type.USB_and_Serial);
			port.RtsEnable = true;
			port.Handshake = Handshake.None; // the board's defaults to this
			port.DataBits = 8;
			port.StopBits = StopBits.One;
			port.Parity = Parity.None;
			port.ReadTimeout = 400;
			port.WriteTimeout = 10;
			// Line end that WriteLine and ReadLine use for every command and reply.
			port.NewLine = "\r\n";
			instrument_data instrument;
			instrument_data secondary_instrument; // for instruments that return both UI and IC
			bool port_access = false;

			foreach(PortDetails current_port in open_ports)
			{						
				port.PortName = current_port.portname;
				// InstrumentSearch and GetInstrumentInfo read the port type and name from this
				// field.
				port_details = current_port;

				try
				{
					port.Open();
				}
				catch
				{
					// Any failure to open is treated as the port being held elsewhere, as the
					// warning below says; the port is skipped, and one warning is shown after the
					// loop.
					port_access = true;
					continue;
				}

				try
				{
					instrument = InstrumentSearch();
				}
				catch
				{
					// Closed here too, so the next scan can set the port name.
					port.Close();
					throw;
				}

				if(instrument != null)
				{
					instrument.is_secondary = false;
					instruments.Add(instrument);

					// A non-empty slave version adds a second row for the other board, sharing the
					// port, connection, serial, baud and id of the first.
					if(instrument.slave_version_string != "")
					{
						secondary_instrument = new instrument_data();

						secondary_instrument.instrument_port = instrument.instrument_port;
						secondary_instrument.instrument_connection = instrument.instrument_connection;
						secondary_instrument.instrument_serial = instrument.instrument_serial;
						secondary_instrument.instrument_baud = instrument.instrument_baud;
						secondary_instrument.instrument_id = instrument.instrument_id;
						secondary_instrument.instrument_version = instrument.slave_version_string;

						// The second row's name is the text before " UI" plus " IC", so "X UI"
						// becomes "X IC". Otherwise the last six characters are replaced with "
						// Base", so "Unit CoPro" becomes "Unit Base".
						int ui_index = instrument.instrument_name.IndexOf(" UI");
						
						if(ui_index != -1)
						{
							secondary_instrument.instrument_name = instrument.instrument_name.Substring(0, ui_index) + " IC";
						}
						else
						{
							secondary_instrument.instrument_name = instrument.instrument_name.Substring(0, instrument.instrument_name.Length - 6) + " Base";
						}

						secondary_instrument.is_secondary = true;

						instruments.Add(secondary_instrument);
					}
				}

				// SerialPort rejects a PortName change while open, so each port must be closed
				// before the loop moves on to the next one.
				port.Close();
			}

			if(port_access)
			{
				MessageBox.Show("A number of ports are being held open by other applications\r\n If your instrument does not appear in the list, close any other applications that are using the ports and press the refresh button.", "Warning");
			}
		}
	}
}
