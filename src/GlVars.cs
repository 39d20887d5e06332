/*
 * Holds the program's shared state as static fields: connection settings, UI flags, the raw
 * register array, the bit masks for two packed registers, and the decoded readings for nozzles A
 * and B. ParseData reads bitField and writes its decoded values back into these fields, so every
 * reader and writer works on the same single copy. The four image paths start out null and get
 * filled in only when calculateAddress runs, so it must be called before any of the fullPath
 * fields is read.
 */
using System.IO;

namespace GasDispenserStationTelemetric
{
    class GlVars
    {
        /// <summary>
        /// Relative paths are resolved by calculateAddress against the process's current working
        /// directory, not the executable's folder, so a different working directory gives different
        /// full paths.
        /// </summary>
        private const string pathGeneral2pGIF = @".\Resources\GIF";
        /// <summary>
        /// Null until calculateAddress has run.
        /// </summary>
        public static string fullPathGeneral2pGIF;
        private const string pathSecond2pGIF = @".\Resources\GIF";
        public static string fullPathSecond2pGIF;

        private const string pathGeneral2pPNG = @".\Resources\PNG\2P-3L_3.1_V.png";
        public static string fullPathGeneral2pPNG;
        private const string pathSecond2pPNG = @".\Resources\PNG\2P-3L_3.1-1.png";
        public static string fullPathSecond2pPNG;

        public static string IPAddress = "192.168.0.55";
        public static string Port = "2222";
        public static int PeriodModBusTCP = 500;

        public static bool buttonSetEnabled = true;
        public static bool buttonReSetEnabled = false;
        
        public static string Status = "ГЗК не подключена.";
        public static string StatusColor = "Black";

        public static bool flagAllowedModBus = false;

        public static string mode = "disconnect";
        /// <summary>
        /// Raw register values, one int per register. ParseData reads indexes up to 0x29, the last
        /// slot of this 42-entry array, so the length must not shrink below 42.
        /// </summary>
        public static int[] bitField = new int[42];
        public static int[] OLDbitField = new int[42];
        public static int PauseClouseSetIPport = 3;
        public static bool flagAllowed_PauseClouseSetIPport = true;
        public static bool flagPress_buttonReSet = false;
        public static bool flagTwoNozzle = true;
        public static int setDensityValue = 7000;
        public static bool flagAllowed_WriteDensity = false;
        public static bool flagLIGHTon = false;
        public static bool flagLIGHToff = false;

        public static string Density;
        public static int LIGHT;

        /// <summary>
        /// Masks for the packed output register, which ParseData reads from bitField[0x02]. Each
        /// mask is a single bit, and the bit numbers don't follow the declaration order (the nozzle
        /// A medium valve is bit 13 while the nozzle B medium valve is bit 9), so check the bit
        /// comment rather than the position in the list.
        /// </summary>
        public const int columnRed_A_detect = 0x01; //бит 0
        public const int columnGreen_A_detect = 0x02; //бит 1
        public const int columnRed_B_detect = 0x04; //бит 2
        public const int columnGreen_B_detect = 0x08; //бит 3
        public const int buzzer_A_detect = 0x10; //бит 4
        public const int buzzer_B_detect = 0x20; //бит 5
        public const int power_Massmetr_detect = 0x40; //бит 6
        public const int highPressureValve_A_detect = 0x100; //бит 8
        public const int mediumPressureValve_A_detect = 0x2000; //бит 13
        public const int lowPressureValve_A_detect = 0x400; //бит 10
        public const int lowPressureValve_B_detect = 0x800; //бит 11
        public const int mediumPressureValve_B_detect = 0x200; //бит 9
        public const int highPressureValve_B_detect = 0x1000; //бит 12
        public const int HEATER_detect = 0x4000; //бит 14
        public const int LIGHToutput_detect = 0x80; //бит 7

        /// <summary>
        /// Masks for the packed input register, bitField[0x03]. Some values repeat output masks
        /// (0x01, 0x80), but they are applied to a different register.
        /// </summary>
        public const int keyOperationCalibration_detect = 0x01; //бит 0
        public const int DOORS_detect = 0x80; //бит 7
        public const int START_A_detect = 0x08; //бит 3
        public const int START_B_detect = 0x40; //бит 6
        public const int STOP_A_detect = 0x02; //бит 1
        public const int STOP_B_detect = 0x10; //бит 4

        /// <summary>
        /// Output flags, rewritten by ParseData.parseDataRegisterOutput only when the output
        /// register changes; each is true when its mask bit is set.
        /// </summary>
        public static bool columnRed_A = false;
        public static bool columnGreen_A = false;
        public static bool columnRed_B = false;
        public static bool columnGreen_B = false;
        public static bool buzzer_A = false;
        public static bool buzzer_B = false;
        public static bool power_Massmetr = false;
        public static bool highPressureValve_A = false;
        public static bool mediumPressureValve_A = false;
        public static bool lowPressureValve_A = false;
        public static bool lowPressureValve_B = false;
        public static bool mediumPressureValve_B = false;
        public static bool highPressureValve_B = false;
        public static bool HEATER = false;
        public static bool LIGHToutput = false;


        /// <summary>
        /// Input flags. START, STOP and DOORS are stored inverted (true when their bit is clear),
        /// while keyOperationCalibration follows its bit directly.
        /// </summary>
        public static bool START_A = false;
        public static bool START_B = false;
        public static bool STOP_A = false;
        public static bool STOP_B = false;
        public static bool keyOperationCalibration = false;
        public static bool DOORS = false;


        /// <summary>
        /// Decoded readings kept as already formatted strings for display, except massFlowKG, which
        /// stays numeric.
        /// </summary>
        public static string Pressure_A;
        public static string Pressure_B;
        public static string massDensity_A;
        public static string massDensity_B;
        public static string massTemperature_A;
        public static string massTemperature_B;
        public static decimal massFlowKG_A;
        public static decimal massFlowKG_B;
        public static string massFlowVolume_A;
        public static string massFlowVolume_B;
        public static string Temperature;

        /// <summary>
        /// ErrA and ErrB are the low and high bytes of the error register. ErrorA and ErrorB hold
        /// their text and stay null until the first decode, which ParseData uses to force that
        /// decode.
        /// </summary>
        public static byte ErrA = 0;
        public static byte ErrB = 0;
        public static string ErrorA;
        public static string ErrorB;
        public static string VersionHardware;

        public static string SUMkg_A;
        public static string SUMkg_B;
        public static string SUMnm3_A;
        public static string SUMnm3_B;
        public static string Price;
        public static string Amount_A;
        public static string Amount_B;
        public static string Volume_A;
        public static string Volume_B;

        /// <summary>
        /// Same split for the status register: StatA is the low byte and StatB the high byte, with
        /// StatusA and StatusB holding their text.
        /// </summary>
        public static byte StatA = 0;
        public static byte StatB = 0;
        public static string StatusA;
        public static string StatusB;

        public static int countELEMENTvisible = 0;

        /// <summary>
        /// Turns the four relative resource paths into absolute ones. Both GIF constants name the
        /// same folder, so the two GIF results are equal.
        /// </summary>
        public static void calculateAddress()
        {
            fullPathGeneral2pGIF = Path.GetFullPath(pathGeneral2pGIF);
            fullPathSecond2pGIF = Path.GetFullPath(pathSecond2pGIF);
            fullPathGeneral2pPNG = Path.GetFullPath(pathGeneral2pPNG);
            fullPathSecond2pPNG = Path.GetFullPath(pathSecond2pPNG);
        }
    }
}
