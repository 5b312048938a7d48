/*
 * Reads and writes device registers through the Modbus object that DeviceRepository.getModbus()
 * returns on each call. Setters take a value from the Device, multiply decimal quantities by 10,
 * cast the result to short and send it with WyslijFn6. Getters read with WyslijFn3, divide by 10,
 * and fall back to the Device's cached value when the reply is the string "error_modbus".
 * Exceptions from the Modbus calls are caught and printed to the console rather than passed on. A
 * static operation string is shared by every instance through setOperation and getOperation, and
 * scanCom polls slave IDs while updating a progress dialog.
 */
using FontAwesome.WPF;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;

namespace Belsavia
{
    class ModbusService
    {
        /// <summary>
        /// Static, so every instance and every caller of setOperation see the same value; it starts
        /// as "read_default" and no member here reads it except getOperation.
        /// </summary>
        public static string operation = "read_default";

        /// <summary>
        /// Writes the setpoint to register 1 in tenths, so 4.5 is sent as 45. The cast truncates
        /// toward zero: 4.56 becomes 45 and -2.35 becomes -23. Values whose tenfold lies outside
        /// the short range (above 3276.7 or below -3276.8) don't fit. A failed write is only
        /// printed, so the caller gets no sign of it.
        /// </summary>
        public void setSettingTemp(Device device)
        {
            try
            {
                DeviceRepository.getModbus().WyslijFn6(device, 1, (short)(device.getSettingTemp() * 10));
                Console.WriteLine("device.getSettingTemp(): "+device.getSettingTemp());
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek setSettingTemp: " + error.Message);
            }                
        }

        /// <summary>
        /// Same tenfold scaling as setSettingTemp, sent to register 2; getHysteresis reads it back
        /// and divides by 10.
        /// </summary>
        public void setHysteresis(Device device)
        {
            try
            {
                DeviceRepository.getModbus().WyslijFn6(device, 2,(short)(device.getHysteresis() * 10));
                Console.WriteLine("device.getHysteresis(): " + device.getHysteresis());
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek setSettingTemp: " + error.Message);
            }
        }

        /// <summary>
        /// Register 3 in tenths; getMax reads the same register.
        /// </summary>
        public void setMax(Device device)
        {
            try{ DeviceRepository.getModbus().WyslijFn6(device, 3, (short)(device.getMax() * 10)); }
            catch (Exception error) { Console.WriteLine("Wyjątek setMax: " + error.Message); }
        }

        /// <summary>
        /// Register 4 in tenths; getMin reads the same register.
        /// </summary>
        public void setMin(Device device)
        {
            try { DeviceRepository.getModbus().WyslijFn6(device, 4, (short)(device.getMin() * 10)); }
            catch (Exception error) { Console.WriteLine("Wyjątek setMin: " + error.Message); }
        }

        /// <summary>
        /// Writes register 15 for every device type, while getAlarmUp reads 1043 for type 1 and 15
        /// for type 2; setUpperLimitAlarm is the method that writes 1043.
        /// </summary>
        public void setAlarmUp(Device device)
        {
            try
            {
                DeviceRepository.getModbus().WyslijFn6(device, 15, (short)(device.getAlarmUp() * 10));
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek setAlarmUp: " + error.Message);
            }
        }

        /// <summary>
        /// Writes register 10 for every device type, while getAlarmDown reads 1044 for type 1 and
        /// 10 for type 2; setLowerLimitAlarm writes 1044.
        /// </summary>
        public void setAlarmDown(Device device)
        {
            try { DeviceRepository.getModbus().WyslijFn6(device, 10, (short)(device.getAlarmDown() * 10)); }
            catch (Exception error) { Console.WriteLine("Wyjątek setAlarmDown: " + error.Message); }
        }

        public void setDefrostEK(Device device)
        {
            try {
                // When getOnDefrost reports true, defrosting is set to 0. The next line asks
                // getOnDefrost again and sets 1 when it reports false. Whatever getDefrosting then
                // holds is written to register 2560 unscaled, so the value sent is the inverse of
                // the flag as long as setDefrosting leaves that flag alone.
                if (device.getOnDefrost()) { device.setDefrosting(0); }
                if (!device.getOnDefrost()) { device.setDefrosting(1); }
                 DeviceRepository.getModbus().WyslijFn6(device, 2560,(short)device.getDefrosting()); }
            catch (Exception error) { Console.WriteLine("Wyjątek setSettingTemp: " + error.Message); }
        }

        /// <summary>
        /// Registers 1024 to 1027 pair with the getters of the same names: a value of 12.3 is sent
        /// as 123 and read back as 12.3.
        /// </summary>
        public void setOnTempCoolingMode(Device device)
        {
            try
            {
                DeviceRepository.getModbus().WyslijFn6(device, 1024, (short)(device.getOnTempCoolingMode() * 10));
                Console.WriteLine("device.getOnTempCoolingMode(): " + device.getOnTempCoolingMode());
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek setAlarmUp: " + error.Message);
            }
        }

