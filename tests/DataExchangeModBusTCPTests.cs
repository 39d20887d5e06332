/*
 * Runs DataExchangeModBusTCP against real TCP endpoints. A ControllerStandIn process covers normal
 * reads and an exception answer; an unused port and a listener that never replies cover failures.
 * Each test sets GlVars.IPAddress and GlVars.Port before reading, the only way the tests give the
 * endpoint.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace GasDispenserStationTelemetric.Tests
{
    public class DataExchangeModBusTCPTests
    {
        [Fact]
        public void ReadRegisters_FillsBitFieldThatParseDataDecodes()
        {
            // 42 registers cover addresses 0x00 through 0x29.
            int[] registers = new int[42];
            // ParseData is expected to show 7000 as "0.7" density.
            registers[0x00] = 7000;
            // Checked raw afterwards, showing that a value above 32767 arrives as 50000.
            registers[0x11] = 50000;
            // High byte 0x30 is the nozzle B status that ParseDataTests also expects to read as
            // dispensing in progress.
            registers[0x29] = 0x3010;
            using (ControllerStandIn controller = new ControllerStandIn(registers))
            {
                GlVars.IPAddress = "127.0.0.1";
                GlVars.Port = controller.Port.ToString();
                DataExchangeModBusTCP dataExchangeModBusTCP = new DataExchangeModBusTCP();
                ParseData parseData = new ParseData();

                dataExchangeModBusTCP.ReadRegisters();
                parseData.parseDataIN();
                Assert.Equal("0.7", GlVars.Density);
                Assert.Equal(50000, GlVars.bitField[0x11]);
                Assert.Equal("Идет отпуск", GlVars.StatusB);

                // A short register file makes the stand-in answer with an exception; the next read
                // reconnects and sees the file as it is then.
                controller.WriteRegisters(new int[10]);
                // A 10-register file is too short for the requested block. The read fails with
                // ModBus exception code 2, illegal data address, in the message.
                IOException exception = Assert.Throws<IOException>(() => dataExchangeModBusTCP.ReadRegisters());
                Assert.Contains("исключением ModBus 2", exception.Message);

                registers[0x00] = 6500;
                controller.WriteRegisters(registers);
                // The same instance reads again after the failure and sees the updated file.
                dataExchangeModBusTCP.ReadRegisters();
                Assert.Equal(6500, GlVars.bitField[0x00]);
                dataExchangeModBusTCP.Disconnect();
            }
        }

        [Fact]
        public void ReadRegisters_ThrowsWhenNothingListensOrNothingAnswers()
        {
            GlVars.IPAddress = "127.0.0.1";
            // Nothing listens on a port FreePort has just released, so the connect fails with a
            // SocketException.
            GlVars.Port = ControllerStandIn.FreePort().ToString();
            DataExchangeModBusTCP dataExchangeModBusTCP = new DataExchangeModBusTCP();
            Assert.Throws<SocketException>(() => dataExchangeModBusTCP.ReadRegisters());

            // This listener accepts connections but never answers, so the read fails with an
            // IOException instead.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            GlVars.Port = ((IPEndPoint)silent.LocalEndpoint).Port.ToString();
            Assert.Throws<IOException>(() => dataExchangeModBusTCP.ReadRegisters());
            silent.Stop();
        }
    }
}
