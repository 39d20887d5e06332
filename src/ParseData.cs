/*
 * Decodes the raw register array GlVars.bitField into readable values in GlVars. It scales
 * integers by fixed divisors, assembles multi-register counters from 16-bit words, unpacks bit
 * flags, and maps error and status codes to text for both nozzles. parseDataIN is the entry point
 * and walks the registers in a fixed order. The per-register helpers remember the last raw value
 * in instance fields, so a register that hasn't changed is not decoded again. Because that cache
 * lives in the instance, the same ParseData object has to be reused across polls for the skipping
 * to take effect.
 */
using System;

namespace GasDispenserStationTelemetric
{
    class ParseData
    {
        /// <summary>
        /// Last raw values seen, starting at 0. If the first input or output register read is 0,
        /// its decode is skipped and the flags keep their initial false values; the error and
        /// status paths avoid this with their null checks.
        /// </summary>
        private int oldRegisterInput = 0;
        private int oldRegisterOutput = 0;
        private int oldRegisterERROR = 0;
        private int oldRegisterSTATUS = 0;

        private decimal temperature;
        private decimal price;

        public void parseDataIN()
        {
            // Density is sent in ten-thousandths, e.g. 7000 becomes 0.7; the decimal separator
            // follows the current culture.
            GlVars.Density = Convert.ToString(Convert.ToDecimal(GlVars.bitField[0x00]) / 10000);
            // Convert.ToUInt16 throws OverflowException for values outside 0..65535. The same
            // applies to the input register on the next call.
            GlVars.LIGHT = Convert.ToUInt16(GlVars.bitField[0x01]);

            // Output and input flags are decoded here, before flagTwoNozzle below, because it
            // depends on them.
            parseDataRegisterOutput(GlVars.bitField[0x02]);
            parseDataRegisterInput(Convert.ToUInt16(GlVars.bitField[0x03]));

            // Pressure arrives in tenths: 253 becomes 25.3.
            GlVars.Pressure_A = Convert.ToString(Convert.ToDecimal(GlVars.bitField[0x04]) / 10);
            GlVars.Pressure_B = Convert.ToString(Convert.ToDecimal(GlVars.bitField[0x05]) / 10);
            GlVars.massDensity_A = Convert.ToString(Convert.ToDecimal(GlVars.bitField[0x06]));
            GlVars.massDensity_B = Convert.ToString(Convert.ToDecimal(GlVars.bitField[0x07]));
            // Hundredths shown with two fixed decimals: 1234 becomes "12.34" and 1200 becomes
            // "12.00".
            GlVars.massTemperature_A = String.Format("{0:0.00}", Convert.ToDecimal(GlVars.bitField[0x08]) / 100);
            GlVars.massTemperature_B = String.Format("{0:0.00}", Convert.ToDecimal(GlVars.bitField[0x09]) / 100);
            // Flow stays a decimal in tenths (e.g. 57 becomes 5.7) and is not turned into a
            // string.
            GlVars.massFlowKG_A = Convert.ToDecimal(GlVars.bitField[0x0a]) / 10;
            GlVars.massFlowKG_B = Convert.ToDecimal(GlVars.bitField[0x0b]) / 10;
            GlVars.massFlowVolume_A = Convert.ToString(Convert.ToDecimal(GlVars.bitField[0x0c]) / 10);
            GlVars.massFlowVolume_B = Convert.ToString(Convert.ToDecimal(GlVars.bitField[0x0d]) / 10);
            // The N2 format also adds group separators, e.g. 123456 becomes 1,234.56 under an
            // English culture.
            temperature = (Convert.ToDecimal(GlVars.bitField[0x0e]) / 100);
            GlVars.Temperature = String.Format("{0:N2}", temperature);

            parseDataRegisterERROR(GlVars.bitField[0x0f]);
            GlVars.VersionHardware = Convert.ToString(GlVars.bitField[0x10]);


            // A 48-bit mass total built from three 16-bit words, low at 0x11, middle at 0x12 and
            // high at 0x13. Each word is masked to 16 bits, and multiplying by 65536 shifts it up
            // 16 bits, so the parts don't overlap and the OR acts like addition. Example: low 16,
            // middle 1, high 0 gives 65552, which divided by 100 shows 655.52.
            long DataHighA = GlVars.bitField[0x13];
            long DataMidleA = GlVars.bitField[0x12];
            long DataLowA = GlVars.bitField[0x11];
            decimal valueA = (Convert.ToDecimal(((DataLowA & 0xffff) | ((DataMidleA & 0xffff) * 65536) | ((DataHighA & 0xffff) * 65536 * 65536)))) / 100;
            GlVars.SUMkg_A = String.Format("{0:N2}", valueA);


            // Same layout for nozzle B, at 0x15 to 0x17.
            long DataHighB = GlVars.bitField[0x17];
            long DataMidleB = GlVars.bitField[0x16];
            long DataLowB = GlVars.bitField[0x15];
            decimal valueB = (Convert.ToDecimal(((DataLowB & 0xffff) | ((DataMidleB & 0xffff) * 65536) | ((DataHighB & 0xffff) * 65536 * 65536)))) / 100;
            GlVars.SUMkg_B = String.Format("{0:N2}", valueB);


            // The volume total is a 32-bit integer part from two words plus hundredths taken from
            // the low byte of 0x1b. Example: low 5, high 1, hundredths 25 gives 65541 + 0.25 =
            // 65541.25. The byte can reach 255, so a hundredths value of 150 adds 1.50.
            long DataLowWordA = GlVars.bitField[0x19];
            long DataHighWordA = GlVars.bitField[0x1a];
            long DataHundredthsA = GlVars.bitField[0x1b];
            decimal valueAlong = Convert.ToDecimal((DataLowWordA & 0xffff) | ((DataHighWordA & 0xffff) * 65536));
            decimal valueAshort = (Convert.ToDecimal(DataHundredthsA & 0xff));
            decimal valueAfloat = valueAlong + (valueAshort / 100);
            GlVars.SUMnm3_A = String.Format("{0:N2}", valueAfloat);

            long DataLowWordB = GlVars.bitField[0x1c];
            long DataHighWordB = GlVars.bitField[0x1d];
            long DataHundredthsB = GlVars.bitField[0x1e];
            decimal valueBlong = Convert.ToDecimal((DataLowWordB & 0xffff) | ((DataHighWordB & 0xffff) * 65536));
            decimal valueBshort = (Convert.ToDecimal(DataHundredthsB & 0xff));
            decimal valueBfloat = valueBlong + (valueBshort / 100);
            GlVars.SUMnm3_B = String.Format("{0:N2}", valueBfloat);

            // Nozzle B counts as present when any of its lamp or button flags is set. These flags
            // may come from an earlier call if their registers haven't changed since.
            if (GlVars.columnRed_B || GlVars.columnGreen_B || GlVars.STOP_B || GlVars.START_B)
            {
                GlVars.flagTwoNozzle = true;
            }

            else
            {
                GlVars.flagTwoNozzle = false;
            }

            // Price comes in hundredths and is kept in a field, because both amounts below reuse
            // it.
            price = Convert.ToDecimal(GlVars.bitField[0x23]) / 100;
            GlVars.Price = String.Format("{0:0.00}", price);


            // Volume is a two-word value with the low word first (0x25, high at 0x26; for B 0x27
            // and 0x28) in hundredths. Example: low 1000, high 0 gives 10.00.
            decimal volume_A = (Convert.ToDecimal(((GlVars.bitField[0x25] & 0xffff) | ((GlVars.bitField[0x26] & 0xffff) * 65536)))) / 100;
            GlVars.Volume_A = String.Format("{0:0.00}", volume_A);
            decimal volume_B = (Convert.ToDecimal(((GlVars.bitField[0x27] & 0xffff) | ((GlVars.bitField[0x28] & 0xffff) * 65536)))) / 100;
            GlVars.Volume_B = String.Format("{0:0.00}", volume_B);
            // Amount is price times volume, e.g. 45.50 × 10.00 = 455.0000, which the format rounds
            // to two decimals: "455.00".
            decimal amount_A = price * volume_A;
            GlVars.Amount_A = String.Format("{0:0.00}", amount_A);
            decimal amount_B = price * volume_B;
            GlVars.Amount_B = String.Format("{0:0.00}", amount_B);

            parseDataRegisterSTATUS(GlVars.bitField[0x29]);
        }


