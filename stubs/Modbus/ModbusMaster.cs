// Stand-in for the Modbus library (the NModbus4 surface that the program calls): the masters,
// which build the request PDUs and check the response PDUs. Written from the program's calls.
using System;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;

namespace Modbus.Device
{
	public interface IModbusMaster : IDisposable
	{
		bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
		bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
		ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
		ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
		void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value);
		void WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value);
		void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data);
	}

	public interface IModbusSerialMaster : IModbusMaster
	{
		ModbusTransport Transport { get; }
	}

	// The PDU building and parsing shared by the TCP and the serial master.
	public abstract class ModbusMaster : IModbusMaster
	{
		private ModbusTransport transport;

		internal ModbusMaster(ModbusTransport transport) { this.transport = transport; }

		/// <summary>
		/// Unlike NModbus4, which throws ArgumentException for point counts outside 1 to 2000
		/// before sending, this stub checks no count, so 0 or a larger count goes into the request.
		/// </summary>
		public bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints) { return ReadBits(1, slaveAddress, startAddress, numberOfPoints); }

		public bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints) { return ReadBits(2, slaveAddress, startAddress, numberOfPoints); }

		/// <summary>
		/// Registers work the same way: NModbus4 throws ArgumentException for counts outside 1 to
		/// 125, while this stub sends any count.
		/// </summary>
		public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints) { return ReadRegisters(3, slaveAddress, startAddress, numberOfPoints); }

		public ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints) { return ReadRegisters(4, slaveAddress, startAddress, numberOfPoints); }

		public void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value)
		{
			byte[] pdu = Pdu(5, coilAddress, (ushort)(value ? 0xFF00 : 0x0000), 0);
			CheckEcho(Request(slaveAddress, pdu), pdu);
		}

		public void WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value)
		{
			byte[] pdu = Pdu(6, registerAddress, value, 0);
			CheckEcho(Request(slaveAddress, pdu), pdu);
		}

		/// <summary>
		/// NModbus4 rejects a null or over-long data array with an argument exception before
		/// sending; this stub builds the request from an array of any length.
		/// </summary>
		public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
		{
			byte[] pdu = Pdu(16, startAddress, (ushort)data.Length, 1 + 2 * data.Length);
			pdu[5] = (byte)(2 * data.Length);
			for (int i = 0; i < data.Length; i++)
			{
				pdu[6 + 2 * i] = (byte)(data[i] >> 8);
				pdu[7 + 2 * i] = (byte)data[i];
			}
			CheckEcho(Request(slaveAddress, pdu), pdu);
		}

		public void Dispose() { transport.Close(); }

		private bool[] ReadBits(byte function, byte slave, ushort start, ushort count)
		{
			byte[] response = Request(slave, Pdu(function, start, count, 0));
			CheckByteCount(response, (count + 7) / 8);
			bool[] result = new bool[count];
			for (int i = 0; i < count; i++)
				result[i] = (response[2 + i / 8] & (1 << (i % 8))) != 0;
			return result;
		}

		private ushort[] ReadRegisters(byte function, byte slave, ushort start, ushort count)
		{
			byte[] response = Request(slave, Pdu(function, start, count, 0));
			CheckByteCount(response, 2 * count);
			ushort[] result = new ushort[count];
			for (int i = 0; i < count; i++)
				result[i] = (ushort)((response[2 + 2 * i] << 8) | response[3 + 2 * i]);
			return result;
		}

		// Function code, two big-endian words, then room for extra bytes.
		private static byte[] Pdu(byte function, ushort first, ushort second, int extra)
		{
			byte[] pdu = new byte[5 + extra];
			pdu[0] = function;
			pdu[1] = (byte)(first >> 8);
			pdu[2] = (byte)first;
			pdu[3] = (byte)(second >> 8);
			pdu[4] = (byte)second;
			return pdu;
		}

		private byte[] Request(byte slave, byte[] pdu)
		{
			byte[] response = transport.Transact(slave, pdu);
			if (response.Length == 2 && response[0] == (pdu[0] | 0x80))
				throw new SlaveException(pdu[0], response[1]);
			if (response.Length < 2 || response[0] != pdu[0])
				throw new IOException("Response function code does not match the request.");
			return response;
		}

		private static void CheckByteCount(byte[] response, int expected)
		{
			if (response[1] != expected || response.Length != 2 + expected)
				throw new IOException("Response byte count does not match the request.");
		}

		// Writes answer with the function code, address and value or count of the request.
		private static void CheckEcho(byte[] response, byte[] pdu)
		{
			bool same = response.Length == 5;
			for (int i = 0; same && i < 5; i++)
				same = response[i] == pdu[i];
			if (!same)
				throw new IOException("Write response does not echo the request.");
		}
	}

	public class ModbusIpMaster : ModbusMaster
	{
		private ModbusIpMaster(TcpClient tcpClient) : base(new TcpTransport(tcpClient)) { }

		public static ModbusIpMaster CreateIp(TcpClient tcpClient)
		{
			return new ModbusIpMaster(tcpClient);
		}
	}

	public class ModbusSerialMaster : ModbusMaster, IModbusSerialMaster
	{
		private ModbusTransport transport;

		private ModbusSerialMaster(ModbusTransport transport) : base(transport) { this.transport = transport; }

		public ModbusTransport Transport { get { return transport; } }

		public static ModbusSerialMaster CreateRtu(SerialPort serialPort)
		{
			return new ModbusSerialMaster(new RtuTransport(serialPort));
		}

		public static ModbusSerialMaster CreateAscii(SerialPort serialPort)
		{
			return new ModbusSerialMaster(new AsciiTransport(serialPort));
		}
	}
}
