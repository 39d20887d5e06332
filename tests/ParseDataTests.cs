/*
 * Checks how ParseData decodes GlVars.bitField and single output, input, error and status values
 * into GlVars fields. xUnit builds a new instance for each test, so the constructor runs before
 * every test: it sets the invariant culture, giving a dot for decimals and commas between
 * thousands, and zeroes bitField. The assembly attribute turns off parallel runs because every
 * test class shares the static GlVars.
 */
using System;
using System.Globalization;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GasDispenserStationTelemetric.Tests
{
    public class ParseDataTests
    {
        public ParseDataTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Array.Clear(GlVars.bitField, 0, GlVars.bitField.Length);
        }

        [Fact]
        public void ParseDataIN_ScalesTheRegisterBlock()
        {
            // The expected strings follow from these inputs: 7000 gives "0.7", 2005 gives "200.5",
            // 2150 gives "21.50", 125 gives 12.5 and 1850 gives "18.50".
            GlVars.bitField[0x00] = 7000;
            GlVars.bitField[0x04] = 2005;
            GlVars.bitField[0x08] = 2150;
            GlVars.bitField[0x0a] = 125;
            GlVars.bitField[0x0e] = 1850;
            // Registers 0x11 and 0x12 are both 1, so SUMkg_A fits 1 × 65536 + 1 = 65537, shown as
            // 655.37.
            GlVars.bitField[0x11] = 1;
            GlVars.bitField[0x12] = 1;
            GlVars.bitField[0x17] = 1;
            GlVars.bitField[0x19] = 5;
            GlVars.bitField[0x1a] = 1;
            GlVars.bitField[0x1b] = 0x0119;
            // Price 2500 reads as "25.00". Each amount equals volume times price: 10.50 × 25.00 =
            // 262.50 and 655.36 × 25.00 = 16384.00.
            GlVars.bitField[0x23] = 2500;
            GlVars.bitField[0x25] = 1050;
            GlVars.bitField[0x28] = 1;

            new ParseData().parseDataIN();

            Assert.Equal("0.7", GlVars.Density);
            Assert.Equal("200.5", GlVars.Pressure_A);
            Assert.Equal("21.50", GlVars.massTemperature_A);
            Assert.Equal(12.5m, GlVars.massFlowKG_A);
            Assert.Equal("18.50", GlVars.Temperature);
            Assert.Equal("655.37", GlVars.SUMkg_A);
            Assert.Equal("42,949,672.96", GlVars.SUMkg_B);
            Assert.Equal("65,541.25", GlVars.SUMnm3_A);
            Assert.Equal("25.00", GlVars.Price);
            Assert.Equal("10.50", GlVars.Volume_A);
            Assert.Equal("262.50", GlVars.Amount_A);
            Assert.Equal("655.36", GlVars.Volume_B);
            Assert.Equal("16384.00", GlVars.Amount_B);
        }

        [Fact]
        public void OutputRegister_MatchesValvesByMaskNotPosition()
        {
            ParseData parseData = new ParseData();
            // Flags are found by their detect masks. The call for 0x200 must set only the B medium
            // valve and clear the A flag set by the first call, so each call rewrites every output
            // flag.
            parseData.parseDataRegisterOutput(GlVars.mediumPressureValve_A_detect | GlVars.HEATER_detect);
            Assert.True(GlVars.mediumPressureValve_A);
            Assert.True(GlVars.HEATER);
            Assert.False(GlVars.mediumPressureValve_B);
            Assert.False(GlVars.lowPressureValve_B);

            parseData.parseDataRegisterOutput(0x200);
            Assert.True(GlVars.mediumPressureValve_B);
            Assert.False(GlVars.mediumPressureValve_A);
        }

        [Fact]
        public void InputRegister_ButtonsAndDoorsReadTrueWhenTheirBitIsClear()
        {
            // The calibration key is true when its bit is set. START, STOP and doors are true when
            // their bit is clear, so STOP_A reads false here and the untouched ones read true.
            new ParseData().parseDataRegisterInput(GlVars.keyOperationCalibration_detect | GlVars.STOP_A_detect);
            Assert.True(GlVars.keyOperationCalibration);
            Assert.False(GlVars.STOP_A);
            Assert.True(GlVars.START_A);
            Assert.True(GlVars.STOP_B);
            Assert.True(GlVars.DOORS);
        }

        [Fact]
        public void FlagTwoNozzle_FollowsTheLampsAndButtonsOfNozzleB()
        {
            // With only A's red lamp on and both of B's button bits set, nothing marks nozzle B as
            // present. Turning on B's green lamp makes flagTwoNozzle true.
            GlVars.bitField[0x02] = GlVars.columnRed_A_detect;
            GlVars.bitField[0x03] = GlVars.START_B_detect | GlVars.STOP_B_detect;
            ParseData parseData = new ParseData();
            parseData.parseDataIN();
            Assert.False(GlVars.flagTwoNozzle);

            GlVars.bitField[0x02] = GlVars.columnGreen_B_detect;
            parseData.parseDataIN();
            Assert.True(GlVars.flagTwoNozzle);
        }

        [Fact]
        public void ErrorAndStatusTexts_LowByteToNozzleAHighByteToB()
        {
            // Cleared first so the test can tell that a zero input still writes the texts.
            GlVars.ErrorA = null;
            GlVars.StatusB = null;
            ParseData parseData = new ParseData();
            parseData.parseDataRegisterERROR(0);
            parseData.parseDataRegisterSTATUS(0);
            Assert.Equal("Ошибок НЕТ.", GlVars.ErrorA);
            Assert.Equal("Ошибок НЕТ.", GlVars.ErrorB);
            Assert.Equal("Пистолет в ложементе - отпуска нет", GlVars.StatusA);
            Assert.Equal("Пистолет в ложементе - отпуска нет", GlVars.StatusB);

            // The low byte goes to nozzle A and the high byte to B: 0x03 and 0x02 are unknown
            // codes for A, while 0x0c and 0x30 give B's mass meter link error and dispensing
            // status.
            parseData.parseDataRegisterERROR(0x0c03);
            parseData.parseDataRegisterSTATUS(0x3002);
            Assert.Equal("Неизвесная ошибка!", GlVars.ErrorA);
            Assert.Equal("Ошибка связи с массметром!", GlVars.ErrorB);
            Assert.Equal("Неизвесный статус!", GlVars.StatusA);
            Assert.Equal("Идет отпуск", GlVars.StatusB);
        }
    }
}