        /// <summary>
        /// Re-decodes all fifteen output flags only when the raw value differs from the cached one,
        /// then stores the new value so the next identical poll is skipped.
        /// </summary>
        public void parseDataRegisterOutput(int Register)
        {
            if (Register != oldRegisterOutput)
            {
                GlVars.columnRed_A = parseDataRegister(Register, GlVars.columnRed_A_detect);
                GlVars.columnGreen_A = parseDataRegister(Register, GlVars.columnGreen_A_detect);
                GlVars.columnRed_B = parseDataRegister(Register, GlVars.columnRed_B_detect);
                GlVars.columnGreen_B = parseDataRegister(Register, GlVars.columnGreen_B_detect);
                GlVars.buzzer_A = parseDataRegister(Register, GlVars.buzzer_A_detect);
                GlVars.buzzer_B = parseDataRegister(Register, GlVars.buzzer_B_detect);
                GlVars.power_Massmetr = parseDataRegister(Register, GlVars.power_Massmetr_detect);
                GlVars.highPressureValve_A = parseDataRegister(Register, GlVars.highPressureValve_A_detect);
                GlVars.mediumPressureValve_A = parseDataRegister(Register, GlVars.mediumPressureValve_A_detect);
                GlVars.lowPressureValve_A = parseDataRegister(Register, GlVars.lowPressureValve_A_detect);
                GlVars.lowPressureValve_B = parseDataRegister(Register, GlVars.lowPressureValve_B_detect);
                GlVars.mediumPressureValve_B = parseDataRegister(Register, GlVars.mediumPressureValve_B_detect);
                GlVars.highPressureValve_B = parseDataRegister(Register, GlVars.highPressureValve_B_detect);
                GlVars.HEATER = parseDataRegister(Register, GlVars.HEATER_detect);
                GlVars.LIGHToutput = parseDataRegister(Register, GlVars.LIGHToutput_detect);
                oldRegisterOutput = Register;
            }
        }
        /// <summary>
        /// START, STOP and DOORS are negated, so they are true when their bit is clear. Example: a
        /// register of 0x08 gives START_A false and START_B true.
        /// </summary>
        public void parseDataRegisterInput(int Register)
        {
            if (Register != oldRegisterInput)
            {
                GlVars.START_A = !parseDataRegister(Register, GlVars.START_A_detect);
                GlVars.START_B = !parseDataRegister(Register, GlVars.START_B_detect);
                GlVars.STOP_A = !parseDataRegister(Register, GlVars.STOP_A_detect);
                GlVars.STOP_B = !parseDataRegister(Register, GlVars.STOP_B_detect);
                GlVars.keyOperationCalibration = parseDataRegister(Register, GlVars.keyOperationCalibration_detect);
                GlVars.DOORS = !parseDataRegister(Register, GlVars.DOORS_detect);
                oldRegisterInput = Register;
            }
        }
        /// <summary>
        /// The low byte is the nozzle A code and the high byte the nozzle B code: 0x0C02 gives ErrA
        /// 2 and ErrB 12. Division binds tighter than &amp;, so the high byte is (Register / 256)
        /// &amp; 0xff. The null checks force the first decode even when the raw value equals the
        /// cached 0.
        /// </summary>
        public void parseDataRegisterERROR(int Register)
        {
            if ((Register != oldRegisterERROR)||(GlVars.ErrorA == null)|| (GlVars.ErrorB == null))
            {
                GlVars.ErrA = Convert.ToByte((Register & 0x00ff));
                GlVars.ErrB = Convert.ToByte((Register / 256 & 0x00ff));
                detectDataRegisterERROR(GlVars.ErrA, 0x01);
                detectDataRegisterERROR(GlVars.ErrB, 0x02);
                oldRegisterERROR = Register;
            }
        }
        /// <summary>
        /// Maps an error code to its text; any code without a case gets the unknown-error text.
        /// Nozzle 1 writes ErrorA and nozzle 2 writes ErrorB, while any other value builds the text
        /// but stores nothing.
        /// </summary>
        public void detectDataRegisterERROR(byte ERROR, byte Nozzle)
        {
            string errorString;

            switch (ERROR)
            {
                case 0:
                    errorString = "Ошибок НЕТ.";
                    break;
                case 2:
                    errorString = "Ошибка связи с модулем расширения!";
                    break;
                case 4:
                    errorString = "Нет фазы клапанов!";
                    break;
                case 5:
                    errorString = "Oшибка контрольной суммы Eeprom!";
                    break;
                case 6:
                    errorString = "Потеря связи с ПК!";
                    break;
                case 10:
                    errorString = "Потеря связи с платой клавиатуры!";
                    break;
                case 11:
                    errorString = "Останов из-за низкой производительности!";
                    break;
                case 12:
                    errorString = "Ошибка связи с массметром!";
                    break;
                case 13:
                    errorString = "Ошибка статуса массметра!";
                    break;
                case 14:
                    errorString = "Ошибка CRC основной прошивки!";
                    break;
                case 16:
                    errorString = "Нет данных от FRAM!";
                    break;
                case 17:
                    errorString = "Нет платы управления датчиком давления!";
                    break;
                case 18:
                    errorString = "Датчик давления не подключен!";
                    break;
                case 26:
                    errorString = "Превышение давления при заправке!";
                    break;
                case 27:
                    errorString = "Превышение максимального расхода при заправке!";
                    break;
                case 28:
                    errorString = "Резкое падение давления!";
                    break;
                case 29:
                    errorString = "Cбой массметра (обнуление)!";
                    break;
                default:
                    errorString = "Неизвесная ошибка!";
                    break;
            }

            if (Nozzle == 0x01)
            {
                GlVars.ErrorA = errorString;
            }
            if (Nozzle == 0x02)
            {
                GlVars.ErrorB = errorString;
            }

        }