        public void setOffTempCoolingMode(Device device)
        {
            try
            {
                DeviceRepository.getModbus().WyslijFn6(device, 1025, (short)(device.getOffTempCoolingMode() * 10));
                Console.WriteLine("device.getOffTempCoolingMode(): " + device.getOffTempCoolingMode());
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek setAlarmUp: " + error.Message);
            }
        }

        public void setOnTempHeatingMode(Device device)
        {
            try
            {
                DeviceRepository.getModbus().WyslijFn6(device, 1026, (short)(device.getOnTempHeatingMode() * 10));
                Console.WriteLine("device.getOnTempHeatingMode(): " + device.getOnTempHeatingMode());
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek setAlarmUp: " + error.Message);
            }
        }

        public void setOffTempHeatingMode(Device device)
        {
            try
            {
                DeviceRepository.getModbus().WyslijFn6(device, 1027, (short)(device.getOffTempHeatingMode() * 10));
                Console.WriteLine("device.getOffTempHeatingMode(): " + device.getOffTempHeatingMode());
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek setAlarmUp: " + error.Message);
            }
        }

        public void setOverTempAlarm(Device device)
        {
            try
            {
                DeviceRepository.getModbus().WyslijFn6(device, 1038, (short)(device.getOverTempAlarm() * 10));
                Console.WriteLine("device.getOverTempAlarm(): " + device.getOverTempAlarm());
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek setAlarmUp: " + error.Message);
            }
        }

        /// <summary>
        /// Sent without the tenfold scaling used by the other setters.
        /// </summary>
        public void setTempAlarmMode(Device device)
        {
            try
            {
                DeviceRepository.getModbus().WyslijFn6(device, 1045, (short)device.getTempAlarmMode());
                Console.WriteLine("device.getTempAlarmMode(): " + device.getTempAlarmMode());
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek setAlarmUp: " + error.Message);
            }
        }

        /// <summary>
        /// Register 1043 in tenths; getAlarmUp reads this register for type 1 devices.
        /// </summary>
        public void setUpperLimitAlarm(Device device)
        {
            try
            {
                DeviceRepository.getModbus().WyslijFn6(device, 1043, (short)(device.getUpperLimitAlarmValue() * 10));
                Console.WriteLine("device.getUpperLimitAlarmValue(): " + device.getUpperLimitAlarmValue());
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek setAlarmUp: " + error.Message);
            }
        }

        /// <summary>
        /// Register 1044 in tenths; getAlarmDown reads this register for type 1 devices.
        /// </summary>
        public void setLowerLimitAlarm(Device device)
        {
            try
            {
                DeviceRepository.getModbus().WyslijFn6(device, 1044, (short)(device.getLowerLimitAlarmValue() * 10));
                Console.WriteLine("device.getLowerLimitAlarmValue(): " + device.getLowerLimitAlarmValue());
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek setAlarmUp: " + error.Message);
            }
        }

        public static void setOperation(string Operation)
        {
            operation = Operation;
        }

        public static string getOperation()
        {
            return operation;
        }

        public int getSlaveId(Device device)
        {
            // 9999 is returned when the read or the conversion throws. An "error_modbus" reply is
            // not checked for here: Convert.ToInt32 throws FormatException on it, which is caught,
            // so the result is again 9999.
            int slaveId = 9999;
            try {  slaveId =  Convert.ToInt32(DeviceRepository.getModbus().WyslijFn3(device, 42, 1));  }
            catch (Exception error) { Console.WriteLine("Wyjątek getAlarmDown: " + error.Message); }
            return slaveId;      
        }

        /// <summary>
        /// The value parameter is not used. A read of 45 returns 4.5. If WyslijFn3 returns
        /// "error_modbus", the cached device value, already in degrees, is returned instead.
        /// </summary>
        public double getSettingTemp(Device device,double value)
        {
            string temp = "0";
            try {
                 temp =  DeviceRepository.getModbus().WyslijFn3(device, 1, 1);
                if (temp.Equals("error_modbus")) { return device.getSettingTemp(); }
            }
            catch (Exception error) { Console.WriteLine("Wyjątek getSettingTemp: " + error.Message); }           
            return Convert.ToDouble(temp)/10;
        }

        public double getHysteresis(Device device)
        {
            string temp ="0"; 
            try {
                temp=  DeviceRepository.getModbus().WyslijFn3(device, 2, 1);
                if (temp.Equals("error_modbus")) { return device.getHysteresis(); }
            }
            catch (Exception error) { Console.WriteLine("Wyjątek getMax: " + error.Message); }
            // A read of 5 returns 0.5.
            return Convert.ToDouble(temp) / 10;
        }

