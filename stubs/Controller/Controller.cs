// Stand-in for the refrigeration controllers on the RS-485 bus: it serves a serial port as the
// controllers at the given addresses would, in Modbus RTU with the CRC-16 on every frame.
// 0x42 identify: nine registers for every type (see identify).
// 0x03 read holding registers; 0x06 write one register, answered with the echo.
// An address that it does not hold gets no answer. Registers are kept per address, so what is
// written shows in the next identify reply and the next read.
// Usage: dotnet run --project stubs/Controller -- <serial port> <address>:<type> ...
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace Rs485
{
    public class Controller
    {
        private readonly SerialPort port;
        private readonly Dictionary<byte, int> types = new Dictionary<byte, int>();
        private readonly Dictionary<byte, Dictionary<int, short>> registers = new Dictionary<byte, Dictionary<int, short>>();
        private Thread thread;
        private volatile bool running;

        public Controller(string portName)
        {
            port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One) { ReadTimeout = 50 };
        }

        public static void Main(string[] args)
        {
            Controller controller = new Controller(args[0]);
            for (int i = 1; i < args.Length; i++)
            {
                string[] unit = args[i].Split(':');
                controller.addUnit(byte.Parse(unit[0]), int.Parse(unit[1]));
            }
            controller.start();
            Console.WriteLine("Serving " + (args.Length - 1) + " controllers on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void addUnit(byte address, int type)
        {
            lock (registers)
            {
                types[address] = type;
                registers[address] = new Dictionary<int, short>();
            }
        }

        public void setRegister(byte address, int register, short value)
        {
            lock (registers)
            {
                registers[address][register] = value;
            }
        }

        public short getRegister(byte address, int register)
        {
            lock (registers)
            {
                short value;
                registers[address].TryGetValue(register, out value);
                return value;
            }
        }

        public void start()
        {
            port.Open();
            running = true;
            thread = new Thread(serve) { IsBackground = true };
            thread.Start();
        }

        public void stop()
        {
            running = false;
            thread.Join();
            port.Close();
        }

        private void serve()
        {
            List<byte> frame = new List<byte>();
            while (running)
            {
                try
                {
                    frame.Add((byte)port.ReadByte());
                }
                catch (TimeoutException)
                {
                    // A silent interval ends a frame, so a partial frame is dropped.
                    frame.Clear();
                    continue;
                }
                if (frame.Count < 2)
                {
                    continue;
                }
                int length = frame[1] == 0x42 ? 7 : (frame[1] == 0x03 || frame[1] == 0x06) ? 8 : 0;
                if (length == 0)
                {
                    frame.Clear();
                }
                else if (frame.Count == length)
                {
                    byte[] request = frame.ToArray();
                    frame.Clear();
                    ushort crc = Crc(request, request.Length - 2);
                    if (request[length - 2] == (byte)crc && request[length - 1] == (byte)(crc >> 8))
                    {
                        byte[] reply = answer(request);
                        if (reply != null)
                        {
                            port.Write(reply, 0, reply.Length);
                        }
                    }
                }
            }
        }

        private byte[] answer(byte[] request)
        {
            byte address = request[0];
            int register = request[2] << 8 | request[3];
            int value = request[4] << 8 | request[5];
            lock (registers)
            {
                if (!types.ContainsKey(address))
                {
                    return null;
                }
                switch (request[1])
                {
                    case 0x42:
                        return withCrc(address, 0x42, identify(address));
                    case 0x03:
                        short[] values = new short[value];
                        for (int i = 0; i < value; i++)
                        {
                            values[i] = getRegister(address, register + i);
                        }
                        return withCrc(address, 0x03, values);
                    default:
                        setRegister(address, register, (short)value);
                        return request;
                }
            }
        }

        /// <summary>
        /// Types 1 and 2: type, T1×10, T2×10, four setpoints, the status word and the relays word.
        /// Type 3: type, T1×10, T2×10, three setpoints, the alarm word and the fan and cooling word,
        /// then a zero.
        /// </summary>
        private short[] identify(byte address)
        {
            int type = types[address];
            int[] source;
            switch (type)
            {
                case 2:
                    source = new[] { 71, 72, 1, 2, 3, 4, 0x004B, 0x0A00 };
                    break;
                case 3:
                    source = new[] { 256, 257, 1024, 1025, 1038, 0x0014, 0x0015 };
                    break;
                default:
                    source = new[] { 256, 257, 1024, 1025, 1026, 1027, 0x0802, 0x0A00 };
                    break;
            }
            short[] values = new short[9];
            values[0] = (short)type;
            for (int i = 0; i < source.Length; i++)
            {
                values[i + 1] = getRegister(address, source[i]);
            }
            return values;
        }

        private static byte[] withCrc(byte address, byte function, short[] values)
        {
            byte[] reply = new byte[5 + 2 * values.Length];
            reply[0] = address;
            reply[1] = function;
            reply[2] = (byte)(2 * values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                reply[3 + 2 * i] = (byte)(values[i] >> 8);
                reply[4 + 2 * i] = (byte)values[i];
            }
            ushort crc = Crc(reply, reply.Length - 2);
            reply[reply.Length - 2] = (byte)crc;
            reply[reply.Length - 1] = (byte)(crc >> 8);
            return reply;
        }

        public static ushort Crc(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }
    }
}