        /// <summary>
        /// Same byte split and first-time forcing as the error register, applied to the status
        /// register at 0x29.
        /// </summary>
        public void parseDataRegisterSTATUS(int Register)
        {
            if ((Register != oldRegisterSTATUS) || (GlVars.StatusA == null) || (GlVars.StatusB == null))
            {
                GlVars.StatA = Convert.ToByte((Register & 0x00ff));
                GlVars.StatB = Convert.ToByte((Register / 256 & 0x00ff));
                detectDataRegisterSTATUS(GlVars.StatA, 0x01);
                detectDataRegisterSTATUS(GlVars.StatB, 0x02);
                oldRegisterSTATUS = Register;
            }
        }
        /// <summary>
        /// Maps a status code to its text in the same way, with unlisted codes getting the
        /// unknown-status text. The case order (34 before 33) has no effect in a switch. Nozzle
        /// values other than 1 and 2 store nothing.
        /// </summary>
        public void detectDataRegisterSTATUS(byte STATUS, byte Nozzle)
        {
            string statusString;
            switch (STATUS)
            {
                case 0:
                    statusString = "Пистолет в ложементе - отпуска нет";
                    break;
                case 1:
                    statusString = "Пистолет в ложементе – несанкционированный отпуск";
                    break;
                case 16:
                    statusString = "Пистолет вынут из ложемента - отпуска нет";
                    break;
                case 17:
                    statusString = "Пистолет вынут из ложемента - несанкционированный отпуск";
                    break;
                case 32:
                    statusString = "Доза задана - отпуска нет. Пистолет вставлен в ложемент";
                    break;
                case 34:
                    statusString = "Доза задана - отпуска нет. Ожидание разрешения отпуска, заданного с БМУ, пистолет висит";
                    break;
                case 33:
                    statusString = "Доза задана - отпуска нет. Пистолет вынут из ложемента";
                    break;
                case 35:
                    statusString = "Доза задана - отпуска нет. Ожидание разрешения отпуска, заданного с БМУ, пистолет снят";
                    break;
                case 48:
                    statusString = "Идет отпуск";
                    break;
                case 64:
                    statusString = "Нормальное завершение. Отпуск завершен (или приостановлен)";
                    break;
                case 65:
                    statusString = "Перелив. Отпуск завершен (или приостановлен)";
                    break;
                case 68:
                    statusString = "Переполнение индикации. Отпуск завершен (или приостановлен)";
                    break;
                case 69:
                    statusString = "Таймаут крыльчатки. Отпуск завершен (или приостановлен)";
                    break;
                case 70:
                    statusString = "Останов по команде от АСОТ. Отпуск завершен (или приостановлен)";
                    break;
                case 71:
                    statusString = "Клиент повесил пистолет. Отпуск завершен (или приостановлен)";
                    break;
                case 72:
                    statusString = "Потеря связи с АСОТ. Отпуск завершен (или приостановлен)";
                    break;
                case 73:
                    statusString = "Потеря связи с платой расширения. Отпуск завершен (или приостановлен)";
                    break;
                case 74:
                    statusString = "Пропал канал 2-х фазного датчика в начале отпуска / пропала связь с массомером. Отпуск завершен (или приостановлен)";
                    break;
                case 75:
                    statusString = "Пропала фаза питания клапанов. Отпуск завершен (или приостановлен)";
                    break;
                case 76:
                    statusString = "Производительность ниже минимальной. Отпуск завершен (или приостановлен)";
                    break;
                case 77:
                    statusString = "Потеря связи с платой механических счетчиков и температурных датчиков. Отпуск завершен (или приостановлен)";
                    break;
                case 79:
                    statusString = "Потеря питания процессорной платы. Отпуск завершен (или приостановлен)";
                    break;
                case 80:
                    statusString = "Плата механических счетчиков – переполнен буфер литровых импульсов";
                    break;
                case 81:
                    statusString = "Слишком большая производительность (обрыв шланга?)";
                    break;
                case 82:
                    statusString = "Превышение аварийного давления";
                    break;
                case 83:
                    statusString = "Резкое падение давления";
                    break;
                case 84:
                    statusString = "Превышение давления - нормальное завершение";
                    break;
                case 85:
                    statusString = "Ошибка датчика давления";
                    break;
                case 86:
                    statusString = "ошибка датчика SIP (обратный счет/неверные показания)";
                    break;
                case 87:
                    statusString = "Останов по аварии от АСУ";
                    break;
                default:
                    statusString = "Неизвесный статус!";
                    break;
            }

            if (Nozzle == 0x01)
            {
                GlVars.StatusA = statusString;
            }
            if (Nozzle == 0x02)
            {
                GlVars.StatusB = statusString;
            }

        }

        /// <summary>
        /// Returns true only when every bit of detect is set in register. With the single-bit masks
        /// used here, that is a plain bit test, and a detect of 0 would always return true.
        /// </summary>
        public bool parseDataRegister(int register, int detect)
        {
            if ((register & detect) == detect)
            {
                return true;
            }
            else return false;
        }


    }
}