        public double getMax(Device device)
        {
            string temp = "0";
            try {
                 temp =  DeviceRepository.getModbus().WyslijFn3(device, 3, 1);
                if (temp.Equals("error_modbus")) { return device.getMax(); }
            }
            catch (Exception error) { Console.WriteLine("Wyjątek getMax: " + error.Message); }
            return Convert.ToDouble(temp) / 10;
        }
        public double getMin(Device device)
        {
            string temp = "0";
            try { temp =  DeviceRepository.getModbus().WyslijFn3(device, 4, 1);
                if (temp.Equals("error_modbus")) { return device.getMin(); }
            }
            catch (Exception error) { Console.WriteLine("Wyjątek getMin: " + error.Message); }
            return Convert.ToDouble(temp) / 10;
        }

        public double getAlarmUp(Device device)
        {
            string temp = "0";
            try {
               Modbus modbus =  DeviceRepository.getModbus();
               // Only types 1 and 2 trigger a read. For any other type temp stays "0" and 0 is
               // returned, not the cached alarm value.
               if(device.getTyp()==1) { temp =   modbus.WyslijFn3(device, 1043, 1); }
                if (device.getTyp() == 2) { temp = modbus.WyslijFn3(device, 15, 1); }
                if (temp.Equals("error_modbus")) { return device.getAlarmUp(); }
            }
            catch (Exception error) { Console.WriteLine("Wyjątek getAlarmUp: " + error.Message); }
            return Convert.ToDouble(temp) / 10;
        }           

        public double getAlarmDown(Device device)
        {
            string temp = "0";
            try { 
                Modbus modbus = DeviceRepository.getModbus();
                // Register choice mirrors getAlarmUp: 1044 for type 1 and 10 for type 2, with 0
                // for other types.
                if(device.getTyp()==1) { temp = modbus.WyslijFn3(device, 1044, 1); }
                if(device.getTyp()==2) { temp = modbus.WyslijFn3(device, 10, 1);  }
                if (temp.Equals("error_modbus")) { return device.getAlarmDown(); }
            }
            catch (Exception error) { Console.WriteLine("Wyjątek getAlarmDown: " + error.Message); }
            return Convert.ToDouble(temp) / 10;          
        }

        public double getTemp1(Device device)
        {
            string temp = "0";
            try
            {
               Modbus modbus =  DeviceRepository.getModbus();
                // Register 256 for type 1 and 71 for type 2; a reading of 215 returns 21.5, and
                // other types return 0.
                if (device.getTyp() == 1) { temp = modbus.WyslijFn3(device, 256, 1); Console.WriteLine("temp: " + temp); }
                if (device.getTyp() == 2) { temp = modbus.WyslijFn3(device, 71, 1); }
                if (temp.Equals("error_modbus")) { return device.getTemp1(); }
            }
            catch (Exception error) { Console.WriteLine("Wyjątek getTemp1: " + error.Message); }          
            return Convert.ToDouble(temp) / 10;
        }

        public void getRelayOutputStatus(Device device)
        {
            try { DeviceRepository.getModbus().WyslijFn3(device, 73, 1);  }
            catch (Exception error) { Console.WriteLine("Wyjątek getRelayOutputStatus: " + error.Message); }
        }

        public void getAlarmStatus(Device device)
        {
            try { DeviceRepository.getModbus().WyslijFn3(device, 75, 1); }
            catch (Exception error) { Console.WriteLine("Wyjątek getAlarmStatus: " + error.Message); }
        }

        public double getOnTempCoolingMode(Device device)
        {
            string temp ="0";
            try
            {
              temp =  DeviceRepository.getModbus().WyslijFn3(device, 1024, 1);
                if (temp.Equals("error_modbus")) { return device.getOnTempCoolingMode(); }
            }
            catch (Exception error) { Console.WriteLine("Wyjątek getOnTempCoolingMode: " + error.Message);
            }
            return Convert.ToDouble(temp) / 10;
        }

        public double getOffTempCoolingMode(Device device)
        {
            string temp = "0";
            try
            {
              temp =  DeviceRepository.getModbus().WyslijFn3(device, 1025, 1);
                if (temp.Equals("error_modbus")) { return device.getOffTempCoolingMode(); }
            }
            catch (Exception error) { Console.WriteLine("Wyjątek getOffTempCoolingMode: " + error.Message); }
            return Convert.ToDouble(temp) / 10;
        }

        public double getOnTempHeatingMode(Device device)
        {
            string temp = "0";
            try
            {
              temp = DeviceRepository.getModbus().WyslijFn3(device, 1026, 1);
                if (temp.Equals("error_modbus")) { return device.getOnTempHeatingMode(); }
            }
            catch (Exception error) { Console.WriteLine("Wyjątek getOnTempHeatingMode: " + error.Message); }
            return Convert.ToDouble(temp) / 10;
        }

