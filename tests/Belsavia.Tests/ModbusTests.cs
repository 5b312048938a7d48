/*
 * Tests Modbus against simulated controllers on a virtual serial line. The fixture links two ptys
 * with socat, serves one end with Rs485.Controller units and opens the program's static port
 * Modbus.sp on the other; each test sets registers in the simulator, calls a Modbus read or write
 * and checks the resulting Device. IClassFixture shares one fixture for the whole class, so the
 * port, the simulator's registers and the static device list carry over from test to test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Xunit;

namespace Belsavia.Tests
{
    /// <summary>
    /// The program's COM port is one end of a socat pty pair; the controller stand-in serves the
    /// other end with a type 1 controller at address 1, a type 2 at 2 and a type 3 at 3.
    /// </summary>
    public class MagistralaFixture : IDisposable
    {
        public readonly Rs485.Controller Sterowniki;
        private readonly Process socat;

        public MagistralaFixture()
        {
            string katalog = Directory.CreateTempSubdirectory().FullName;
            socat = Process.Start("socat", "pty,raw,echo=0,link=" + katalog + "/A pty,raw,echo=0,link=" + katalog + "/B");
            // Waits at most 100 × 50 ms = 5 s for socat to create both links.
            for (int i = 0; i < 100 && !(File.Exists(katalog + "/A") && File.Exists(katalog + "/B")); i++)
            {
                Thread.Sleep(50);
            }
            Sterowniki = new Rs485.Controller(katalog + "/B");
            for (byte adres = 1; adres <= 3; adres++)
            {
                Sterowniki.addUnit(adres, adres);
            }
            Sterowniki.start();
            // The device list is static, so it is reset here before any test reads it.
            DeviceRepository.setDeviceList(new List<Device>());
            Assert.True(new Modbus().Otworz(katalog + "/A", 9600, 8, Parity.None, StopBits.One));
        }

        public void Dispose()
        {
            Modbus.sp.Close();
            Sterowniki.stop();
            socat.Kill();
        }
    }

    public class ModbusTests : IClassFixture<MagistralaFixture>
    {
        private readonly Rs485.Controller sterowniki;
        private readonly Modbus modbus = new Modbus();

        public ModbusTests(MagistralaFixture magistrala)
        {
            sterowniki = magistrala.Sterowniki;
        }

        private static Device urzadzenie(int id)
        {
            Device device = new Device();
            device.setId(id);
            return device;
        }

        [Fact]
        public void skanowanie_znajduje_adresy_sterownikow()
        {
            // A present address comes back as its number in text, an empty one as "error_modbus".
            Assert.Equal("1", modbus.scanPort(1, 42, 1));
            Assert.Equal("3", modbus.scanPort(3, 42, 1));
            Assert.Equal("error_modbus", modbus.scanPort(9, 42, 1));
        }

        [Fact]
        public void odczyt_sterownika_typu_1()
        {
            // Temperatures and set points are signed registers in tenths of a degree: -45 reads as
            // -4.5, 123 as 12.3, 45 as 4.5.
            sterowniki.setRegister(1, 256, -45);
            sterowniki.setRegister(1, 257, 123);
            sterowniki.setRegister(1, 1024, 45);
            sterowniki.setRegister(1, 1025, 25);
            sterowniki.setRegister(1, 1026, 15);
            sterowniki.setRegister(1, 1027, 5);
            sterowniki.setRegister(1, 0x0802, 0x01);
            sterowniki.setRegister(1, 0x0A00, 0x0A);

            Device device = modbus.identyfiDevice(urzadzenie(1));
            Assert.Equal(1, device.getTyp());
            Assert.Equal(-4.5, device.getTemp1());
            Assert.Equal(12.3, device.getTemp2());
            Assert.Equal(4.5, device.getOnTempCoolingMode());
            Assert.Equal(2.5, device.getOffTempCoolingMode());
            Assert.Equal(1.5, device.getOnTempHeatingMode());
            Assert.Equal(0.5, device.getOffTempHeatingMode());
            Assert.Equal(1, device.getErrorT1());
            Assert.Equal(1, device.getAlarmRelay());
            Assert.Equal(1, device.getFan());
            Assert.Equal(1, device.getCoolingOn());
            Assert.Equal(0, device.getHeatingMode());
            Assert.True(device.getOnline());
        }

        [Fact]
        public void odczyt_sterownika_typu_2()
        {
            // Type 2 keeps the two temperatures at 71 and 72 and the set point and hysteresis at 1
            // and 2, again in tenths: 50 reads as 5.0, 35 as 3.5.
            sterowniki.setRegister(2, 71, 50);
            sterowniki.setRegister(2, 72, -10);
            sterowniki.setRegister(2, 1, 35);
            sterowniki.setRegister(2, 2, 15);
            sterowniki.setRegister(2, 0x004B, 0x10);
            sterowniki.setRegister(2, 0x0A00, 0x0D);

            Device device = modbus.identyfiDevice(urzadzenie(2));
            Assert.Equal(2, device.getTyp());
            Assert.Equal(5.0, device.getTemp1());
            Assert.Equal(-1.0, device.getTemp2());
            Assert.Equal(3.5, device.getSettingTemp());
            Assert.Equal(1.5, device.getHysteresis());
            Assert.Equal(1, device.Alarm.getAlarm1());
            Assert.Equal(1, device.getAlarmRelay());
            Assert.Equal(1, device.getCompressorRelay());
            Assert.Equal(0, device.getCompressorDelay());
            Assert.Equal(1, device.getFan());
            Assert.Equal(1, device.getColdRoomLightRelay());
            Assert.True(device.getOnline());
        }

        [Fact]
        public void odczyt_sterownika_typu_3()
        {
            // Type 3 uses 256 for the temperature and 1024 and 1025 for the cooling on and off
            // points: 21 reads as 2.1.
            sterowniki.setRegister(3, 256, 21);
            sterowniki.setRegister(3, 1024, 45);
            sterowniki.setRegister(3, 1025, 35);
            sterowniki.setRegister(3, 0x0014, 0x10);
            sterowniki.setRegister(3, 0x0015, 0x05);

            Device device = modbus.identyfiDevice(urzadzenie(3));
            Assert.Equal(3, device.getTyp());
            Assert.Equal(2.1, device.getTemp1());
            Assert.Equal(4.5, device.getOnTempCoolingMode());
            Assert.Equal(3.5, device.getOffTempCoolingMode());
            Assert.Equal(1, device.Alarm.getAlarm1());
            Assert.Equal(1, device.getAlarmRelay());
            Assert.Equal(1, device.getFan());
            Assert.Equal(1, device.getCoolingOn());
            Assert.True(device.getOnline());
        }

        [Fact]
        public void zapis_nastawy_widac_w_nastepnym_odczycie()
        {
            Device device = urzadzenie(1);
            modbus.WyslijFn6(device, 1024, 55);
            Assert.True(device.getOnline());
            Assert.Equal(55, sterowniki.getRegister(1, 1024));
            // The write reaches the simulator's register, and the next read shows it scaled: 55
            // becomes 5.5.
            Assert.Equal(5.5, modbus.identyfiDevice(device).getOnTempCoolingMode());

            // With the port closed the write fails; the test reaches the assertion after the try
            // only if WyslijFn6 does not throw, and the device must then be offline. The finally
            // reopens the shared port for the tests that follow.
            Modbus.sp.Close();
            try
            {
                modbus.WyslijFn6(device, 1024, 65);
            }
            finally
            {
                Modbus.sp.Open();
            }
            Assert.False(device.getOnline());
        }

        [Fact]
        public void zmienione_urzadzenie_zastepuje_wpis_na_liscie()
        {
            DeviceRepository.setDeviceList(new List<Device> { urzadzenie(1), urzadzenie(2) });
            Device zmienione = urzadzenie(2);
            DeviceRepository.updateDeviceList(zmienione);
            // Same checks the reference: the entry with id 2 is replaced by the new object, not
            // updated in place.
            Assert.Same(zmienione, DeviceRepository.findProductById(2));
        }

        [Fact]
        public void brak_odpowiedzi_liczy_bledy_i_zostawia_offline()
        {
            Device device = urzadzenie(9);
            device.setErrorStep(0);
            // No controller answers at address 9, so the read counts one error, from 0 to 1, and
            // leaves the device offline.
            modbus.identyfiDevice(device);
            Assert.Equal(1, device.getErrorStep());
            Assert.False(device.getOnline());
        }

        [Fact]
        public void dekodowanie_bledow_czujnikow_i_liczb_ze_znakiem()
        {
            // For device 2 and register 0x004B, the bytes 0x00, 0x09 give the sensor codes 999 and
            // 998 and a set alarm relay.
            Device device = modbus.readBitValue(0x00, 0x09, urzadzenie(2), 0x004B);
            Assert.Equal(999, device.getTemp1());
            Assert.Equal(998, device.getTemp2());
            Assert.Equal(1, device.getAlarmRelay());

            // The two bytes are a big-endian signed 16-bit number: 0xFF38 is 65336 − 65536 = −200,
            // and 0x8000 is the lowest value, −32768.
            Assert.Equal(-200, modbus.HexToBit(new byte[] { 0xFF, 0x38 }, 0, 1));
            Assert.Equal(-32768, modbus.HexToBit(new byte[] { 0x80, 0x00 }, 0, 1));
        }
    }
}
