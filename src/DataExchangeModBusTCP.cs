using System;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;

namespace GasDispenserStationTelemetric
{
    /// <summary>
    /// ModBus TCP client of the controller at GlVars.IPAddress:GlVars.Port. The connection is opened
    /// by the first read and kept until Disconnect or a failed read; a failure is thrown to the
    /// caller.
    /// </summary>
    class DataExchangeModBusTCP
    {
        private const int timeout = 1000;
        private const int registerCount = 42;

        private TcpClient client;
        private NetworkStream stream;

        /// <summary>
        /// Reads holding registers 0x00 to 0x29 of unit 1 (function 0x03) into GlVars.bitField.
        /// </summary>
        public void ReadRegisters()
        {
            try
            {
                if (client == null)
                {
                    client = new TcpClient();
                    IAsyncResult connecting = client.BeginConnect(GlVars.IPAddress, Convert.ToInt32(GlVars.Port), null, null);
                    if (!connecting.AsyncWaitHandle.WaitOne(timeout))
                    {
                        throw new TimeoutException("ГЗК не отвечает.");
                    }
                    client.EndConnect(connecting);
                    stream = client.GetStream();
                    stream.ReadTimeout = timeout;
                    stream.WriteTimeout = timeout;
                }

                // MBAP header (transaction 1, protocol 0, 6 bytes follow, unit 1), then function
                // 0x03, start address 0x0000 and the register count.
                byte[] request = { 0, 1, 0, 0, 0, 6, 1, 0x03, 0, 0, 0, registerCount };
                stream.Write(request, 0, request.Length);

                byte[] header = readExactly(9);
                if (header[7] == 0x83)
                {
                    throw new IOException("ГЗК ответила исключением ModBus " + header[8] + ".");
                }
                if (header[7] != 0x03 || header[8] != registerCount * 2)
                {
                    throw new IOException("Неверный ответ ГЗК.");
                }
                byte[] data = readExactly(registerCount * 2);
                for (int i = 0; i < registerCount; i++)
                {
                    GlVars.bitField[i] = (data[2 * i] << 8) | data[2 * i + 1];
                }
            }
            catch (Exception)
            {
                Disconnect();
                throw;
            }
        }

        public void Disconnect()
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
        }

        private byte[] readExactly(int count)
        {
            byte[] buffer = new byte[count];
            for (int offset = 0; offset < count;)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read == 0)
                {
                    throw new IOException("Неполный ответ ГЗК.");
                }
                offset += read;
            }
            return buffer;
        }
    }
}
