// Stand-in for the Modbus library (the NModbus4 surface that the program calls): the transports
// (Modbus TCP, RTU, ASCII framing) and the slave exception. Written from the program's calls.
using System;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;

namespace Modbus
{
	// Thrown when the slave answers with an exception response (function code + 0x80).
	public class SlaveException : Exception
	{
		/// <summary>
		/// NModbus4's SlaveException also exposes the function and exception codes as properties
		/// and words its message differently; this stub keeps only its own message.
		/// </summary>
		public SlaveException(byte functionCode, byte exceptionCode)
			: base(string.Format("Slave exception: function code {0}, exception code {1}", functionCode, exceptionCode))
		{
		}
	}

	// Sends one request PDU to a slave and returns the response PDU (function code first).
	public abstract class ModbusTransport
	{
		public abstract int ReadTimeout { get; set; }
		public abstract int WriteTimeout { get; set; }
		/// <summary>
		/// This stub makes one attempt per call, while NModbus4's transport retries a failed
		/// transaction, such as one ending in an IOException or TimeoutException, before throwing.
		/// </summary>
		internal abstract byte[] Transact(byte slave, byte[] pdu);
		internal abstract void Close();
	}

	internal class TcpTransport : ModbusTransport
	{
		private TcpClient client;
		private ushort transactionId;

		public TcpTransport(TcpClient client)
		{
			this.client = client;
			client.ReceiveTimeout = 1000;
			client.SendTimeout = 1000;
		}

		public override int ReadTimeout { get { return client.ReceiveTimeout; } set { client.ReceiveTimeout = value; } }
		public override int WriteTimeout { get { return client.SendTimeout; } set { client.SendTimeout = value; } }

		internal override byte[] Transact(byte slave, byte[] pdu)
		{
			NetworkStream stream = client.GetStream();
			byte[] junk = new byte[260];
			while (stream.DataAvailable)	// a late answer to a request that timed out
				stream.Read(junk, 0, junk.Length);
			transactionId++;
			byte[] frame = new byte[7 + pdu.Length];
			frame[0] = (byte)(transactionId >> 8);
			frame[1] = (byte)transactionId;
			frame[4] = (byte)((pdu.Length + 1) >> 8);
			frame[5] = (byte)(pdu.Length + 1);
			frame[6] = slave;
			Array.Copy(pdu, 0, frame, 7, pdu.Length);
			stream.Write(frame, 0, frame.Length);

			byte[] header = ReadExactly(stream, 7);
			int length = (header[4] << 8) | header[5];
			if (((header[0] << 8) | header[1]) != transactionId || header[2] != 0 || header[3] != 0)
				throw new IOException("Response does not match the request (transaction id or protocol id).");
			if (length < 2 || length > 254)
				throw new IOException("Bad MBAP length " + length + ".");
			return ReadExactly(stream, length - 1);
		}

		private static byte[] ReadExactly(Stream stream, int count)
		{
			byte[] buffer = new byte[count];
			for (int done = 0; done < count; )
			{
				int n = stream.Read(buffer, done, count - done);
				if (n <= 0)
					throw new IOException("Connection closed by the slave.");
				done += n;
			}
			return buffer;
		}

		internal override void Close() { client.Close(); }
	}

	internal abstract class SerialTransport : ModbusTransport
	{
		protected SerialPort port;

		protected SerialTransport(SerialPort port) { this.port = port; }

		public override int ReadTimeout { get { return port.ReadTimeout; } set { port.ReadTimeout = value; } }
		public override int WriteTimeout { get { return port.WriteTimeout; } set { port.WriteTimeout = value; } }

		internal override byte[] Transact(byte slave, byte[] pdu)
		{
			byte[] adu = new byte[pdu.Length + 1];
			adu[0] = slave;
			pdu.CopyTo(adu, 1);
			port.DiscardInBuffer();
			byte[] response = Exchange(adu);	// slave + PDU, checksum checked and removed
			if (response[0] != slave)
				throw new IOException("Response from slave " + response[0] + " instead of " + slave + ".");
			byte[] result = new byte[response.Length - 1];
			Array.Copy(response, 1, result, 0, result.Length);
			return result;
		}

		protected abstract byte[] Exchange(byte[] adu);

		internal override void Close() { port.Close(); }
	}

	internal class RtuTransport : SerialTransport
	{
		public RtuTransport(SerialPort port) : base(port) { }

		protected override byte[] Exchange(byte[] adu)
		{
			byte[] frame = new byte[adu.Length + 2];
			adu.CopyTo(frame, 0);
			ushort crc = Crc(adu, adu.Length);
			frame[adu.Length] = (byte)crc;
			frame[adu.Length + 1] = (byte)(crc >> 8);
			port.Write(frame, 0, frame.Length);

			// Slave and function, then: exception code, or byte count and data, or address and value.
			byte[] r = new byte[260];
			int got = 0;
			Fill(r, ref got, 2);
			int n = (r[1] & 0x80) != 0 ? 5 : r[1] > 4 ? 8 : 0;
			if (n == 0)
			{
				Fill(r, ref got, 3);
				n = 5 + r[2];
			}
			Fill(r, ref got, n);
			if (Crc(r, n - 2) != (r[n - 2] | (r[n - 1] << 8)))
				throw new IOException("Bad CRC in the response.");
			byte[] result = new byte[n - 2];
			Array.Copy(r, result, n - 2);
			return result;
		}

		private void Fill(byte[] buffer, ref int got, int total)
		{
			while (got < total)
				got += port.Read(buffer, got, total - got);
		}

		private static ushort Crc(byte[] data, int length)
		{
			ushort crc = 0xFFFF;
			for (int i = 0; i < length; i++)
			{
				crc ^= data[i];
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
			}
			return crc;
		}
	}

	internal class AsciiTransport : SerialTransport
	{
		public AsciiTransport(SerialPort port) : base(port) { }

		protected override byte[] Exchange(byte[] adu)
		{
			StringBuilder text = new StringBuilder(":");
			byte sum = 0;
			foreach (byte b in adu)
			{
				text.Append(b.ToString("X2"));
				sum += b;
			}
			text.Append(((byte)-sum).ToString("X2")).Append("\r\n");
			byte[] frame = Encoding.ASCII.GetBytes(text.ToString());
			port.Write(frame, 0, frame.Length);

			StringBuilder line = new StringBuilder();
			while (line.Length < 2 || line[line.Length - 2] != '\r' || line[line.Length - 1] != '\n')
			{
				if (line.Length > 520)
					throw new IOException("ASCII response too long.");
				line.Append((char)port.ReadByte());
			}
			if (line.Length < 9 || line[0] != ':' || line.Length % 2 != 1)
				throw new IOException("Bad ASCII response frame.");
			byte[] response = new byte[line.Length / 2 - 1];
			sum = 0;
			for (int i = 0; i < response.Length; i++)
			{
				response[i] = Convert.ToByte(line.ToString(1 + 2 * i, 2), 16);	// FormatException if not hex
				sum += response[i];
			}
			if (sum != 0)
				throw new IOException("Bad LRC in the response.");
			byte[] result = new byte[response.Length - 1];
			Array.Copy(response, result, result.Length);
			return result;
		}
	}
}