        public double getOffTempHeatingMode(Device device)
        {
            string temp="0";
            try { temp =  DeviceRepository.getModbus().WyslijFn3(device, 1027, 1);
                if (temp.Equals("error_modbus")) { return device.getOffTempHeatingMode(); }
            }
            catch (Exception error) { Console.WriteLine("Wyjątek getOffTempHeatingMode: " + error.Message); }
            return Convert.ToDouble(temp) / 10;
        }

        public double[] readMultiparams(Device device, ushort register, ushort count)
        {
            // If readMultiRegister throws, the caller gets this array of 100 zeros, whose length
            // need not match count. On success the array comes straight from readMultiRegister.
            double[] data = new double[100];
            try { data = DeviceRepository.getModbus().readMultiRegister(device, register, count); }
            catch (Exception error) { Console.WriteLine("Wyjątek readMultiparams: " + error.Message);  }
            return data;
        }

        /// <summary>
        /// This reads three registers starting at 2048. On "error_modbus" it returns 0, as when the
        /// read throws.
        /// </summary>
        public double getAlarmStatusEK(Device device)
        {
            string temp = "0";
            try
            {
               temp =  DeviceRepository.getModbus().WyslijFn3(device, 2048, 3);
                if (temp.Equals("error_modbus")) { temp = "0"; }
            }
            catch (Exception error) { Console.WriteLine("Wyjątek getOffTempHeatingMode: " + error.Message); }
            return Convert.ToDouble(temp) / 10;
        }

        public double getOverTempAlarm(Device device)
        {
            string temp = "0";
            try
            {
                // Register 1038, the one setOverTempAlarm writes.
                temp = DeviceRepository.getModbus().WyslijFn3(device, 1038, 1);
                if (temp.Equals("error_modbus")) { return device.getOverTempAlarm(); }
                Console.WriteLine("device.getOverTempAlarm(): " + device.getOverTempAlarm());
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek setAlarmUp: " + error.Message);
            }
            return Convert.ToDouble(temp) / 10;
        }

        public Device checkDevice(Device device)
        {
            try {
                Modbus modbus = DeviceRepository.getModbus();
                // The Device returned by identyfiDevice replaces the argument, so the result may
                // be a different object. If the call throws, the argument is returned.
                device =  modbus.identyfiDevice(device);
                // For type 2 devices whose door-open alarm value is 1, one register at 2049 is
                // read; the returned array is not kept by this method.
                if(device.getDoorOpenAlarm()==1 && device.getTyp()==2) { modbus.readMultiRegister(device,2049,1); }
            }
            catch (Exception error) { Console.WriteLine("Wyjątek checkDevice: " + error.Message); }          
            return device;
        }

        public int getAuxD1(Device device)
        {
            string  aux = "0";
            try
            {
                aux = DeviceRepository.getModbus().WyslijFn3(device, 1055, 2);
                // On "error_modbus" the cached integer is turned into a string so that the single
                // Convert.ToInt32 below handles both paths. Two registers are requested from 1055,
                // and the reply must parse as one integer, or the conversion throws to the caller.
                if (aux.Equals("error_modbus")) { aux = device.getAuxD1().ToString(); }
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek getAuxD1: " + error.Message);              
            }
            return Convert.ToInt32(aux);
        }

        public int getAuxD2(Device device)
        {
            string aux = "0";
            try
            {
                // One register at 1056, with the same fallback and conversion as getAuxD1.
                aux = DeviceRepository.getModbus().WyslijFn3(device, 1056, 1);
                if (aux.Equals("error_modbus")) { aux = device.getAuxD2().ToString(); }
            }
            catch (Exception error)
            {
                Console.WriteLine("Wyjątek getAuxD2: " + error.Message);
            }
            return Convert.ToInt32(aux);
        }

        public List<string> scanCom(ProgressDialogController controller)
        {
            List<string> list = new List<string>();
            Modbus modbus = DeviceRepository.getModbus();
            // IDs 1 to 254 are tried in order. id advances only after a reply has been added, so
            // list entry i always belongs to ID i + 1.
            int id = 1;
            while (id < 255)
            {                  
                controller.SetMessage("Przeskanowane ID: "+id);
                string temp = "0";
                try
                {
                    temp =  modbus.scanPort((byte)id, 42,1);
                    list.Add(temp);
                    id++;
                    // Cancellation is checked only after a reply arrives. CloseAsync is not
                    // awaited, and the replies gathered so far are returned.
                    if (controller.IsCanceled)
                    {
                        controller.CloseAsync();
                        id = 255;
                        break;
                    }
                }
                catch (TimeoutException) {  }
            }
            return list;
        }

     
    }
}
